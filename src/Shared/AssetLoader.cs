using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Shared
{
    /// <summary>
    /// Loads asset bundles straight from the asset bundle folder at a given URL, for the
    /// development viewers. Loaded bundles stay loaded.
    /// </summary>
    public class AssetLoader : MonoBehaviour
    {
        string _url;
        AssetBundleManifest _manifest;
        Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// url is the bundle folder ending in "/"; its manifest bundle is named as the build
        /// output folder.
        /// </summary>
        public IEnumerator Init(string url)
        {
            _url = url;
            yield return LoadAssetBundle(AssetBundles.Paths.buildOutput);
            AssetBundle bundle;
            if (_bundles.TryGetValue(AssetBundles.Paths.buildOutput, out bundle))
            {
                _manifest = bundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest)) as AssetBundleManifest;
            }
        }

        public string[] GetAllAssetBundleName()
        {
            return _manifest.GetAllAssetBundles();
        }

        /// <summary>
        /// A bundle already loaded is not loaded again. A failed download is logged and leaves
        /// the bundle unloaded.
        /// </summary>
        public IEnumerator LoadAssetBundle(string assetBundleName)
        {
            if (_bundles.ContainsKey(assetBundleName))
            {
                yield break;
            }
            using (var request = UnityWebRequest.GetAssetBundle(_url + assetBundleName))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("AssetLoader, load error:" + assetBundleName + " " + request.error);
                    yield break;
                }
                _bundles[assetBundleName] = (request.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
            }
        }

        public string[] GetAllAssetNames(string assetBundleName)
        {
            return _bundles[assetBundleName].GetAllAssetNames();
        }

        /// <summary>
        /// Looks in every loaded bundle; null when none holds the asset as a T.
        /// </summary>
        public T GetAsset<T>(string assetName) where T : Object
        {
            foreach (var bundle in _bundles.Values)
            {
                var asset = bundle.LoadAsset(assetName, typeof(T)) as T;
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }
    }
}
