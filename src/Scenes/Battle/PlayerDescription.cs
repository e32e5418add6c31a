/*
 * Battle-start panel listing the player's details. It owns the shared BuffDetail panel that each
 * detail fills when one of its icons is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Battle;
using Core.Battle.Message;
using Shared;

namespace Scenes.Battle
{
    /// <summary>
    /// 1戦闘開始時の自軍情報
    /// </summary>
    public class PlayerDescription : MonoBehaviour
    {
        [SerializeField]
        private List<PlayerDetail> playerDetails;            // プレイヤー詳細

        public BuffDetail buffDetail;

        /// <summary>
        /// Every detail gets a scale-in from 80% width and height over 0.2 seconds, whether or not
        /// it is active.
        /// </summary>
        public  virtual void Show()
        {
            gameObject.SetActive(true);
            foreach (var p in playerDetails)
            {
                 iTween.ScaleFrom(p.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
            }
        }

        /// <summary>
        /// HideAllSelected is virtual, so an EnemyDescription clears its enemy rows here. The
        /// detail panel is closed before the whole panel is hidden.
        /// </summary>
        public void Hide()
        {
            HideAllSelected();
            buffDetail.SetActive(false);
            gameObject.SetActive(false);
        }

        public virtual void HideAllSelected()
        {
            foreach (var p in playerDetails)
            {
                p.HideAllSelected();
            }
        }
    }
}
