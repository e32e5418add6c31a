/*
 * Enemy-side panel shown at battle start. For showing and for clearing icon selection, it works on
 * its own enemyDetails list instead of the inherited player list.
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
    /// 1戦闘開始時の敵情報
    /// </summary>
    public class EnemyDescription : PlayerDescription
    {
        [SerializeField]
        private List<EnemyDetail> enemyDetails;
        
        public EnemyDescription()
        {
        }

        /// <summary>
        /// Unlike the base, only active details get the scale-in. An EnemyDetail activates itself
        /// only for a unit with a non-empty name, so unused slots stay hidden and unanimated.
        /// </summary>
        public override void Show()
        {
            gameObject.SetActive(true);
            foreach(var e in enemyDetails)
            {
                if (e.gameObject.activeSelf)
                {
                    iTween.ScaleFrom(e.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
                }
            }
        }

        public override void HideAllSelected()
        {
            foreach (var e in enemyDetails)
            {
                e.HideAllSelected();
            }
        }
    }
}
