/*
 * Shows one catalog unit's detail. ShowDetail clears the previous illustration and chip, then
 * fills the illustration, a playing chip prefab, stories, weapon/attribute icon, name image,
 * speech and description from a CatalogUnitResVO. Clear empties the same parts.
 */
using Core;
using Core.VO;
using Scenes.Unit;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogUnitDetailView : CatalogDetailView
    {
        [SerializeField] private Image charName;
        [SerializeField] private Image attrIcon;
        [SerializeField] private Text serif;

        [SerializeField] private GameObject chipParent;

        [SerializeField] private CatalogStoriesView storiesView;

        /// <summary>
        /// Looked up with GetComponent on each access, so UnitIconAssets must sit on the same
        /// GameObject.
        /// </summary>
        private UnitIconAssets unitIconAssets
        {
            get { return GetComponent<UnitIconAssets>(); }
        }

        public void ShowDetail(CatalogUnitResVO vo)
        {
            // Clearing first keeps repeated ShowDetail calls from stacking chips and
            // illustrations.
            IllustrationClear();
            ChipClear();

            var unitVO = vo.unit;
            SetArrowButton(unitVO.code);
            SetIllustration(unitVO.illustration_path);
            ShowCenter();
            ShowCharChip(unitVO.chip_path);
            storiesView.Show(scene,vo.stories);

            attrIcon.sprite = unitIconAssets.GetWeaponAttrIcon(vo.unit.attribute_type, vo.unit.weapon_type);
            charName.sprite = assets.Find<Sprite>(vo.unit.summon_name_path);
            // Resizes the Image to the new sprite's own pixel size, so each name image keeps its
            // proportions.
            charName.SetNativeSize();
            serif.text = unitVO.catalog_speech;
            description.text = unitVO.description;
            // 上に戻す
            descriptionScrool.verticalNormalizedPosition = 1;
        }

        private void ShowCharChip(string chipPath)
        {
            var asset = chipParent.AddPrefab(assets.Find<GameObject>(chipPath));
            // The Forward child is moved to the UI layer with unit scale and zero rotation, then
            // the chip plays its wait_l animation.
            var objForward = asset.FindDeep("Forward");
            objForward.layer = LayerMask.NameToLayer("UI");
            objForward.transform.localScale = new Vector3(1f, 1f, 1f);
            objForward.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            var spiteStudioRoot = asset.GetComponentInChildren<Script_SpriteStudio_Root>(true);
            var index = spiteStudioRoot.IndexGetAnimation("wait_l");
            spiteStudioRoot.AnimationPlay(index);
        }

        private void ChipClear()
        {
            // Destroy is deferred to the end of the frame, so old chips are still children when
            // ShowDetail adds the new one right after.
            foreach (Transform child in chipParent.transform)
                Destroy(child.gameObject);
        }

        public override void Clear()
        {
            base.Clear();
            ChipClear();
            charName.sprite = null;
            attrIcon.sprite = null;
            serif.text = null;
        }
    }
}
