/*
 * Holds the server's present-list response. The `all` property merges unclaimed and already
 * received presents into one list, and `GetAssetNames` collects icon paths of one reward type from
 * that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    [Serializable]
    public class PresentsResVO : BaseVO
    {
        public List<PresentVO> presents;
        public List<PresentVO> received_presents;
        public int num;
        public int max_num;
        public int success_num;
        public int fail_num;
        public PlayerVO player;
        public ChargePointVO charge_point;
        public List<ItemVO> event_items;
        public bool is_exist_presents;
        /// <summary>
        /// 全てのプレゼント
        /// </summary>
        public List<PresentVO> all
        {
            get
            {
                // Builds a new list on every read, unclaimed presents first, so edits to it leave
                // both fields unchanged. Both fields must be non-null, because `List.AddRange`
                // throws on null.
                var l = new List<PresentVO>();
                l.AddRange(presents);
                l.AddRange(received_presents);
                return l;
            }
        }

        public List<string> GetAssetNames(RewardType type, List<string> existKeys)
        {
            // Keeps each icon path only once, skips any path already in `existKeys`, and looks
            // only at presents of the given content type. For example, icons a, a and b with
            // `existKeys` of [b] give [a].
            return all
                .Where(p => p.reward.content_type == type)
                .Select(p => p.reward.icon_path)
                .Distinct()
                .Where(s => !existKeys.Contains(s))
                .ToList();
        }
    }
}
