/*
 * A stamp record whose image path comes from the static Path helper, which RewardVO also uses for
 * stamp rewards.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class StampVO : BaseVO
	{
		public int id;
		public int code;
		public int stamp_code;
		public string graphic_code;
		public int location;

		public string path { get { return Path(graphic_code); } }

		public static string Path(string graphicCode)
		{
            return string.Format("{0}/{1}/{2}.png", "Assets/ServerAssets", AssetBundles.Paths.stamp, graphicCode);
        }
	}
}
