/*
 * Handles decide and remove for garden units in the placement menu. Decide sends the unit's x and
 * z to the scene; on success it records that position as the unit's start position, plays the
 * decide motion and updates the count. Remove either drops a unit locally when initFlg is set or
 * asks the scene to remove it. Either way the menu hides at once, and when initFlg is set the unit
 * selector reopens 0.6 seconds after a successful put.
 */
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Garden
{
    public class GardenUnitMenu : GardenMenu
    {
        #region 非公開メソッド

        protected override void OnDecide()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("_gardenItem == null");
                return;
            }

            var pos = _gardenItem.transform.localPosition;
            scene.PutUnit(new Vector2(pos.x, pos.z), _gardenItem, (gardenVO, unitVO) =>
            {
                _gardenItem.updateLater = false;
                _gardenItem.SetStartPos(pos);
                _gardenItem.DecideMotion();
                _gardenItem = null;

                scene.UpdateCount();

                if (initFlg)
                {
                    scene.StartCoroutine(ShowSelector());
                }
            });

            Hide();
        }

        protected override void OnRemove()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("_gardenItem == null");
                return;
            }

            // As in the object menu, initFlg makes remove local only and clears the flag.
            if (initFlg)
            {
                _gardenItem.RemoveMotion();
                _gardenItem = null;
                initFlg = false;
            }
            else
            {
                scene.RemoveUnit(_gardenItem.vo.id, vo =>
                {
                    _gardenItem.RemoveMotion();
                    _gardenItem = null;

                    scene.UpdateCount();

                    if (initFlg)
                    {
                        scene.StartCoroutine(ShowSelector());
                    }
                });
            }

            Hide();
        }

        /// <summary>
        /// Started on the scene because Hide deactivates this menu before the callbacks run.
        /// </summary>
        private IEnumerator ShowSelector()
        {
            scene.transparentView.SetActive(true);

            yield return new WaitForSeconds(0.6f);

            scene.transparentView.SetActive(false);

            scene.editView.ShowGardenUnitSelector();
        }
        #endregion
    }
}
