/*
 * Reply whose single flag says whether a battle result exists.
 */
using System;

namespace Core.VO
{
	[Serializable]
	public class ExistBattleResultResVO : BaseVO
	{
		public bool exists;
	}
}
