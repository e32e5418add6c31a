/*
 * Lists the gachas a player can draw from, with the charge point balance, and derives asset paths
 * and costs from them. The response-level methods flatten each GachaVO and its GachaButtonVO
 * entries into one list apiece, gacha by gacha in list order. Because of that, gachas must be
 * populated before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;

namespace Core.VO
{
    [Serializable]
    public class AvailableGachaResVO : BaseVO
    {
        public ChargePointVO charge_point;
        
        public List<GachaVO> gachas;

        public List<string> SlideImagePaths()
        {
            return gachas.SelectMany(gachaVO => gachaVO.SlideImagePaths()).ToList();
        }

        public List<string> ButtonImagePaths()
        {
            // Each button needs its owning gacha's code to build a path, so the loop keeps that
            // pairing instead of flattening the buttons first.
            List<string> paths = new List<string>();
            foreach (var gachaVO in gachas)
            {
                paths.AddRange(gachaVO.buttons
                    .Select(b => b.ImagePath(gachaVO))
                    .ToList());
            }

            return paths;
        }

        public List<string> TabPaths()
        {
            return gachas.Select(gachaVO => gachaVO.TabPath()).ToList();
        }

        /// <summary>
        /// Gives one entry per button across all gachas, taken from what that button consumes; a
        /// gacha with two buttons contributes two entries.
        /// </summary>
        public List<RewardVO> GetRewardVOs()
        {
            return gachas.SelectMany(gacha => gacha.buttons)
                .Select(button => button.resource_consume.content)
                .ToList();
        }
    }

    [Serializable]
    public class GachaVO : BaseVO
    {
        public int code;
        public string name;
        public GachaType gacha_type;
        public int position;
        public List<GachaButtonVO> buttons;
        public int slide_num;

        /// <summary>
        /// With code 12 and slide_num 3 this yields the gacha_slide prefix followed by 12_1, 12_2
        /// and 12_3; a slide_num of zero or less gives an empty list.
        /// </summary>
        public List<string> SlideImagePaths()
        {
            List<string> paths = new List<string>();
            for (int i = 0; i < slide_num; i++)
            {
                paths.Add(string.Format("{0}{1}_{2}", Paths.gacha_slide, code, i + 1));
            }

            return paths;
        }

        public string TabPath()
        {
            const string ServerAssets = "Assets/ServerAssets";
            return string.Format("{0}/{1}/{2}.png", ServerAssets, Paths.gacha_tab, code);
        }
    }

    [Serializable]
    public class GachaButtonVO : BaseVO
    {
        public int limit_times_a_day;
        public int position;
        public bool available;
        public ResourceConsumeVO resource_consume;

        /// <summary>
        /// A position of 0 is what marks a button as absent.
        /// </summary>
        public bool isNull()
        {
            return position == 0;
        }

        public string ImagePath(GachaVO gachaVO)
        {
            return string.Format("{0}{1}_{2}", Paths.gacha_button, gachaVO.code, position);
        }
    }
}
