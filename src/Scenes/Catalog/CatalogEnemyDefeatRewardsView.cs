/*
 * Builds one reward panel per defeat reward of an enemy inside a scroll view and forwards panel
 * clicks to the scene. Set destroys the previous panels before it creates new ones. It also stores
 * the enemy code and the scene, so a later click claims that reward for the enemy last passed to
 * Set.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyDefeatRewardsView : BaseScript
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject prefab;
        private CatalogScene scene;
        private int enemyCode;

        private List<CatalogRewardPanelView> panels = new List<CatalogRewardPanelView>();

        public void Set(int enemyCode, List<CatalogDefeatRewardVO> rewards, CatalogScene scene)
        {
            this.enemyCode = enemyCode;
            this.scene = scene;

            foreach (var panel in panels)
            {
                Destroy(panel.gameObject);
            }

            panels.Clear();

            foreach (var reward in rewards)
            {
                ShowReward(reward);
            }
        }

        private void ShowReward(CatalogDefeatRewardVO reward)
        {
            var parentObj = scrollRect.content.gameObject;
            var panelView = parentObj.AddPrefab<CatalogRewardPanelView>(prefab);
            panelView.SetData(reward, OnClickReward);
            panels.Add(panelView);
        }

        /// <summary>
        /// The panel is marked complete first, then the scene is asked to grant the reward using
        /// the enemy code stored by the latest Set.
        /// </summary>
        private void OnClickReward(CatalogRewardPanelView panel)
        {
            panel.UpdateComplete();
            scene.RewardDefeatItem(enemyCode, panel.catalogRewardVO.code);
        }
    }
}
