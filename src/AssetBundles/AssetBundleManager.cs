/*
 * Keeps asset bundles loaded by name, each with a count of its users, in static tables shared by
 * every caller. LoadAssetBundle starts a UnityWebRequest for a bundle, reading the local cache
 * file when one exists. Update, run each frame by the manager object that Initialize creates when
 * none exists, moves each finished request into the loaded table or the error table. Load
 * operations queued by Initialize and LoadAssetAsync are polled in the same Update until they
 * report that they need no more updates. BaseDownloadingURL and the assets version make up the
 * download URL, so both must be set before the first load that misses the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles
{
    /// <summary>
    /// Loads asset bundles from the asset bundle host, or from the local cache that DownloadScene
    /// fills, keeps them with a count of their users, and advances the load operations each frame.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Appended as the assets_version query parameter of each download URL; bundles that are
        /// already loaded are kept when it changes.
        /// </summary>
        static string m_AssetsVersion = "";
        /// <summary>
        /// Bundles ready for use, each with the number of users that loaded it and have not yet
        /// unloaded it.
        /// </summary>
        static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        /// <summary>
        /// Requests still in flight, by bundle name; a name leaves this table in the Update where
        /// its request is done.
        /// </summary>
        static Dictionary<string, UnityWebRequest> m_DownloadingRequests = new Dictionary<string, UnityWebRequest>();
        /// <summary>
        /// Error text by bundle name; GetLoadedAssetBundle reports it before looking at loaded
        /// bundles, and a new LoadAssetBundle for the same name clears it.
        /// </summary>
        static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        /// <summary>
        /// Users counted while a request is in flight; on success the count becomes the loaded
        /// bundle's m_ReferencedCount, and the next request for the name resets it to 1.
        /// </summary>
        static Dictionary<string, int> m_DownloadingUsers = new Dictionary<string, int>();
        /// <summary>
        /// Polled on each Update; an operation is removed as soon as its Update returns false.
        /// </summary>
        static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// The bundle name is appended to this value with no separator added, so any trailing slash
        /// must be part of it.
        /// </summary>
        public static string BaseDownloadingURL { get; set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        /// <summary>
        /// The folder under which DownloadScene keeps downloaded bundles ("/assetbundles").
        /// </summary>
        public static string installTargetPath
        {
            get { return Application.persistentDataPath; }
        }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath;
        }

        public static void SetAssetsVersion(string assetsVersion)
        {
            m_AssetsVersion = assetsVersion;
        }

        /// <summary>
        /// Loads the manifest bundle, named as the build output folder. Yield on the returned
        /// operation; AssetBundleManifestObject is set when it is done.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            // Update only runs on a live instance, so without this object downloads and operations
            // would never advance; DontDestroyOnLoad keeps it across scene loads.
            if (FindObjectOfType<AssetBundleManager>() == null)
            {
                var go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
                DontDestroyOnLoad(go);
            }
            // The manifest bundle is loaded like any other bundle, so it gains a user here and
            // stays loaded until UnloadAssetBundle brings its count down.
            LoadAssetBundle(Paths.buildOutput);
            var operation = new AssetBundleLoadManifestOperation(Paths.buildOutput, "AssetBundleManifest", typeof(AssetBundleManifest));
            m_InProgressOperations.Add(operation);
            return operation;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            // Each call adds one user to the bundle, which UnloadAssetBundle takes away again.
            LoadAssetBundle(assetBundleName);
            var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// A bundle already loaded or still downloading gains a user; otherwise it is read from the
        /// local cache when DownloadScene saved it there, else downloaded.
        /// </summary>
        static void LoadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return;
            }
            if (m_DownloadingRequests.ContainsKey(assetBundleName))
            {
                m_DownloadingUsers[assetBundleName]++;
                return;
            }
            // A fresh attempt drops an earlier failure, so GetLoadedAssetBundle stops reporting it
            // while the new request runs.
            m_DownloadingErrors.Remove(assetBundleName);
            // A cached copy is preferred to the network; its file name must equal the bundle name,
            // e.g. bundle "ui" is read from the assetbundles folder under persistentDataPath as
            // "ui".
            var cacheFile = Path.Combine(installTargetPath + "/assetbundles", assetBundleName);
            var url = File.Exists(cacheFile)
                ? "file://" + cacheFile
                : BaseDownloadingURL + assetBundleName + "?assets_version=" + m_AssetsVersion;
            var request = UnityWebRequest.GetAssetBundle(url);
            // The request runs on its own; Update checks isDone each frame and disposes of the
            // request once it is finished.
            request.SendWebRequest();
            m_DownloadingRequests.Add(assetBundleName, request);
            // Starts at 1 for this caller; callers that arrive during the download raise it in the
            // branch above.
            m_DownloadingUsers[assetBundleName] = 1;
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            // A recorded failure returns null together with its message; when there is neither an
            // error nor a loaded bundle, both results are null, meaning the bundle is still
            // downloading or was never requested.
            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            LoadedAssetBundle bundle;
            m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        public static Dictionary<string, string> GetDownloadingErrors()
        {
            // Returns the live table rather than a copy, so it reflects errors added later.
            return m_DownloadingErrors;
        }

        /// <summary>
        /// One user fewer; the bundle is unloaded when none is left.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            // Names that are not in the loaded table are ignored, including names still
            // downloading.
            if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return;
            }
            // Example: two LoadAssetAsync calls give a count of 2; the first unload leaves 1, and
            // the second reaches 0 and unloads the bundle.
            if (--bundle.m_ReferencedCount <= 0)
            {
                // Unload(false) releases the bundle itself but keeps alive the objects already
                // loaded from it.
                bundle.m_AssetBundle.Unload(false);
                m_LoadedAssetBundles.Remove(assetBundleName);
            }
        }

        public static void ReleaseAll()
        {
            // Unloads every loaded bundle whatever its count; requests in flight and queued
            // operations are left as they are.
            foreach (var bundle in m_LoadedAssetBundles.Values)
            {
                bundle.m_AssetBundle.Unload(false);
            }
            m_LoadedAssetBundles.Clear();
        }

        public static void DeleteCache(string cacheFile)
        {
            if (File.Exists(cacheFile))
            {
                File.Delete(cacheFile);
            }
        }

        public static void DeleteAllCache()
        {
            var path = installTargetPath + "/assetbundles";
            if (Directory.Exists(path))
            {
                // Deletes the whole cache folder with its contents, so later loads download again.
                Directory.Delete(path, true);
            }
        }

        void Update()
        {
            // Keys are collected first because the dictionary cannot be changed while it is being
            // enumerated.
            var finished = new List<string>();
            foreach (var entry in m_DownloadingRequests)
            {
                var request = entry.Value;
                if (!request.isDone)
                {
                    continue;
                }
                // Either error flag records a message and leaves the bundle unloaded; the name
                // still leaves the request table below.
                if (request.isNetworkError || request.isHttpError)
                {
                    m_DownloadingErrors[entry.Key] = string.Format("Failed downloading bundle {0} from {1}: {2}", entry.Key, request.url, request.error);
                }
                else
                {
                    // Success hands over every user counted during the download, e.g. three
                    // LoadAssetBundle calls during one download give m_ReferencedCount 3.
                    m_LoadedAssetBundles[entry.Key] = new LoadedAssetBundle((request.downloadHandler as DownloadHandlerAssetBundle).assetBundle)
                    {
                        m_ReferencedCount = m_DownloadingUsers[entry.Key]
                    };
                }
                finished.Add(entry.Key);
            }
            foreach (var key in finished)
            {
                m_DownloadingRequests[key].Dispose();
                m_DownloadingRequests.Remove(key);
            }

            // An operation that no longer needs updates leaves the list.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                {
                    m_InProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// An asset load that waits in the manager's list until its bundle is loaded, then runs the
    /// asset request on that bundle.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        /// <summary>
        /// Null until the asset request has finished, and also null when the loaded asset is not a
        /// T.
        /// </summary>
        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }
            return null;
        }

        /// <summary>
        /// Starts the asset request once its bundle is loaded; true while it still waits.
        /// </summary>
        public override bool Update()
        {
            // Once the asset request exists, the manager stops polling, and IsDone follows the
            // request itself.
            if (m_Request != null)
            {
                return false;
            }
            // Written on every poll; it is non-null only when the bundle's download failed.
            var bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
                return false;
            }
            // Keeps waiting while the bundle is still downloading; after an error it returns
            // false, so the operation leaves the list and IsDone reports the failure.
            return m_DownloadingError == null;
        }

        public override bool IsDone()
        {
            // A failed download counts as done, so a caller yielding on this operation does not
            // wait forever; the error is logged on each check.
            if (m_Request == null && m_DownloadingError != null)
            {
                Debug.LogError(m_DownloadingError);
                return true;
            }
            return m_Request != null && m_Request.isDone;
        }
    }
}
