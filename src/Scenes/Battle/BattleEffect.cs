/*
 * A self-destroying effect that can be copied and then attached under a parent at a uniform scale.
 */
using Core;
using UnityEngine;

namespace Scenes.Battle
{
    public class BattleEffect : Shared.AutoDestroyEffect
    {
        public void Show(Transform parent, float scale)
        {
            // False keeps the effect's local position and rotation relative to the new parent.
            transform.SetParent(parent, false);
            transform.localScale = new Vector3(scale, scale, scale);
            Show();
        }

        public BattleEffect Clone()
        {
            return Instantiate(this);
        }
    }
}
