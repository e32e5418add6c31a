/*
 * Persists the audio settings through SavableSingleton: three volume levels, each defaulting to
 * 0.7, and three mute flags.
 */
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Settings.
	/// ゲーム設定情報。
	/// </summary>
	public class Settings : SavableSingleton<Settings>
	{
		// ボリューム設定
		private Volumes _volumes = null;
		public Volumes volumes
		{
			get
			{
				// Created on first read, so callers never get null, even when the loaded data had
				// no volumes.
				if (_volumes == null)
				{
					_volumes = new Volumes();
				}
				return _volumes;
			}
			set
			{
				_volumes = value;
			}
		}

		/// <summary>
		/// Volumes.
		/// 各種設定情報を管理するクラス。
		/// </summary>
		public class Volumes
		{
			public float master = 0.7f;
			public float bgm = 0.7f;
			public float se = 0.7f;

			public bool isMuteMaster = false;
			public bool isMuteBGM = false;
			public bool isMuteSE = false;

			public override string ToString()
			{
				return string.Format("Volumes master: {0}, bmg: {1}, se: {2}, isMuteMaster: {3}, isMuteBGM: {4}, isMuteSE: {5}", master, bgm, se, isMuteMaster, isMuteBGM, isMuteSE);
			}
		}
	}
}
