/*
 * Shows the battle stamp picker. Init fills a fixed set of icon slots for all stamps and for
 * recent stamps and hides unused slots. Clicking an icon sends a StampCommand with that stamp's
 * code and closes the window. The arrows cycle the scroll view through three pages with
 * wraparound, and the page dots follow. UpdateUsedStamp moves a used stamp to the front of the
 * recent list, keeps at most five, and redraws the recent slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Battle.Command;
using Core.Battle.Message;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleStamp : MonoBehaviour
    {
        /// <summary>
        /// Page count; SetPageIcon indexes pageIcons 0 to 2, so that list needs at least three
        /// entries.
        /// </summary>
        const int maxIndex = 3;

        [SerializeField] GameObject window;
        [SerializeField] Shared.ScrollRectSnap scrollRect;
        [SerializeField] List<BattleStampIcon> icons;
        [SerializeField] List<BattleStampIcon> recent_icons;
        [SerializeField] Button rightArrow;
        [SerializeField] Button leftArrow;
        [SerializeField] List<Image> pageIcons;
        [SerializeField] Sprite pageIconOn;
        [SerializeField] Sprite pageIconOff;

        /// <summary>
        /// One command object serves every click; SetCode replaces its code before each Send.
        /// </summary>
        StampCommand cmd = new StampCommand(0);
        SceneAssets _stampAssets;

        public List<Stamp> stamps { get; private set; }
        public List<Stamp> recent_stamps { get; private set; }

        void Start()
        {
            rightArrow.SetListener(OnClickRightArrow);
            leftArrow.SetListener(OnClickLeftArrow);
        }

        public void Init(SceneAssets stampAssets, List<Stamp> stamps, List<Stamp> recent_stamps)
        {
            _stampAssets = stampAssets;
            this.stamps = stamps;
            // Copied so that the reordering in UpdateUsedStamp leaves the caller's list alone;
            // stamps keeps the caller's list.
            this.recent_stamps = new List<Stamp>(recent_stamps);
            SetStampList(stampAssets, stamps, icons);
            SetStampList(stampAssets, recent_stamps, recent_icons);
        }

        void SetStampList(SceneAssets assets, List<Stamp> a_stamps, List<BattleStampIcon> a_icons)
        {
            // Runs over slots, not stamps: extra stamps get no slot, and slots past the last stamp
            // are hidden.
            for (var i = 0; i < a_icons.Count; ++i) {
                var icon = a_icons[i];
                if (i < a_stamps.Count) {
                    var stamp = a_stamps[i];
                    // The lambda captures the per-iteration local stamp, so each icon sends its
                    // own code.
                    icon.SetData(assets.Find<Sprite>(stamp.graphic_code), () => { OnClick(stamp); });
                    icon.gameObject.SetActive(true);
                } else {
                    icon.gameObject.SetActive(false);
                }
            }
        }

        public void Show()
        {
            // Each Show starts again on the first page.
            scrollRect.hIndex = 0;
            scrollRect.forcePositionUpdate = true;
            SetPageIcon(scrollRect.hIndex);
            iTween.ScaleFrom(window,  new Vector3(0.8f, 0.8f, 1f), 0.2f);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnClickLeftArrow()
        {
            // Adding maxIndex - 1 instead of subtracting 1 keeps the index non-negative: from page
            // 0, (0 + 2) % 3 = 2.
            scrollRect.hIndex = (scrollRect.hIndex + (maxIndex - 1)) % maxIndex;
            scrollRect.forcePositionUpdate = true;
            SetPageIcon(scrollRect.hIndex);
        }

        public void OnClickRightArrow()
        {
            scrollRect.hIndex = (scrollRect.hIndex + 1) % maxIndex;
            scrollRect.forcePositionUpdate = true;
            SetPageIcon(scrollRect.hIndex);
        }

        void SetPageIcon(int index)
        {
            // Out-of-range indexes leave the dots unchanged.
            if (index < 0 || index >= maxIndex) return;
            for (var i = 0; i < maxIndex; ++i) {
                pageIcons[i].sprite = (index == i) ? pageIconOn : pageIconOff;
            }
        }

        public void OnClick(Stamp stamp)
        {
            cmd.SetCode(stamp.stamp_code).Send();
            Hide();
        }

        public void UpdateUsedStamp(StampInfo info)
        {
            // Looks in recent stamps first, then in all stamps; a stamp in neither is logged and
            // ignored.
            var stamp = recent_stamps.FirstOrDefault(s => s.stamp_code == info.stamp.stamp_code);
            if (stamp == null) {
                stamp = stamps.FirstOrDefault(s => s.stamp_code == info.stamp.stamp_code);
                if (stamp == null) {
                    Debug.LogError("BattleStamp.UpdateUsedStamp, stamp == null, code:" +
                                   info.stamp.stamp_code + " graphic_code:" + info.stamp.graphic_code);
                    return;
                }
                recent_stamps.Insert(0, stamp);
                // Example: five recent stamps plus a new one makes six, and the entry at index 5,
                // the oldest, is dropped.
                if (recent_stamps.Count > 5) {
                    recent_stamps.RemoveAt(5);
                }
            } else {
                recent_stamps.Remove(stamp);
                recent_stamps.Insert(0, stamp);
            }
            // Uses the assets saved by Init, so Init must run before this.
            SetStampList(_stampAssets, recent_stamps, recent_icons);
        }
    }
}
