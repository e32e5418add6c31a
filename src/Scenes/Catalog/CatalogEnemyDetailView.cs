/*
 * Shows the detail page of one enemy, with three tabs for dungeons, defeat rewards and drop items.
 * ShowDetail fills the text, illustration and defeat count and passes the lists to the three child
 * views. It always returns the page to the dungeon tab. Each toggle handler activates only its own
 * child view. The toggles get their handlers from SetToggleEvents, which callers run separately
 * from ShowDetail.
 */
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyDetailView : CatalogDetailView
    {
        [SerializeField] private Text charName;
        [SerializeField] private Number defeatCount;

        [SerializeField] private Toggle dungeonToggle;
        [SerializeField] private Toggle defeatToggle;
        [SerializeField] private Toggle dropToggle;

        [SerializeField] private CatalogEnemyDungeonsView dungeonView;
        [SerializeField] private CatalogEnemyDefeatRewardsView defeatView;
        [SerializeField] private CatalogEnemyDropItemsView dropView;

        public void SetToggleEvents()
        {
            dungeonToggle.SetListener(ShowDungeonInfo);
            defeatToggle.SetListener(ShowDefeatInfo);
            dropToggle.SetListener(ShowDropInfo);
        }

        public void ShowDetail(EnemyCatalogDetailVO vo)
        {
            IllustrationClear();
            var unitVO = vo.enemy_unit;

            SetArrowButton(unitVO.code);
            SetIllustration(vo.illustration_path);
            ShowCatalog();
            charName.text = unitVO.name;
            description.text = vo.description;
            // A normalized position of 1 scrolls the description back to the top for each new
            // enemy.
            descriptionScrool.verticalNormalizedPosition = 1f;
            defeatCount.SetNum(vo.num);
            dungeonView.Show(scene, vo.dungeons);

            defeatView.Set(unitVO.code, vo.rewards, scene);
            dropView.Set(vo.drop_rewards, assets);
            
            // The dungeon handler is also called directly. Unity's Toggle raises no change event
            // when isOn is set to the value it already holds, for example when the dungeon tab was
            // already selected.
            dungeonToggle.isOn = true;
            defeatToggle.isOn = false;
            dropToggle.isOn = false;
            ShowDungeonInfo(true);
        }

        private void ShowDungeonInfo(bool isOn)
        {
            // Handlers act only when their own toggle turns on. The call for a toggle turning off
            // does nothing, so only the newly selected tab switches the panels.
            if (isOn)
            {
                ChangeToggleColor();
                dungeonView.SetActive(true);
                defeatView.SetActive(false);
                dropView.SetActive(false);
            }
        }

        private void ShowDefeatInfo(bool isOn)
        {
            if (isOn)
            {
                ChangeToggleColor();
                dungeonView.SetActive(false);
                defeatView.SetActive(true);
                dropView.SetActive(false);
            }
        }

        private void ShowDropInfo(bool isOn)
        {
            if (isOn)
            {
                ChangeToggleColor();
                dungeonView.SetActive(false);
                defeatView.SetActive(false);
                dropView.SetActive(true);
            }
        }

        private void ChangeToggleColor()
        {
            dungeonToggle.SetToggleLabelColor();
            defeatToggle.SetToggleLabelColor();
            dropToggle.SetToggleLabelColor();
        }

        public override void Clear()
        {
            base.Clear();
            charName.text = string.Empty;
            defeatCount.Reset();
        }
    }
}
