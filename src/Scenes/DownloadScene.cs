/*
 * Runs a download screen that fetches asset bundles and CRI cue sheet files whose local copies are
 * missing or out of date, while showing a carousel of character prefabs. Load opens the scene.
 * LoadAssets then fills the carousel and size_dict from the server, and only after that does Init
 * build the download lists and start StartDownloads, which needs size_dict to total the bytes.
 * StartDownloads asks for confirmation and runs the bundle downloads, then the cue sheet
 * downloads, one file at a time; both advance the shared counters current and current_size. Update
 * turns those counters into the progress bar and remaining-MB text every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using AssetBundles;
using Jalriren;
using Jalriren.Cri;
using Core;

namespace Scenes
{
    /// <summary>
    /// Scene component whose fields hold the carousel instances and the download counters that the
    /// coroutines write and Update reads each frame.
    /// </summary>
    public class DownloadScene : BaseScene
    {
        /// <summary>
        /// パンパー
        /// </summary>
        [SerializeField]
        Image progressBar;

        /// <summary>
        /// DLするMBの表示
        /// </summary>
        [SerializeField]
        Text progressAmount;

        /// <summary>
        /// 左側一面のオブジェクト
        /// </summary>
        [SerializeField]
        GameObject screenArea;

        [SerializeField]
        /// <summary>
        /// キャラクターの親オブジェクト
        /// </summary>
        GameObject character;

        [SerializeField]
        /// <summary>
        /// 右向きの矢印ボタン
        /// </summary>
        Button rightArrowButton;

        [SerializeField]
        /// <summary>
        /// 左向きの矢印ボタン
        /// </summary>
        Button leftArrowButton;

        [SerializeField]
        /// <summary>
        /// 次へボタン
        /// </summary>
        Button nextButton;

        /// <summary>
        /// Shown only between the confirmation dialog and the end of the downloads.
        /// </summary>
        [SerializeField]
        GameObject downloadingDesc;

        /// <summary>
        /// 表示するキャラクターのオブジェクト
        /// </summary>
        List<GameObject> assets = new List<GameObject>();

        /// <summary>
        /// Files processed so far against files queued; current grows after each attempt, whether
        /// or not that file succeeded.
        /// </summary>
        int current;
        int total;
        /// <summary>
        /// Bytes processed against bytes queued, summed from size.csv for bundles and from each cue
        /// sheet's size; Update divides them for the bar.
        /// </summary>
        int current_size;
        int total_size;
        int skipCount;
        const int SKIP_NUM = 10;
        /// <summary>
        /// The carousel item now shown; it stays null until FadeIn finds at least one instance, and
        /// NextContents and PrevContents swap it once their fade ends.
        /// </summary>
        GameObject currentAsset;

        /// <summary>
        /// Maps a bundle name to its size in bytes, filled from size.csv by LoadAssetBundle; a name
        /// absent here counts as zero both in the total and in progress, so the two stay
        /// consistent.
        /// </summary>
        Dictionary<string, int> size_dict = new Dictionary<string, int>();

        /// <summary>
        /// シーン読み込み
        /// </summary>
        public static void Load(Action onDownloadFinish) {
            // Without CRI initialised or a loaded bundle manifest, the later hash and cue sheet
            // lookups cannot run, so the scene is skipped and the caller continues at once.
            if(!CriJalrirenManager.IsInitialized) {
                Debug.LogError("DownloadScene, Jalriren.Cri.CriJalrirenManager.IsInitialized == false");
                onDownloadFinish();
                return;
            }

            if(AssetBundleManager.AssetBundleManifestObject == null) {
                Debug.LogError("DownloadScene, AssetBundles.AssetBundleManager.AssetBundleManifestObject == null");
                onDownloadFinish();
                return;
            }

            // モーダル表示
            App.layer.modal.ShowLoading();

            // シーンを読み込み
            LoadScene("Download", baseScene => {
                // The callback receives the newly loaded scene; the as cast gives null if it is
                // not a DownloadScene.
                var scene = baseScene as DownloadScene;
                App.layer.modal.ShowLoading();
                // LoadAssets runs first so the carousel instances and size_dict exist before Init
                // computes totals from them.
                scene.LoadAssets(
                    () => {
                        scene.Init(onDownloadFinish);
                    }
                );
            }, SceneMode.RemoveAllScenes);
        }

        /// <summary>
        /// アセット読み込み
        /// </summary>
        /// <param name="onFinish">演出終了</param>
        public void LoadAssets(Action onFinish) {
            StartCoroutine(LoadAssetBundle(
                AssetBundles.Paths.downloader,
                onFinish
            ));
        }

        /// <summary>
        /// Refreshes the downloader bundle in the local cache when its stored hash differs from the
        /// manifest, instantiates its prefabs under character, reads size.csv, and finally calls
        /// onFinish.
        /// </summary>
        IEnumerator LoadAssetBundle(string assetBundleName, Action onFinish) {
            // トリョコキャラを取得する為に、キャッシュを参照しに行く
            var targetPath = AssetBundleManager.installTargetPath + "/assetbundles";
            var cacheFile = Path.Combine(targetPath, assetBundleName);
            var hash = AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(assetBundleName);
            var localHashStr = HashUtil.ReadHash128(targetPath, assetBundleName);
            Debug.Log("hash:" + hash.ToString() + " localHashStr:" + localHashStr);
            // A missing hash record (null) or one that differs from the manifest's Hash128 string
            // means the cached copy cannot be used as it is.
            if (localHashStr == null || localHashStr != hash.ToString())
            {
                string url = Path.Combine(AssetBundleManager.BaseDownloadingURL, assetBundleName);

                UnityWebRequest download = UnityWebRequest.Get(url);
                yield return download.SendWebRequest();

                if (download.isDone && !download.isHttpError && !download.isNetworkError)
                {
                    try
                    {
                        // The old file is removed before the new bytes are written; any exception
                        // is only logged, and the load below then reads whatever is left at
                        // cacheFile.
                        AssetBundleManager.DeleteCache(cacheFile);
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        // The hash is written only after the bundle bytes, so a failed write leaves
                        // the bundle counted as out of date.
                        File.WriteAllBytes(cacheFile, download.downloadHandler.data);
                        HashUtil.WriteHash128(targetPath, assetBundleName, hash);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Exception:" + ex.Message);
                    }
                }
                else
                {
                    Debug.LogError("Error, msg:" + download.error + " url:" + url);
                }
            }

            // ダウンロードしなかったり、ダウンロード成功した場合はキャッシュから読み込む
            var localFileUrl = "file://" + cacheFile;
            Debug.Log(localFileUrl);

            var req = UnityWebRequest.GetAssetBundle(localFileUrl);
            yield return req.SendWebRequest();
            var assetBundle = (req.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
            // If the file is missing or unreadable the bundle is null, the carousel stays empty
            // and the method moves on to size.csv.
            if (req.isDone && assetBundle != null)
            {
                // Only prefab entries are used; they pass through Shuffle before loading, and
                // assets keeps the resulting order, which is the order the arrow buttons step
                // through.
                var allAssetName = assetBundle.GetAllAssetNames().Where(n => n.EndsWith(".prefab")).ToList().Shuffle();
                foreach (var assetName in allAssetName)
                {
                    var assetReq = assetBundle.LoadAssetAsync(assetName);
                    yield return assetReq;
                    if (assetReq.isDone)
                    {
                        var prefab = assetReq.asset as GameObject;
                        var instance = Instantiate(prefab) as GameObject;
                        // worldPositionStays false keeps the prefab's local position, rotation and
                        // scale relative to character.
                        instance.transform.SetParent(character.transform, false);
                        assets.Add(instance);
                    }
                    else
                    {
                        Debug.LogError("load asset error, assetName:" + assetName);
                    }
                }
                // Unload(false) releases the bundle but leaves the loaded prefabs and their
                // instances alive.
                assetBundle.Unload(false);
            }
            else{
                Debug.LogError("Error, msg:" + req.error + " url:" + localFileUrl);
            }

            string size_url = Path.Combine(AssetBundleManager.BaseDownloadingURL, "size.csv");
            UnityWebRequest size_csv = UnityWebRequest.Get(size_url);
            yield return size_csv.SendWebRequest();
            Debug.Log("isDone:" + size_csv.isDone + " isHttpError:" + size_csv.isHttpError + " isNetworkError:" + size_csv.isNetworkError);
            // On failure size_dict keeps its earlier contents, which are empty on a first run, so
            // every bundle then counts as zero bytes.
            if (size_csv.isHttpError || size_csv.isNetworkError)
            {
                Debug.LogError("load size.csv: " + size_csv.error);
            }
            else
            {
                size_dict.Clear();
                StringReader reader = new StringReader(size_csv.downloadHandler.text);
                // Each line is read as name,size; Dictionary.Add throws on a repeated name and
                // int.Parse throws on a non-number, and either ends this coroutine before onFinish
                // runs.
                while (reader.Peek() > -1)
                {
                    var line = reader.ReadLine();
                    var line_list = line.Split(',');
                    size_dict.Add(line_list[0], int.Parse(line_list[1]));
                }
                reader.Close();
            }

            onFinish();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Action onDownloadFinish) {
            // 最初に選択させておくオブジェクト
            selectFirst = rightArrowButton;

            // カメラ設定
            SetCommonCamera();

            // アセットバンドルのリストを作成
            var assetbundles = GetAssetBundleDownloads();

            // Cueリストを作成
            var acbs = GetAcbDownloads();

            // Counters restart at zero; StartDownloads sets the totals, and the two download
            // coroutines raise current and current_size.
            current = 0;
            total = 0;
            current_size = 0;
            total_size = 0;

            // 次へボタンをクリック
            nextButton.SetListener(() => {
                // The next button hands control back to the caller through the same callback that
                // StartDownloads invokes when it finishes.
                onDownloadFinish();
            });

            //右矢印ボタンをクリック
            rightArrowButton.SetListener(() => {
                // Each click starts its own transition coroutine; the coroutine locks both arrows
                // first thing.
                StartCoroutine(NextContents());
            });

            //左矢印ボタンをクリック
            leftArrowButton.SetListener(() => {
                StartCoroutine(PrevContents());
            });

            // Filtering, confirmation and downloading run as a coroutine, so the arrow buttons
            // keep working during the downloads.
            StartCoroutine(StartDownloads(assetbundles, acbs, onDownloadFinish));
        }

        /// <summary>
        /// 次の画像を表示
        /// </summary>
        IEnumerator NextContents() {

            // ボタン無効設定
            rightArrowButton.interactable = false;
            // Both arrows are locked so that a second click cannot start another transition while
            // currentAsset is still the outgoing item.
            leftArrowButton.interactable = false;

            var index = assets.IndexOf(currentAsset);
            // Wraps past the end: with 3 assets, index 2 gives (2 + 1) % 3 = 0, the first item.
            var nextIndex = (index + 1) % assets.Count;
            var nextAsset = assets[nextIndex];
            nextAsset.SetActive(true);

            var curAnimator = currentAsset.GetComponent<Animator>();
            var nextAnimator = nextAsset.GetComponent<Animator>();

            curAnimator.Play("FadeOut", 0);
            nextAnimator.Play("FadeIn", 0);

            // One frame passes so the Play calls take effect before WaitForAnimation inspects
            // layer 0 of the outgoing animator.
            yield return null;
            yield return new WaitForAnimation(curAnimator, 0, 1f);

            // The outgoing item is hidden only after its animation, and currentAsset changes last,
            // so the next click starts from the new item.
            currentAsset.SetActive(false);
            currentAsset = nextAsset;

            // ボタン有効設定
            rightArrowButton.interactable = true;
            leftArrowButton.interactable = true;
        }

        /// <summary>
        /// 前の画像を表示
        /// </summary>
        IEnumerator PrevContents() {

            // ボタン無効設定
            rightArrowButton.interactable = false;
            leftArrowButton.interactable = false;

            var index = assets.IndexOf(currentAsset);
            // Wraps before the start: with 3 assets, index 0 gives 2, the last item; any other
            // index steps back by one.
            var prevIndex = index == 0 ? assets.Count - 1 : index - 1;
            var prevAsset = assets[prevIndex];
            prevAsset.SetActive(true);

            var curAnimator = currentAsset.GetComponent<Animator>();
            var prevAnimator = prevAsset.GetComponent<Animator>();

            // Plays the PrevFadeOut and PrevFadeIn states instead of FadeOut and FadeIn; otherwise
            // the flow matches NextContents.
            curAnimator.Play("PrevFadeOut", 0);
            prevAnimator.Play("PrevFadeIn", 0);

            yield return null;
            yield return new WaitForAnimation(curAnimator, 0, 1f);

            currentAsset.SetActive(false);
            currentAsset = prevAsset;

            // ボタン有効設定
            rightArrowButton.interactable = true;
            leftArrowButton.interactable = true;
        }

        /// <summary>
        /// ダウンロード開始
        /// </summary>
        IEnumerator StartDownloads(List<string> assetbundles, List<string> acbs, Action onDownloadFinish) {
            // startTime only feeds the timing log below.
            var startTime = Time.realtimeSinceStartup;

            int download_size = 0;
            List<string> download_assetbundles = new List<string>();
            // アセットバンドル
            // キャッシュ済みのものを除外
            var targetPath = AssetBundleManager.installTargetPath + "/assetbundles";
            foreach (var assetBundleName in assetbundles)
            {
                var hash = AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(assetBundleName);
                var localHashStr = HashUtil.ReadHash128(targetPath, assetBundleName);
                Debug.Log("hash:" + hash.ToString() + " localHashStr:" + localHashStr);
                // A bundle is skipped only when a stored hash exists and equals the manifest's;
                // anything else is queued, and its size.csv size, if listed, is added to the
                // total.
                if (localHashStr != null && localHashStr == hash.ToString())
                {
                    continue;
                }
                download_assetbundles.Add(assetBundleName);
                var size = 0;
                if(size_dict.TryGetValue(assetBundleName, out size))
                {
                    download_size += size;
                }
            }

            // PathInfo, built from the configured asset host, supplies the local CRI folder for
            // the MD5 check and later the remote and local .acb paths.
            var pathInfo = new PathInfo(new Uri(ServerConfig.Instance.assetBundleHost));
            var manifest = App.cri.GetCriManifest();

            // キャッシュ済みのものを除外
            List<CriManifestCueSheet> download_acbs = new List<CriManifestCueSheet>();
            foreach (var acb in acbs)
            {
                // Names are matched against the CRI manifest; a name with no cue sheet there is
                // logged and left out of both counts.
                var cue_sheet = manifest.cue_sheets.FirstOrDefault(c => c.name == acb);
                if (cue_sheet == null)
                {
                    Debug.Log("cue_sheet == null, acb:" + acb);
                    continue;
                }
                var manifestMd5 = cue_sheet.acb_md5;
                var localMd5Str = HashUtil.ReadMd5(pathInfo.LocalCriPath, cue_sheet.acb);
                // Cue sheets compare the MD5 stored for their .acb file with acb_md5 from the
                // manifest, mirroring the bundle hash check.
                if (localMd5Str != null && localMd5Str == manifestMd5)
                {
                    continue;
                }
                download_acbs.Add(cue_sheet);
                download_size += cue_sheet.size;
            }
            // total counts files and total_size counts bytes; Update uses total only to decide
            // whether to show the remaining text.
            total = download_assetbundles.Count + download_acbs.Count;
            total_size = download_size;

            Debug.Log("DownloadScene, startTime:" + startTime + " cur time:" + Time.realtimeSinceStartup);
            // With nothing to fetch, the fade, dialog and downloads are skipped and the method
            // goes straight to the finishing steps.
            if (total > 0)
            {
                // フェードイン
                yield return FadeIn();

                // 確認ダイアログ表示
                var startFlg = false;
                // Bytes become MB by dividing twice by 1024: 5,242,880 / 1024 / 1024 = 5.00, shown
                // with two decimals.
                var msg = string.Format("{0:F2}MBの更新データがあります。ダウンロードを開始します。", download_size / 1024.0f / 1024.0f);
                App.layer.modal.OpenConfirmWindow(
                    "ダウンロード",
                    msg,
                    (w) => {
                        w.Close();
                        startFlg = true;
                    }
                );
                // The dialog offers only the confirm callback, so the coroutine waits until it is
                // pressed; startFlg is captured by that lambda.
                yield return new WaitUntil(() => {
                    return startFlg == true;
                });
                downloadingDesc.SetActive(true);

                Debug.LogWarningFormat("total count:" + total + " total size: {0:F2}MB", download_size / 1024.0f / 1024.0f);
                // Bundles and then cue sheets download in sequence, not in parallel, each list one
                // file at a time.
                if (download_assetbundles.Any())
                {
                    // アセットバンドル開始
                    yield return StartAssetBundleDownloads(download_assetbundles);
                }
                // ACB開始
                if (download_acbs.Any())
                {
                    yield return StartAcbDownloads(download_acbs, pathInfo, manifest);
                }
            }

            // 両方完了
            nextButton.interactable = true;
            downloadingDesc.SetActive(false);
            App.layer.background.Show();
            if (onDownloadFinish != null)
            {
                onDownloadFinish();
            }
        }

        /// <summary>
        /// アセットバンドルダウンロード開始
        /// </summary>
        /// <param name="downloads">DLするAssetBundle名リスト</param>
        IEnumerator StartAssetBundleDownloads(List<string> downloads) {
            // Downloads each queued bundle from BaseDownloadingURL and replaces its cache file and
            // stored hash, as LoadAssetBundle does for the downloader bundle.
            var targetPath = AssetBundleManager.installTargetPath + "/assetbundles";
            foreach (var assetBundleName in downloads)
            {
                var cacheFile = Path.Combine(targetPath, assetBundleName);
                var hash = AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(assetBundleName);
                string url = Path.Combine(AssetBundleManager.BaseDownloadingURL, assetBundleName);
                Debug.Log("http get:" + url);

                UnityWebRequest download = UnityWebRequest.Get(url);
                yield return download.SendWebRequest();

                if (download.isDone && !download.isHttpError && !download.isNetworkError)
                {
                    try
                    {
                        // いったん削除
                        AssetBundleManager.DeleteCache(cacheFile);

                        // ディレクトリ作成
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        //ファイル書き出し
                        File.WriteAllBytes(cacheFile, download.downloadHandler.data);
                        // If any write step throws, the catch logs it and the loop carries on with
                        // the next bundle.
                        HashUtil.WriteHash128(targetPath, assetBundleName, hash);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Exception:" + ex.Message);
                    }
                }
                else
                {
                    Debug.LogError("Error, msg:" + download.error + " url:" + url);
                }

                // Counters advance after every attempt, success or failure, so the bar reaches
                // full once the list is done; the size uses the same size_dict lookup as the
                // total.
                current++;

                var size = 0;
                if(size_dict.TryGetValue(assetBundleName, out size))
                {
                    current_size += size;
                }
            }

            yield return null;
        }

        /// <summary>
        /// ACBダウンロード開始
        /// </summary>
        /// <param name="acbs">CriManifestCueSheetのリスト</param>
        /// <param name="pathInfo">CRIファイルのパス情報</param>
        IEnumerator StartAcbDownloads(List<CriManifestCueSheet> acbs, PathInfo pathInfo, CriManifest manifest)
        {
            // Same flow as the bundle loop for .acb files: the URL and the local path come from
            // PathInfo, and the MD5 record is written through HashUtil.WriteMd5File after the
            // bytes.
            foreach (var acb in acbs)
            {
                var cue_sheet = acb;
                var url = pathInfo.RemoteCriPath(cue_sheet.acb);
                var cacheFile = pathInfo.LocalCriFilePath(cue_sheet.acb);
                Debug.Log("http get:" + url);

                UnityWebRequest download = UnityWebRequest.Get(url);
                yield return download.SendWebRequest();

                if (download.isDone && !download.isHttpError && !download.isNetworkError)
                {
                    try {
                        // いったん削除
                        AssetBundleManager.DeleteCache(cacheFile);

                        // ファイル書き出し
                        File.WriteAllBytes(cacheFile, download.downloadHandler.data);
                        HashUtil.WriteMd5File(pathInfo.LocalCriPath, cue_sheet.acb);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Exception:" + ex.Message);
                    }
                }
                else
                {
                    Debug.LogError("Error, msg:" + download.error + " url:" + url);
                }
                current++;
                // cue_sheet.size is the same value summed into total_size, so a full pass brings
                // current_size up to the cue sheets' share of the total.
                current_size += cue_sheet.size;
            }
            yield return null;
        }

        /// <summary>
        /// 毎フレーム 
        /// </summary>
        protected override void Update() {
            // 左上のパンパー
            progressBar.fillAmount = total_size == 0 ? 0 : (float)current_size / (float)total_size;

            // 残りのMBを表示しておく
            if (total != 0)
            {
                // The bar above reads 0 when total_size is 0 to avoid dividing by zero; otherwise,
                // with total 12,582,912 and current 3,145,728, the fill is 0.25 and the text shows
                // 9.00MB remaining, clamped at zero.
                var mb_f = (total_size - current_size) / 1024.0f / 1024.0f;
                progressAmount.text = string.Format("残り{0:F2}MB", (mb_f > 0 ? mb_f : 0));
            }
            else
            {
                // Empty text while nothing is queued, including before StartDownloads sets total.
                progressAmount.text = string.Empty;
            }
        }

        public string[] GetAllAssetBundleName()
        {
            // Every bundle name listed in the loaded manifest, used for the folder grouping below.
            return AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();
        }

        public List<string> GetAssetBundleDownloads()
        {
            // Starts from Paths.bundles and adds every manifest bundle inside the listed folders;
            // Except then removes the startup list and also drops repeated names, since it returns
            // distinct elements.
            var allAssetBundles = Paths.bundles.ToList();
            string[] assetBundleFolders = new string[]
            {
                Paths.battle_bg, // "battle_bg" フォルダ内のアセットバンドルをすべてダウンロード
                Paths.story_char_cut_in // 回想キャラ立ち絵
            };
            // Groups names by first path segment: battle_bg/battle_bg_110010 falls under
            // battle_bg, and a name without a slash forms its own group.
            var folderGroup = GetAllAssetBundleName().GroupBy(a => a.Contains("/") ? a.Split('/').First() : a).ToList();
            foreach (var key in assetBundleFolders)
            {
                // Only the first segment of each folder entry is compared, so the whole top-level
                // folder is taken.
                var abs = folderGroup.FirstOrDefault(a => a.Key == key.Split('/').First()).ToList();
                // 指定フォルダ以下のアセットバンドルを追加
                allAssetBundles.AddRange(abs);
            }

            // 全てのアセットバンドルから起動時ダウンロードされたものを除外して返します
            return allAssetBundles.Except(assetbundles).ToList();
        }

        public List<string> GetAcbDownloads()
        {
            // Cue sheet names starting with vo_ are left out, repeats collapse through Distinct,
            // and the voices entries are then removed.
            var manifest = App.cri.GetCriManifest();
            // すでにダウンロードされているファイルを除外して返します
            return manifest.cue_sheets
                .Where(c => !c.name.StartsWith("vo_"))
                .Select(c => c.name)
                .Distinct()
                .Except(voices).ToList();
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        public override IEnumerator FadeIn() {
            // 背景を表示
            screenArea.SetActive(true);

            // 黒背景をフェードアウト
            yield return fader.FadeIn();

            // UIレイヤーの背景を非表示
            App.layer.background.Hide();

            // 1枚目の画像を表示
            var firstAsset = assets.FirstOrDefault();
            // Unity's object truth test is false when assets is empty, so no item is shown and
            // currentAsset stays null.
            if (firstAsset)
            {
                currentAsset = firstAsset;
                firstAsset.SetActive(true);
            }

            // ボタン有効設定
            rightArrowButton.interactable = true;
            leftArrowButton.interactable = true;
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        public override IEnumerator FadeOut() {
            // No exit animation; the coroutine just lets one frame pass.
            yield return null;
        }

        /// <summary>
        /// Bundle names that GetAssetBundleDownloads removes from this scene's download list.
        /// </summary>
        public static List<string> assetbundles = new List<string> {
            "battle_bg/battle_bg_110010",
            "battle_bg/battle_bg_110011",
            "battle_bg/battle_bg_240010",
            "battle_effect",
            "char_chip_clothing_icon",
            "char_chip_icon",
            "char_face_icon",
            "char_sp_skill_name",
            "char_summon_name",
            "enemy_chip/e_72_0001",
            "enemy_chip/e_72_0002",
            "enemy_chip/e_72_0003",
            "enemy_chip/e_7_0001",
            "enemy_chip/e_8_0001",
            "gacha_button/2001_1",
            "gacha_button/2001_2",
            "gacha_button/4001_1",
            "gacha_slide/2001_1",
            "gacha_slide/4001_1",
            "garden_bg/bg_0014",
            "garden_bg_icon",
            "garden_floor/fl_0001",
            "garden_floor_icon",
            "garden_icon",
            "garden_object/ob_004001",
            "garden_object/ob_004003",
            "garden_object/ob_007001",
            "garden_object/ob_009001",
            "garden_object/ob_013001",
            "garden_object/ob_018001",
            "garden_object/ob_022001",
            "garden_object/ob_502006",
            "garden_object/ob_502007",
            "garden_object/ob_products_006001",
            "garden_object_icon",
            "garden_wall/wa_0001",
            "garden_wall_icon",
            "home_bg/10_1",
            "illustration/i_1025",
            "illustration/n_10101",
            "illustration/n_10201",
            "illustration/n_10401",
            "item_icon",
            "region_image/chapter1_000",
            "region_thumb/chapter1_000",
            "stamp",
            "story_anim/opening",
            "story_anim/openinglogo",
            "story_anim/youkai_emaki",
            "story_bg/story_bg_01010",
            "story_bg/story_bg_01011",
            "story_bg/story_bg_01020",
            "story_bg/story_bg_02030",
            "story_bg/story_bg_03010",
            "story_bg/story_bg_100011",
            "story_bg/story_bg_110010",
            "story_bg/story_bg_220012",
            "story_char_cut_in/n_10201",
            "title_icon",
            "tutorial_image/1_1",
            "tutorial_image/1_2",
            "tutorial_image/2_1",
            "tutorial_image/2_2",
            "tutorial_image/3_1",
            "tutorial_image/3_2",
            "tutorial_image/3_3",
            "tutorial_image/5_1",
            "tutorial_image/5_2",
            "tutorial_image/5_3",
            "tutorial_image/9_1",
            "weapon_icon",
        };

        /// <summary>
        /// Entries that GetAcbDownloads removes from the cue sheet names it builds.
        /// </summary>
        public static List<string> voices = new List<string> {
            "battle_norm01.acb",
            "jingle.acb",
            "ev_trip.acb",
            "se_battleskill.acb",
            "se_battlesystem.acb",
            "se_system.acb",
            "title01.acb",
            "vo_pa_arimitsu.acb",
            "vo_pa_kanna.acb",
            "vo_pa_satsuki.acb",
            "win01.acb",
        };
    }
}
