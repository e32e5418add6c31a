/*
 * Scene-level manager for CRI audio. Awake makes the first instance the shared Instance.
 * Initialize then downloads and parses the manifest, passes the listed files to validation,
 * registers the ACF with retries, and adds the CriAtom and BGM handler components. Handlers ask it
 * whether a cue sheet is embedded in StreamingAssets or downloaded, queue files on the loader, and
 * run them through StartLoader, whose _idle lock lets one load run at a time. It also owns the
 * parent object for scene-surviving sources and destroys each one only after it stops playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalriren.Cri;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalriren.Cri
{
	public class CriJalrirenManager : MonoBehaviour
	{
		public static bool IsInitialized { get; private set; }

		//initialize
		[SerializeField]
		private bool _dontDestroyOnLoad;

		public static CriJalrirenManager Instance;

		GameObject _sourceParent;

		public CriBgmHandler bgm
		{
			get
			{
				return _bgmHandler;
			}
		}

		CriBgmHandler _bgmHandler;

		CriAtom _criAtom;

		private CriJalrirenLoader _loader;

		CriManifest _criManifest;

		public CriManifest GetCriManifest(){
			return _criManifest;
		}

		/// <summary>
		/// Returns the GameObject of the first transform with exactly this name, searching go
		/// itself and its children, or null if none matches.
		/// </summary>
		private static GameObject FindGameObject(GameObject go, string name,
			bool includeInactive = false)
		{
			var found = go.GetComponentsInChildren<Transform>(includeInactive).FirstOrDefault(t => t.name == name);
			return found == null ? null : found.gameObject;
		}

		//Private Members

		void Awake()
		{
			// A second manager only logs, so Instance keeps pointing at the first one.
			if (Instance != null)
			{
				Debug.LogError("[CriJalrirenManager] There are more than 1 Manager?");
				return;
			}

			IsInitialized = false;

			_sourceParent = FindGameObject(gameObject, "AtomSources");

			Instance = this;
			if (_dontDestroyOnLoad)
			{
				DontDestroyOnLoad(this);
			}
		}

		public IEnumerator Initialize(string assetHost)
		{
			if (IsInitialized)
			{
				Debug.LogWarning("[CriJalrirenManager] double Initialize?.");
				yield break;
			}

			if (_loader == null)
			{
				_loader = new CriJalrirenLoader();
			}

			_loader.SetRemoteHost(assetHost);
			
			// Manifestファイルを取得する
			yield return LoadManifest();

			if (_criManifest == null)
			{
				Debug.LogError("[CriJalrirenManager] manifest was not loaded.");
				yield break;
			}
			
			ValidateAllFiles();
			
			IsInitialized = true;
			
			// Update pumps the loader only while IsInitialized is true, so the flag is set here to
			// let the loader advance during the ACF load below.
			yield return LoadAcf(3);

			_criAtom = gameObject.AddComponent<CriAtom>();
			_bgmHandler = gameObject.AddComponent<CriBgmHandler>();
			
			Debug.Log("[CriJalrirenManager] CriJalrirenManager initialized.");
		}
		
		/// <summary>
		/// CueSheetの組み込みファイルが存在するかを判定する。
		/// </summary>
		/// <param name="cueSheet">cueSheetの名称 e.g)main, title</param>
		/// <returns></returns>
		public bool IsEmbedInstalled(string cueSheet)
		{
			var manifest = FindCueSheetManifest(cueSheet);
			if (manifest == null)
			{
				return false;
			}
			
			// Embedded files sit under StreamingAssets/cridata/smartphone. This check decides
			// whether a sheet can be used without downloading, and AddCueSheet builds the same
			// path.
			var path = Application.streamingAssetsPath + "/cridata/smartphone/" + manifest.acb;
			return File.Exists(path);
		}

		public void UnInitialize()
		{
			UnloadAllCueSheets();
			UnregisterAcf();
			_criManifest = null;

			_loader.Dispose();
			_loader = null;

			IsInitialized = false;
		}

		// Update is called once per frame
		void Update()
		{
			if (IsInitialized)
			{
				_loader.Update();
			}
		}

		//情報系

		public IEnumerator DeleteAllFiles()
		{
			// 再生中の曲を停止してACBが残らないようにする
			Core.App.cri.bgm.Stop();
			Core.App.cri.bgm.Unload();

			// アンロードしても解放されないので結局SEがバグる
			foreach (var name in _criAtom.cueSheets.Select(c => c.name))
			{
				this.UnloadCueSheet(name);
			}
			
			// 1frame待ってファイル操作する。CriAtomの撤退処理が終わるのを保証したい
			yield return null;
			
			foreach (var file in Directory.GetFiles(_loader.pathInfo.LocalCriPath, "*"))
			{
				File.Delete(file);
			}
		}
		
		const string ManifestJson = "manifest.json";

		IEnumerator LoadManifestForWebGL()
		{
			var criRemotePath = _loader.pathInfo.RemoteCriPath(ManifestJson);
			var instReq = UnityWebRequest.Get(criRemotePath);
		
			yield return instReq.SendWebRequest();
		
			try
			{
				var json = System.Text.Encoding.UTF8.GetString(instReq.downloadHandler.data);
				_criManifest = JsonUtility.FromJson<CriManifest>(json);
			}
			catch (Exception ex)
			{
				Debug.LogError("[CriJalrirenManager] error occuered while parsing cri manifest." + ex.Message);
				_criManifest = null;
				yield break;
			}
		}

		IEnumerator LoadManifest()
		{
			// 必要なら消す
			_loader.DeleteCriFileIfExist(ManifestJson);

			var criLocalPath = _loader.pathInfo.LocalCriFilePath(ManifestJson);
			var criRemotePath = _loader.pathInfo.RemoteCriPath(ManifestJson);

			// ローカルに格納
			var instReq = _loader.InstallFileRequest(criRemotePath, criLocalPath);
			yield return instReq.WaitForDone(this);

			// エラー処理
			if (!string.IsNullOrEmpty(instReq.error))
			{
				var err = "err: " + instReq.error + " src:" + instReq.sourcePath;
				Debug.LogError("[CriJalrirenManager] error occuered while installing cri manifest. " + err);
				yield break;
			}

			// json読み込み
			var loadReq = _loader.LoadFile(criLocalPath);
			yield return loadReq.WaitForDone(this);

			if (string.IsNullOrEmpty(loadReq.error))
			{
				try
				{
					var json = System.Text.Encoding.UTF8.GetString(loadReq.bytes);
					Debug.Log("Read cridata/manifest.json => " + json);
					_criManifest = JsonUtility.FromJson<CriManifest>(json);
				}
				catch (Exception ex)
				{
					Debug.LogError("[CriJalrirenManager] error occuered while parsing cri manifest." + ex.Message);
					_criManifest = null;
					yield break;
				}
			}
			else
			{
				Debug.LogError("[CriJalrirenManager] error occuered while loading manifest." + loadReq.error);
				yield break;
			}
		}

		void ValidateAllFiles()
		{
			// Every file named in the manifest is passed with its MD5 to ValidateCriFile; the awb
			// is passed only when the entry names one.
			_loader.ValidateCriFile(_criManifest.acf, _criManifest.acf_md5);

			foreach (var cue in _criManifest.cue_sheets)
			{
				_loader.ValidateCriFile(cue.acb, cue.acb_md5);
				if (cue.IsAwbExist)
				{
					_loader.ValidateCriFile(cue.awb, cue.awb_md5);
				}
			}
		}

		CriManifestCueSheet FindCueSheetManifest(string cueSheet)
		{
			if (_criManifest == null)
			{
				return null;
			}
			if (string.IsNullOrEmpty(cueSheet))
			{
				return null;
			}
			
			// Matching uses the exact name. A missing entry is logged and returned as null, which
			// IsEmbedInstalled, IsCueInstalled and AddCueSheet turn into false or null.
			var cueSheetManifest = _criManifest.cue_sheets.Find(x => x.name == cueSheet);
			if (cueSheetManifest == null)
			{
				Debug.LogError("CueSheet Manifest not found. cueSheet=" + cueSheet);
			}
			return cueSheetManifest;
		}

		//initialize
		public bool RegisterCueToLoader(string cueSheet)
		{
			var cue = FindCueSheetManifest(cueSheet);
			return RegisterCueToLoader(cue);
		}

		public bool RegisterCueToLoader(CriManifestCueSheet cue)
		{
			// cueSheetのファイルを登録する
			_loader.RegisterCriFile(cue.acb);
			if (cue.IsAwbExist)
			{
				_loader.RegisterCriFile(cue.awb);
			}

			return true;
		}

		public int RegisteredCount()
		{
			return _loader.RegisteredCount();
		}

		/// <summary>
		/// _idle is the manager-side lock. StartLoader clears it through WaitForIdle(true) and sets
		/// it back only after its callback, so a second StartLoader or InstallCueSheet keeps
		/// waiting in WaitForIdle until the first run ends.
		/// </summary>
		bool _idle = true; //true時は外部から操作があったが、まだ_loaderは処理開始できていない状態。

		public bool IsLoaderIdle
		{
			get
			{
				return _loader.IsIdle && _idle;
			}
		}

		/// <summary>
		/// Returns at once when there is no loader, and otherwise polls every frame. No yield comes
		/// between the final check and taking the lock, so two coroutines cannot both take it in
		/// the same frame.
		/// </summary>
		public IEnumerator WaitForIdle(bool lockImmediate = false)
		{
			if (_loader == null) yield break;

			while (!IsLoaderIdle)
			{
				yield return null;
			}

			if (lockImmediate)
			{
				_idle = false;
			}
		}

		//AddCueSheetでcueSheetが更新できていない可能性があるため、できるだけcueSheet参照前にこれしたい

		// この辺にする意味ない
		public IEnumerator StartLoader(Action OnLoadedCallback = null, Action OnEachComplete = null)
		{
			yield return WaitForIdle(/*lockImmediate:*/ true);

			// ファイルの読み込みだけを行う
			// ここで読み込まれたファイルへの参照はLoader側に持たれ、アンロードされたりしない
			// つまり参照を保持し続ける必要がある
			_loader.StartInstall(OnEachComplete);

			while (!_loader.IsComplete)
			{
				yield return null;
			}

			// 終了時は呼び出し直前に停止しないとバグる
			_loader.Stop();

			// waitforidleだといくつか実行できてしまったのでcountに対してやった。
			// この関数が処理中に呼び出された場合の挙動を留意しないといけない気がする。
			while (!_loader.IsIdle)
			{
				yield return null;
			}

			// 成功しても、呼び出し時点でacbファイルが正常に読み込めるとは限らない。

			if (OnLoadedCallback != null)
			{
				OnLoadedCallback();
			}
			yield return null;

			_idle = true;
		}
		
		/// <summary>
		/// Runs LoadAcfInternal up to reloadCount + 1 times and stops as soon as the loader reports
		/// the ACF installed. Example: with reloadCount 3, four failed attempts raise failedCount
		/// to 4 and open the error window. A negative count becomes 0, which allows a single
		/// attempt.
		/// </summary>
		IEnumerator LoadAcf(int reloadCount)
		{
			var failedCount = 0;
			if (reloadCount < 0) reloadCount = 0;
			
			while (true)
			{
				if (failedCount <= reloadCount)
				{
					yield return LoadAcfInternal();
				}

				// AcfはRegisterを呼び出した時variable.acbのロード/パースに失敗しても怒られない＆成功失敗が外部から取れない
				// Manifestの情報を使用して結果を取得する
				if (_loader.IsCriInstalled(_criManifest.acf))
				{
					Debug.LogWarning("acf is successed to load!!, Failed Count : " + failedCount);
					break;
				}
				
				failedCount++;
				if (failedCount > reloadCount)
				{
					Debug.LogWarning("acf is failed to load..., Failed Count : " + failedCount);
					Core.App.layer.modal.OpenErrorWindow("エラー", "BGM再生の初期化に失敗しました。\n");
					break;
				}
			}
		}
			

		IEnumerator LoadAcfInternal()
        {
			_loader.RegisterCriFile(_criManifest.acf);
			yield return StartLoader();
			
			// RegisterAcf is called only after StartLoader has run the loader over the queued ACF
			// file.
			var acfPath = _loader.pathInfo.CriFilePath(_criManifest.acf);
			Debug.Log("RegisterAcf." + acfPath);
			CriAtomEx.RegisterAcf(null, acfPath);

			yield return null;
		}

		private void UnregisterAcf()
		{
			CriAtomEx.UnregisterAcf();
			Debug.Log("Unregistered Acf.");
		}
		
		public BgmConfig FindBgmConfig(string sceneName)
		{
			if (_criManifest == null)
			{
				return null;
			}
			return _criManifest.bgm_configs.FirstOrDefault(x => x.scene_name == sceneName);
		}

		//cueSheetSettings

		public bool IsCueInstalled(CriManifestCueSheet cueSheet)
		{
			return _loader.IsCueInstalled(cueSheet);
		}

		public bool IsCueInstalled(string cueSheet)
		{
			var cueSheetManifest = FindCueSheetManifest(cueSheet);
			return cueSheetManifest != null && IsCueInstalled(cueSheetManifest);
		}

		/// <summary>
		/// Returns the sheet CriAtom already holds under that name if there is one. Otherwise it
		/// prefers the embedded acb in StreamingAssets and falls back to the downloaded path,
		/// passing an empty awb name in both cases.
		/// </summary>
		public CriAtomCueSheet AddCueSheet(string cueSheetName)
		{
			var cueSheet = FindCueSheetManifest(cueSheetName);
			if (cueSheet == null)
			{
				return null;
			}
			
			CriAtomCueSheet crCueSheet = CriAtom.GetCueSheet(cueSheet.name);
			if (crCueSheet != null)
			{
				return crCueSheet;
			}
			
			// ビルド時に組み込んだファイルがあれば、それを使用する
			var path = Application.streamingAssetsPath + "/cridata/smartphone/" + cueSheet.acb;
			if (File.Exists(path))
			{
				Debug.Log("add embed cri file:" + path.Green());
				return CriAtom.AddCueSheet(cueSheet.name, path, string.Empty, null);
			}

			return CriAtom.AddCueSheet(cueSheet.name, _loader.pathInfo.CriFilePath(cueSheet.acb), string.Empty, null);
		}

		public bool IsCueSheetLoaded(string cueSheetName)
		{
			return CriAtom.GetCueSheet(cueSheetName) != null;
		}



		public void UnloadCueSheet(string cueSheet)
		{
			if (string.IsNullOrEmpty(cueSheet)) return;
			CriAtom.RemoveCueSheet(cueSheet);
		}

		private void UnloadAllCueSheets()
		{
			IEnumerable<string> cueSheetNames = _criAtom.cueSheets.Select(c => c.name);
			foreach (string name in cueSheetNames)
			{
				CriAtom.RemoveCueSheet(name);
			}
		}

		public CriAtomSource AddSource()
		{
			return _sourceParent.AddComponent<CriAtomSource>();
		}

		/// <summary>
		/// Destruction is deferred. The coroutine waits one frame and then until the source leaves
		/// the Playing state, so a sound can finish after its handler is gone.
		/// </summary>
		public void RemoveSource(CriAtomSource source, bool waitUntilPlayEnd = true)
		{
			StartCoroutine(DestroySourceAfterPlaying(source));
		}

		IEnumerator DestroySourceAfterPlaying(CriAtomSource source)
		{
			yield return null;
			while (source.status == CriAtomSource.Status.Playing)
			{
				yield return null;
			}
			Destroy(source);
		}

		void OnDestroy()
		{
			// A duplicate manager that lost in Awake leaves the shared state and the ACF alone.
			if (Instance == this)
			{
				IsInitialized = false;

				UnregisterAcf();

				Destroy(_criAtom);
				Destroy(_bgmHandler);

				if (_loader != null)
				{
					_loader.Dispose();
					_loader = null;
				}

				_criAtom = null;
				_bgmHandler = null;

				Instance = null;
			}
		}
	}
}
