/*
 * Data shapes for manifest.json, which JsonUtility parses, so every field name has to match its
 * JSON key. Each cue sheet entry names its acb file and an optional awb file, each with an MD5
 * value.
 */
using System;
using System.Collections.Generic;

namespace Jalriren.Cri
{
	[Serializable]
	public class CriManifest
	{
		public string acf;
		public string acf_md5;
		public List<CriManifestCueSheet> cue_sheets;
		public List<BgmConfig> bgm_configs;
	}

	[Serializable]
	public class CriManifestCueSheet
	{
		public string name;
		public string acb;
		public string acb_md5;
		public string awb;
		public string awb_md5;
		public int size;

		public bool IsAwbExist
		{
			get
			{
				return !string.IsNullOrEmpty(awb);
			}
		}
	}

	[Serializable]
	public class BgmConfig
	{
		public string scene_name;
		public string cuesheet;
	}
}
