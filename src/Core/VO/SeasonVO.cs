/*
 * Picks the home-screen background and particle assets from the season and time of day; for
 * example, season 2 with time 1 gives the background name suffix "2_1".
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class SeasonVO : BaseVO
	{
		public int season_type;
		public int time_type;
		public string particle;

		public string bg_path { get { return AssetBundles.Paths.home_bg + this.season_type.ToString() + "_" + this.time_type.ToString(); } }
		public string effect_path { get { return AssetBundles.Paths.home_particle + this.particle; } }
		public bool HasEffect { get { return this.particle != string.Empty; } }
	}
}
