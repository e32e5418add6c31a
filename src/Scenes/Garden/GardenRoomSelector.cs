/*
 * Lists every garden room. Its own ShowScrollView passes 1 to the scroll view's Init and then
 * activates the selector, and Hide simply deactivates it. A tap hides the list and asks the scene
 * to switch to that garden, re-enabling the raycasters when the switch finishes. The sub button
 * opens the detail view for the chosen room's id.
 */
using Core;
using Core.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Garden
{
    /// <summary>
    /// 式庵選択
    /// </summary>
    public class GardenRoomSelector : GardenSelector
    {
        public override void Show(GardenAssets assets, GardenVO vo)
        {
            // ConvertAll copies the rooms into a new list typed as the base item VO, without
            // changing the rooms.
            List<GardenItemVO> items = vo.gardens.ConvertAll<GardenItemVO>(u => u);
            ShowScrollView(vo, items, assets);
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void ShowScrollView(GardenVO gardenVO, List<GardenItemVO> items, GardenAssets assets)
        {
            scrollView.Init(gardenVO, items, 1, assets, OnSelectItem, OnSubClick);
            scrollView.Show();

            gameObject.SetActive(true);
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            // The list is hidden and the sound plays before the scene starts the garden change.
            Hide();

            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);

            scene.ChangeGarden(selectItem.vo.id, () => {
                scene.SetEnableRaycasters();
            });
        }

        protected override void OnSubClick(GardenSelectItem selectItem)
        {
            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
            scene.topView.ShowDetail(selectItem.vo.id);
        }
    }
}
