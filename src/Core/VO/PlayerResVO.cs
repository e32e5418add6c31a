/*
 * Response shapes for player init, player creation, scene help images and the in-progress battle
 * check used by PlayerProxy.
 */
using Jalriren.Cri;
using Core.VO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    [System.Serializable]
	public class PlayerInitResVO : BaseVO
	{
		public PlayerVO player;
		public string faye_url;
        public StoryVO story; //ストーリー進捗の更新確認情報
	}

    [System.Serializable]
	public class PlayerCreateResVO : BaseVO {
		public PlayerVO player;
	}


    /// <summary>
	/// V-100
	/// </summary>
	public class SceneHelpsVO : BaseVO
	{
        public List<string> graphics; // 解説図チュートリアル画像アセット名
        /// <summary>
        /// Builds a new list on every read by prefixing each name with the tutorial image path;
        /// graphics must not be null, because Select throws on a null source.
        /// </summary>
        public List<string> graphic_paths
        {
            get
            {
                return graphics.Select(s => AssetBundles.Paths.tutorlal_image + s).ToList();
            }
        }
    }


    /// <summary>
    /// C-000
    /// </summary>
    [System.Serializable]
    public class ExistBattleResVO : BaseVO {
        public bool exists; // 経過中の場合 true      
    }
}
