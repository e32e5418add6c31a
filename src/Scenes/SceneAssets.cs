/*
 * Holds loaded Unity assets keyed by name and loads them from asset bundles through coroutines,
 * which callers must run to completion before reading with Find. Load splits names into batches of
 * four, starts every request in a batch at once and waits for all of them, then retries the
 * manager's download errors one name at a time. LoadAsync loads one name at a time. The
 * _isLoadingList shared between running coroutines keeps two of them from loading the same name
 * together. LoadAssetsFromBundle reads many assets from one bundle and spreads the work across
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scenes
{
    public class SceneAssets : Dictionary<string, UnityEngine.Object>, IDisposable
    {
        /// <summary>
        /// Names being fetched right now by LoadAsyncInternal; LoadAsyncParallel does not consult
        /// it.
        /// </summary>
        List<string> _isLoadingList = new List<string>();

        /// <summary>
        /// Returns null both when the name is missing and when the stored object is not a T,
        /// because "as" gives null on a type mismatch.
        /// </summary>
        public T Find<T>(string assetName) where T : UnityEngine.Object
        {
            UnityEngine.Object hitObject;
            return TryGetValue(assetName, out hitObject) ? hitObject as T : default(T);
        }

        /// <summary>
        /// Empties the store and the loading list; it only drops references and unloads no bundles.
        /// </summary>
        public virtual void Dispose()
        {
            _isLoadingList.Clear();
            Clear();
        }
        
        private void AddLoading(string name)
        {
            _isLoadingList.Add(name);
        }

        private void RemoveLoading(string name)
        {
            _isLoadingList.Remove(name);
        }
        
        private bool IsLoading(string name)
        {
            return _isLoadingList.Contains(name);
        }
        
        // 同時ロードの最大数設けてキュー形式で順次ロードしていく

        public IEnumerator Load(List<string> assetNames, Type assetType, Action<SceneAssets> onLoaded = null)
        {
            // With the default batch size of four, ten names give batches of 4, 4 and 2, and each
            // batch is awaited before the next one starts.
            var assetNamesList = DivideList(assetNames);
            foreach (List<string> names in assetNamesList) {
                yield return LoadAsyncParallel(names, assetType);
            }
            // Runs after all batches, so failures the manager recorded during any of them are
            // collected in one pass.
            yield return RetryDownloadingErrors(assetType);
            if (onLoaded != null) {
                onLoaded(this);
            }
        }

        // 順次ロード

        public IEnumerator LoadAsync(List<string> assetNames, Type assetType, Action<SceneAssets> onLoaded = null)
        {
            yield return LoadAsyncInternal(assetNames, assetType);
            if (onLoaded != null) {
                onLoaded(this);
            }
        }

        /// <summary>
        /// Sequential loader behind LoadAsync and the retry. The bundle name is the full asset name
        /// and the asset inside it is the file name without extension, so "ui/icons/sword.png"
        /// looks for "sword".
        /// </summary>
        IEnumerator LoadAsyncInternal(List<string> assetNames, Type assetType)
        {
            foreach (string assetName in assetNames) {
                // Waits while another coroutine holds this name, then skips the name if that load
                // already stored it, so one name is never fetched twice at once.
                while (IsLoading(assetName)) {
                    yield return null;
                }
                if (IsLoadedAsset(assetName)) continue;

                AddLoading(assetName);
                var fileName = Path.GetFileNameWithoutExtension(assetName);
                AssetBundles.AssetBundleLoadAssetOperation request =  AssetBundles.AssetBundleManager.LoadAssetAsync(assetName, fileName, assetType);
                yield return request;
                while (true) {
                    if (request.IsDone()) break;
                    yield return null;
                }
                UnityEngine.Object asset = request.GetAsset<UnityEngine.Object>();
                // A failed load must still clear the loading mark, or any later coroutine asking
                // for this name would wait forever.
                if(asset == null) {
                    RemoveLoading(assetName);
                    continue;
                }
                Add(assetName, asset);
                AssetBundles.AssetBundleManager.UnloadAssetBundle(assetName);
                RemoveLoading(assetName);
            }
        }

        /// <summary>
        /// Groups by index divided by divideNum, so each list holds consecutive names in their
        /// original order and only the last list may be shorter.
        /// </summary>
        private static List<List<string>> DivideList(List<string> loadAssetBundleNameList, int divideNum = 4)
        {
            // リストを使って分割する。

            // リストを繰り返し処理できるように拡張メソッドでソートデータを取り出す
            var sortData = loadAssetBundleNameList.Select((v, i) => new {v, i});

            // グループ化されたデータを取り出す
            // グループのキーはソートデータのindexをdivideNumで割った数
            // ※Closure化している部分が使われている
            var groupData = sortData.GroupBy(v => v.i / divideNum);

            // プロパティごとにデータを取り出す
            // ここではv.vがソースデータになるのでそのデータをリストにして取り出す
            return groupData.Select(g => g.Select(v => v.v).ToList()).ToList();
        }

        private IEnumerator LoadAsyncParallel(List<string> assetNames, Type assetType)
        {
            var requests = new Dictionary<string, AssetBundles.AssetBundleLoadAssetOperation>();
            foreach (var assetName in assetNames)
            {
                var fileName = Path.GetFileNameWithoutExtension(assetName);
                var request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetName, fileName, assetType);
                try {
                    // A name repeated within one batch makes Add throw; the warning is logged and
                    // only the first request for that name is tracked.
                    requests.Add(assetName, request);
                }
                catch(Exception e) {
                    Debug.LogWarning("Ex:" + e.Message + " conflict assetName: " + assetName);
                }
            }
            while (true)
            {
                // Waits for the whole batch, so one slow request holds back the rest of its batch.
                if (requests.All(r => r.Value.IsDone())) break;
                yield return null;
            }
            foreach (var obj in requests)
            {
                var assetName = obj.Key;
                // Names stored meanwhile, for example by another coroutine, are skipped without
                // unloading a bundle; null assets are also skipped without any log.
                if (IsLoadedAsset(assetName)) continue;
                var request = obj.Value;
                UnityEngine.Object asset = request.GetAsset<UnityEngine.Object>();
                if(asset == null) continue;
                Add(assetName, asset);
                AssetBundles.AssetBundleManager.UnloadAssetBundle(assetName);
            }
        }
        
        IEnumerator RetryDownloadingErrors(Type assetType)
        {
            // The error collection belongs to the manager; clearing it after copying the keys
            // stops the same failures from being retried on a later Load.
            var errors = AssetBundles.AssetBundleManager.GetDownloadingErrors();
            if (!errors.Any()) {
                yield break;
            }
            var assetNames = errors.Keys.ToList();
            errors.Clear();
            yield return LoadAsyncInternal(assetNames, assetType);
        }
        
        public IEnumerator LoadAssetsFromBundleIfNotExisted(string assetBundleName, List<string> assetNames, Type assetType, Action<SceneAssets> onLoaded = null)
        {
            var existedAssetNames = Keys;
            // Keys is the live key collection, but the filter runs only once, at ToList, before
            // loading starts.
            yield return LoadAssetsFromBundle(assetBundleName, assetNames.Where(assetName => !existedAssetNames.Contains(assetName)).ToList(), assetType, onLoaded);
        }

        /// <summary>
        /// The first name goes through the manager so that the bundle is fetched; later names are
        /// read straight from that bundle. If a request comes back null, the bundle stays unset and
        /// the next name tries the manager again.
        /// </summary>
        public IEnumerator LoadAssetsFromBundle(string assetBundleName, List<string> assetNames, Type assetType, Action<SceneAssets> onLoaded = null)
        {
            AssetBundles.LoadedAssetBundle assetBundle = null;
            var startTime = Time.realtimeSinceStartup;
            foreach (var assetName in assetNames) {
                if (assetBundle == null) {
                    var request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, assetType);
                    yield return request;
                    if(request == null) continue;
                    while (true) {
                        if (request.IsDone()) break;
                        yield return null;
                    }
                    string error;
                    assetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
                    
                    // The bundle is already held at this point, so skipping an already loaded name
                    // still lets later names use the direct path.
                    if (IsLoadedAsset(assetName)) {
                        Debug.LogWarning("Try to load same assetName: " + assetName);
                        continue;
                    }
                    UnityEngine.Object asset = request.GetAsset<UnityEngine.Object>();
                    if(asset == null) continue;
                    AddOrReplace(assetName, asset);
                }
                else {
                    // LoadAllAssetを使うとスキンシェーダ等があった時にフリーズするので個別にロードしていく
                    // Patch Freeze
                    if (IsLoadedAsset(assetName)) {
                        Debug.LogWarning("Try to load same assetName: " + assetName);
                        continue;
                    }
                    // Loads synchronously. The elapsed-time check below yields a frame once more
                    // than 1/32 s, about 31 ms, has passed since the last yield.
                    UnityEngine.Object asset = assetBundle.m_AssetBundle.LoadAsset(assetName, assetType);
                    AddOrReplace(assetName, asset);
                    // 時間かかっている場合はゲームが引っかかるので
                    // 時間がかかっている場合は描画が一段落してから次の処理を行う
                    var diffTime = Time.realtimeSinceStartup - startTime;
                    if (diffTime > 1.0f / 32f) {
                        yield return null;
                        startTime = Time.realtimeSinceStartup;
                    }
                }
            }
            
            yield return null;
            
            if (assetBundle != null) {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(assetBundleName);
            }
            if (onLoaded != null) {
                onLoaded(this);
            }
        }

        private bool IsLoadedAsset(string assetName)
        {
            return ContainsKey(assetName);
        }

        public void UnloadAssets(List<string> assetNames)
        {
            foreach (var assetName in assetNames) {
                if (!IsLoadedAsset(assetName)) continue;
                // Nulls the entry before removing it; the asset name is also used as the bundle
                // name to unload.
                this[assetName] = null;
                Remove(assetName);
                AssetBundles.AssetBundleManager.UnloadAssetBundle(assetName);
            }
        }

        private void AddOrReplace(string assetName, UnityEngine.Object asset)
        {
            UnityEngine.Object hitObject;
            // On a duplicate name the stored asset stays, and the newly loaded one is unloaded
            // with Resources.UnloadAsset.
            if (TryGetValue(assetName, out hitObject)) {
                Debug.LogWarning("Loaded same assetName: " + assetName);
                Resources.UnloadAsset(asset); // ロードする前にメモリにいたらそのままロード
            }
            else {
                Add(assetName, asset);
            }
        }
    }
}
