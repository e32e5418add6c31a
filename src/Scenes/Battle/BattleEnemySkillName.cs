/*
 * A banner with an enemy's face icon and an attack label, shown and hidden by toggling its
 * GameObject.
 */
using Core.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleEnemySkillName : MonoBehaviour
    {
        [SerializeField]
        private Image face;

        [SerializeField]
        private Text skillName;

        public void SetData(EnemyUnit unit, SceneAssets assets)
        {
            // The face sprite is looked up in the scene's loaded assets by the unit's path.
            face.sprite = assets.Find<Sprite>(unit.face_icon_path);
            // The label is the unit name followed by a fixed suffix.
            skillName.text = unit.name + "の攻撃";
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
