/*
 * A title's id, code and name, plus icon_path, which builds the title icon's asset path from code
 * with a "t_" prefix.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class TitleVO : BaseVO
	{
		public int id;
		public int code;
		public string name;

		public string icon_path { get { return IconPath(code); } }

		public static string IconPath (int code)
		{
			return string.Format ("{0}/{1}/t_{2}.png", "Assets/ServerAssets", AssetBundles.Paths.title_icon, code);
		}
	}
}
