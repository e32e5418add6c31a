/*
 * Fills the shop detail view for an avatar item with a cleaned description, an optional warning
 * and a character illustration loaded through the scene; the purchase quantity is fixed at one.
 */
using Core;
using Core.VO;
using Scenes.Unit;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopItemDetailTypeAvatarView : ShopItemDetailTypeView
    {
        [SerializeField]
        private GameObject charPrefabShadowBase;
        [SerializeField]
        private GameObject charPrefabBase;
        
        UnitIconAssets iconAssets {get { return GetComponent<UnitIconAssets>(); }}

        protected override void ShowContents()
        {
            // Both carriage returns and line feeds are stripped, so the description shows as one
            // line.
            description.text = itemData.shopItem.description.Replace("\r", string.Empty).Replace("\n", string.Empty);
            if (itemData.shopItem.warning_text != string.Empty) {
                warning.text = itemData.shopItem.warning_text;
                warning.SetActive(true);
            }
            else {
                warning.SetActive(false);
            }

            // Clears any illustration left from a previous item before the new one is added
            // asynchronously.
            charPrefabShadowBase.RemoveAll();
            charPrefabBase.RemoveAll();
            
            // Reward を非表示
            reward.gameObject.SetActive(false);

            scene.StartCoroutine(scene.LoadAvatarPrefab(() =>
            {
                // Runs once the scene's avatar coroutine finishes. The prefab is looked up by a
                // path built from the item code and shown with no facial expression.
                var path = UnitVO.IllustrationPath(itemData.shopItem.code);
                var charaObj = charPrefabBase.AddPrefab(itemData.assets.Find<GameObject>(path));
                var illust = charaObj.AddComponent<IllustrationView>();
                illust.Init();
                illust.ShowFace(IllustrationView.FaceType.None);
            }));
        }

        protected override int GetNum()
        {
            return 1;
        }
    }
}
