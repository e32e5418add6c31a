/*
 * One unit's buff and debuff rows with paging arrows. Icons are created from prefabs under
 * buffArea and debuffArea and wired to callbacks that clear selection across the whole
 * PlayerDescription and fill its shared BuffDetail panel. Init must run before any icon is built
 * or clicked, since both use _iconAssets and _description. Each rebuild sets maxIndex to a page
 * count of five icons per page, and Update shows or hides the arrows from that count and the
 * scroll's hIndex every frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Shared;

using Core;
using Core.Battle;
using Core.Battle.Message;

namespace Scenes.Battle
{
    public class PlayerDetail : MonoBehaviour
    {
        /// <summary>
        /// バフ・デバフエリアのスクロール
        /// </summary>
        [SerializeField]
        private ScrollRectSnap scrollRect;

        /// <summary>
        /// 左へ移動
        /// </summary>
        [SerializeField]
        private Button leftArrow;

        /// <summary>
        /// 右へ移動
        /// </summary>
        [SerializeField]
        private Button rightArrow;

        /// <summary>
        /// なし
        /// </summary>
        [SerializeField]
        protected Text empty;

        [SerializeField]
        protected Transform buffArea;

        [SerializeField]
        protected Transform debuffArea;

        [SerializeField]
        protected GameObject buffPrefab;

        [SerializeField]
        protected GameObject debuffPrefab;

        protected IconAssets _iconAssets;
        protected PlayerDescription _description;

        /// <summary>
        /// Page count for the arrows. It stays 2 until buff info is set. After that it is the
        /// longer row divided by 5, rounded up, so 7 icons give 2.
        /// </summary>
        protected int maxIndex = 2;

        /// <summary>
        /// Arrow listeners are bound once at Start. Clicks go to OnClickLeftArrow and
        /// OnClickRightArrow, which keep the page within range.
        /// </summary>
        void Start()
        {
            leftArrow.SetListener(OnClickLeftArrow);
            rightArrow.SetListener(OnClickRightArrow);
        }

        /// <summary>
        /// It only stores the two references and builds nothing. It returns this so that creation
        /// and initialisation can be chained.
        /// </summary>
        public PlayerDetail Init(IconAssets iconAssets, PlayerDescription description)
        {
            _iconAssets = iconAssets;
            _description = description;
            
            return this;
        }

        public PlayerUnit playerUnit { get; private set; }

        public void SetPlayerUnit(PlayerUnit playerUnit)
        {
            this.playerUnit = playerUnit;
        }

        /// <summary>
        /// Selection is cleared on every row of the description before the clicked icon is marked,
        /// so only that icon stays selected among the description's rows. The shared panel then
        /// receives the icon texture, the buff's info and detail text, and validUntil.
        /// </summary>
        protected virtual void ShowBuffDetail(BuffIcon icon)
        {
            // 詳細を表示.
            var title = icon.buff.type.GetBuffInfo();
            var detail = icon.buff.type.GetBuffDetail();
            _description.HideAllSelected();
            icon.selected = true;
            _description.buffDetail.Init(icon.iconTex, title, detail, icon.validUntil);
        }

        /// <summary>
        /// Same flow as ShowBuffDetail, with the title and detail text taken from the debuff type.
        /// </summary>
        protected virtual void ShowDebuffDetail(BuffIcon icon)
        {
            // 詳細を表示.
            var title = icon.debuff.type.GetDebuffInfo();
            var detail = icon.debuff.type.GetDebuffDetail();
            _description.HideAllSelected();
            icon.selected = true;
            _description.buffDetail.Init(icon.iconTex, title, detail, icon.validUntil);
        }

        /// <summary>
        /// バフ・デバフの選択状態を解除する
        /// </summary>
        public void HideAllSelected()
        {
            // Only active BuffIcon components are returned; the build methods activate each icon
            // they create.
            var buffs = buffArea.GetComponentsInChildren<BuffIcon>();
            foreach (var b in buffs)
            {
                b.selected = false;
            }
            var debuffs = debuffArea.GetComponentsInChildren<BuffIcon>();
            foreach (var db in debuffs)
            {
                db.selected = false;
            }
        }

        /// <summary>
        /// 敵味方インフォメーション
        /// </summary>
        /// <param name="turnInitPlayer"></param>
        public void SetTurnInitInfo(TurnInitPlayer turnInitPlayer, int currentTurn)
        {
            // Both rows are emptied first. If both incoming lists are empty, the empty label is
            // shown and maxIndex becomes 0, which hides both arrows while hIndex is 0.
            ClearBuffArea();

            if (turnInitPlayer.buffs.Any() || turnInitPlayer.debuffs.Any())
            {
                var buffSize = turnInitPlayer.buffs.Count;
                var debuffSize = turnInitPlayer.debuffs.Count;
                var size = buffSize > debuffSize ? buffSize : debuffSize;
                // For example, 12 buffs and 3 debuffs give maxIndex 3.
                maxIndex = (size + 4) / 5;

                foreach (var buffInfo in turnInitPlayer.buffs)
                {
                    var buff = Instantiate(buffPrefab).GetComponent<BuffIcon>();

                    // Each icon receives the current turn and this row's click handler, which
                    // EnemyDetail overrides.
                    buff.Init(_iconAssets.buff, buffInfo, currentTurn, ShowBuffDetail);

                    buff.transform.SetParent(buffArea, false);
                    buff.gameObject.SetActive(true);
                }

                foreach (var debuffInfo in turnInitPlayer.debuffs)
                {
                    var debuff = Instantiate(debuffPrefab).GetComponent<BuffIcon>();

                    debuff.Init(_iconAssets.buff, debuffInfo, currentTurn, ShowDebuffDetail);

                    debuff.transform.SetParent(debuffArea, false);
                    debuff.gameObject.SetActive(true);
                }
                empty.gameObject.SetActive(false);
            }
            else
            {
                maxIndex = 0;
                empty.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// バフのみの更新
        /// </summary>
        /// <param name="buffInfos"></param>
        public void SetBuffInfo(System.Collections.Generic.List<BuffInfo> buffInfos, int currentTurn)
        {
            // The buff row is rebuilt from the list and the debuff row stays. The page count
            // includes the debuff icons on screen.
            foreach (var b in buffArea.GetComponentsInChildren<BuffIcon>())
            {
                Destroy(b.gameObject);
            }
            // The page count uses the debuff icons already on screen. The Destroy calls above
            // touch only buffArea, so this count is unaffected by them.
            var debuffs = debuffArea.GetComponentsInChildren<BuffIcon>();
            if (buffInfos.Any())
            {
                var buffSize = buffInfos.Count;
                var debuffSize = debuffs.Length;
                var size = buffSize > debuffSize ? buffSize : debuffSize;
                // For example, 3 new buffs with 8 debuff icons on screen give size 8 and maxIndex
                // (8 + 4) / 5 = 2.
                maxIndex = (size + 4) / 5;

                foreach (var buffInfo in buffInfos)
                {
                    var buff = Instantiate(buffPrefab).GetComponent<BuffIcon>();

                    buff.Init(_iconAssets.buff, buffInfo, currentTurn, ShowBuffDetail);

                    buff.transform.SetParent(buffArea, false);
                    buff.gameObject.SetActive(true);
                }
                empty.gameObject.SetActive(false);
            }
            else
            {
                // With no buffs, the empty label shows only when the debuff row is empty too.
                if (debuffs.Any())
                {
                    empty.gameObject.SetActive(false);
                }
                else
                {
                    empty.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// デバフのみの更新
        /// </summary>
        /// <param name="debuffInfos"></param>
        public void SetDebuffInfo(System.Collections.Generic.List<DebuffInfo> debuffInfos, int currentTurn)
        {
            // Mirrors SetBuffInfo: the debuff row is rebuilt, and the page count includes the buff
            // icons already shown.
            foreach (var d in debuffArea.GetComponentsInChildren<BuffIcon>())
            {
                Destroy(d.gameObject);
            }
            // Buff icons on screen are counted as they stand; only debuffArea was cleared above.
            var buffs = buffArea.GetComponentsInChildren<BuffIcon>();
            if (debuffInfos.Any())
            {
                var buffSize = buffs.Length;
                var debuffSize = debuffInfos.Count;
                var size = buffSize > debuffSize ? buffSize : debuffSize;
                // For example, 11 buff icons shown and 2 new debuffs give (11 + 4) / 5 = 3 pages.
                maxIndex = (size + 4) / 5;

                foreach (var debuffInfo in debuffInfos)
                {
                    var debuff = Instantiate(debuffPrefab).GetComponent<BuffIcon>();

                    debuff.Init(_iconAssets.buff, debuffInfo, currentTurn, ShowDebuffDetail);

                    debuff.transform.SetParent(debuffArea, false);
                    debuff.gameObject.SetActive(true);
                }
                empty.gameObject.SetActive(false);
            }
            else
            {
                // With no new debuffs, the empty label shows only if no buff icon remains either.
                if (buffs.Any())
                {
                    empty.gameObject.SetActive(false);
                }
                else
                {
                    empty.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// バフ・デバフアイコンを全て削除する
        /// </summary>
        protected void ClearBuffArea()
        {
            // Both rows are emptied, but maxIndex and the empty label are left for the caller to
            // set, as SetTurnInitInfo does right after calling this.
            var buffs = buffArea.GetComponentsInChildren<BuffIcon>();
            foreach(var b in buffs)
            {
                Destroy(b.gameObject);
            }
            var debuffs = debuffArea.GetComponentsInChildren<BuffIcon>();
            foreach (var d in debuffs)
            {
                Destroy(d.gameObject);
            }
        }

        /// <summary>
        /// The index stops at page 0. A successful step decrements hIndex and raises
        /// forcePositionUpdate on the scroll together.
        /// </summary>
        public void OnClickLeftArrow()
        {
            if (scrollRect.hIndex <= 0)
            {
                return;
            }
            scrollRect.hIndex--;
            scrollRect.forcePositionUpdate = true;
        }

        /// <summary>
        /// The last page is maxIndex - 1, so with maxIndex 3 hIndex goes no higher than 2. With
        /// maxIndex 0 or 1, a click from page 0 does nothing.
        /// </summary>
        public void OnClickRightArrow()
        {
            if (scrollRect.hIndex >= maxIndex - 1)
            {
                return;
            }
            scrollRect.hIndex++;
            scrollRect.forcePositionUpdate = true;
        }

        /// <summary>
        /// Arrow visibility is recomputed every frame from maxIndex and the scroll's hIndex.
        /// </summary>
        void Update()
        {
            UpdateArrow();
        }

        void UpdateArrow()
        {
            // A single page hides both arrows. Otherwise the left arrow shows past page 0 and the
            // right arrow shows before page maxIndex - 1. For example, maxIndex 3 at hIndex 1
            // shows both arrows, and the initial maxIndex 2 at page 0 shows only the right one.
            if (maxIndex == 1)
            {
                leftArrow.gameObject.SetActive(false);
                rightArrow.gameObject.SetActive(false);
                return;
            }
            if (scrollRect.hIndex <= 0)
            {
                leftArrow.gameObject.SetActive(false);
            }
            else
            {
                leftArrow.gameObject.SetActive(true);
            }
            if (scrollRect.hIndex >= maxIndex - 1)
            {
                rightArrow.gameObject.SetActive(false);
            }
            else
            {
                rightArrow.gameObject.SetActive(true);
            }
        }
    }
}
