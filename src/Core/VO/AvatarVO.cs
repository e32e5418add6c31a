/*
 * Serializable avatar record whose icon_path comes from UnitVO.FaceIconPath with the avatar code,
 * so avatars and units resolve icons by code the same way.
 */
using Core.VO;

namespace Core.VO
{
	[System.Serializable]
	public class AvatarVO : BaseVO
	{
		public int code;
		public string name;
		public string description;
		public bool inverted; // 反転フラグ

		public string icon_path {
			get {
				return IconPath (code);
			}
		}

		public static string IconPath (int code)
		{
			return UnitVO.FaceIconPath (code);
		}
	}
}
