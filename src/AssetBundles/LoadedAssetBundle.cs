/*
 * Pairs a loaded AssetBundle with a reference count that starts at 1 when constructed.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public UnityEngine.AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
			m_ReferencedCount = 1;
		}
	}
}
