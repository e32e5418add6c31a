/*
 * Base behaviour for scene root objects, plus static helpers that switch between additively loaded
 * Unity scenes. LoadScene runs a coroutine on App that hides or keeps the current scene, loads or
 * reactivates the target, makes the target active, starts its BGM, unloads scenes according to the
 * SceneMode and then hands the target's BaseScene to the callback. A scene is found through a root
 * GameObject named exactly like the scene that carries a BaseScene component. Each instance also
 * owns a SceneAssets and a SceneFader, drives the shared header view, routes errors to modal
 * windows and advances tutorial steps through the player proxy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Shared;
using Shared.Modal;
using Proxies;
using Jalriren.Cri;
using Core;
using Core.VO;

namespace Scenes
{
	public class BaseScene : BaseScript
	{
		/// <summary>
		/// LoadSceneInternal checks only Additional, RemoveCurrent and RemoveAllScenes. HideCurrent
		/// deactivates the current scene and unloads nothing.
		/// </summary>
		public enum SceneMode
		{
			HideCurrent,            //うしろにかくれるよ
			RemoveCurrent,          //今のシーン消して
			RemoveAllScenes,        //すべてのシーンを消して
			Additional, //今のシーンから増やして、あとでアンロードだけする
		}

		public SceneAssets sceneAssets { get; private set; }

		public SceneFader fader { get; protected set; }

		// 初期フォーカス時に選択する
		public Selectable selectFirst { get; protected set; }

		#region error

		/// <summary>
		/// Loading and blank modals are hidden first. GoToTitleException opens the error window;
		/// any other exception opens a confirm window that only closes itself.
		/// </summary>
		public static void ShowError(Exception e)
		{
			App.layer.modal.HideLoading();
			App.layer.modal.HideBlankModal();

			if (e is GoToTitleException)
			{
				App.layer.modal.OpenErrorWindow("エラー", e.Message);
			}
			else
			{
				App.layer.modal.OpenConfirmWindow("エラー", e.Message, w => w.Close());
			}
		}
		#endregion
		#region Behaviour

		protected override void Awake()
		{
			// The setter is private, so only this class assigns the assets; an existing instance
			// is kept.
			if (sceneAssets == null) {
				sceneAssets = new SceneAssets();
			}
			fader = new SceneFader(this);
			fader.Default();
		}

		public override void Dispose()
		{
			// Coroutines are stopped before the assets and fader are disposed.
			StopAllCoroutines();
			sceneAssets.Dispose();
			sceneAssets = null;
			fader.Dispose();
			fader = null;
		}
		#endregion
		#region fader

		public virtual IEnumerator FadeIn()
		{
			App.layer.outSideArea.HideUpperAndLowerArea();
			yield return null;
		}

		public virtual IEnumerator FadeOut()
		{
			yield return null;
		}
		#endregion
		#region camera

		public void SetCommonCamera()
		{
			var canvasList = GetComponentsInChildren<Canvas>();
			if(canvasList != null) {
				foreach (var canvas in canvasList)
				{
					// Each canvas renders through the camera on the App object.
					canvas.worldCamera = App.Instance.GetComponent<Camera>();
				}
			}

			// シーンカメラを消す。
			var camera = FindDeep("SceneCamera");
			if(camera != null) {
				camera.SetActive(false);
			}
		}

		public void FitSizeCamera()
		{
			var refCanvas = GetComponentInChildren<Canvas>();

			var refSizeDelta = refCanvas.GetComponent<RectTransform>().sizeDelta;
			// Orthographic size is the reference canvas height divided by 200; for example, a
			// height of 1080 gives 5.4. With no Canvas child, refCanvas is null and the next line
			// throws.
			var size = refSizeDelta.y / 200;

			foreach (var cam in GetComponentsInChildren<Camera>())
			{
				cam.orthographicSize = size;
			}
		}
		#endregion
		#region Scene Load

		/// <summary>
		/// The default mode RemoveAllScenes unloads every loaded scene except the target.
		/// </summary>
		public static void LoadScene(string sceneName, Action<BaseScene> onLoad = null, SceneMode loadMode = SceneMode.RemoveAllScenes)
		{
			App.Instance.StartCoroutine(LoadSceneInternal(sceneName, onLoad, loadMode));
		}

		private static IEnumerator LoadSceneInternal(string sceneName, Action<BaseScene> onLoad, SceneMode loadMode)
		{
			DescriptionController.Instance.Hide();
			AppEventHandler.HideSelectCursor();

			// Captured before loading, because SetActiveScene changes the active scene and
			// RemoveCurrent needs the earlier name.
			string prevSceneName = SceneManager.GetActiveScene().name;

			// Additional leaves the current scene visible behind a loading modal. Every other mode
			// fades out and deactivates the current scene first.
			if (loadMode == SceneMode.Additional) {
				App.layer.modal.ShowLoading(1.4f);
			}
			else {
				yield return HideCurrentScene();
			}
			yield return LoadSceneAsync(sceneName);

			// From here on the active scene is the target, so a later HideCurrentScene acts on it.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
			if (CriJalrirenManager.IsInitialized) {
				App.cri.bgm.PlaySceneBgm(sceneName);
			}

			if (loadMode == SceneMode.RemoveCurrent) {
				yield return Unload(prevSceneName);
			}
			else if (loadMode == SceneMode.RemoveAllScenes) {
				// This also unloads the previous scene, because everything but the target goes.
				yield return UnloadAllScene(sceneName);
			}

			if (CriJalrirenManager.IsInitialized) {
				App.cri.bgm.UnloadLastCueSheet(); //前のシーンのBGMはアンロードしても大丈夫
			}

			if (onLoad != null) {
				// The callback receives the target's BaseScene only after any unloading has
				// finished.
				onLoad(GetBaseScene(sceneName));
			}
		}

		private static IEnumerator HideCurrentScene()
		{
			Scene currentScene = SceneManager.GetActiveScene();
			var baseScene = GetBaseScene(currentScene.name);

			// A subclass that overrides FadeOut delays the switch until its coroutine ends.
			yield return baseScene.FadeOut();

			baseScene.gameObject.SetActive(false);
		}

		private static IEnumerator LoadSceneAsync(string sceneName)
		{
			// A scene still loaded, for example one deactivated by HideCurrent, is reactivated
			// instead of being loaded a second time.
			if (SceneManager.GetSceneByName(sceneName).isLoaded) {
				GetBaseScene(sceneName).gameObject.SetActive(true);
				yield return null;
			}
			else {
				// Additive loading keeps all other scenes loaded until the unload step.
				yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			}
		}

		public static BaseScene GetBaseScene(string sceneName)
		{
			var scene = SceneManager.GetSceneByName(sceneName);
			// When no root object has the scene's name, the error is logged and the GetComponent
			// call on null then throws.
			var go = scene.GetRootGameObjects().FirstOrDefault(s => s.name == sceneName);
			if (go == null) {
				Debug.unityLogger.LogError("BaseScene", "go == null, sceneName:" + sceneName);
			}
			var baseScene = go.GetComponent<BaseScene>();
			if (baseScene == null) {
				Debug.unityLogger.LogError("BaseScene", "baseScene == null");
			}
			return baseScene;
		}

		public void LoadAssetsFromBundle(string assetBundleName, List<string> assetNames, Type assetType, Action<SceneAssets> onLoaded)
		{
			StartCoroutine(sceneAssets.LoadAssetsFromBundle(assetBundleName, assetNames, assetType, onLoaded));
		}
		#endregion
		#region Unload scene
		
		public static IEnumerator Unload(string sceneName, Action onUnload = null)
		{
			yield return SceneManager.UnloadSceneAsync(sceneName);

			Debug.unityLogger.Log("BaseScene.Unload", "unloaded:" + sceneName);

			// Releases every asset bundle after each unload, not only those of the unloaded scene.
			AssetBundles.AssetBundleManager.ReleaseAll();

			// Assetの不要メモリ解放要求
			yield return Resources.UnloadUnusedAssets();

			if (onUnload != null) onUnload();
		}

		public static IEnumerator UnloadAllScene(string exceptSceneName)
		{
			Debug.Log("UnloadAllScene, count:" + SceneManager.sceneCount);

			// bug fix: when unload scene, SceneManager.sceneCount changed.
			var removeScenes = new List<Scene>();
			for (var i = 0; i < SceneManager.sceneCount; i++) {
				var scene = SceneManager.GetSceneAt(i);
				if (scene.name == exceptSceneName) continue;
				removeScenes.Add(scene);
			}

			// Scenes are unloaded one at a time, and each unload is awaited before the next
			// starts.
			foreach (var scene in removeScenes) {
				Debug.unityLogger.Log("BaseScene.UnloadAllScene", "unloaded:" + scene.name);
				yield return SceneManager.UnloadSceneAsync(scene);
			}

			AssetBundles.AssetBundleManager.ReleaseAll();
			
			yield return Resources.UnloadUnusedAssets();
		}
		#endregion
		#region impliment Response
	
		/// <summary>
		/// The default implementation waits one frame; scenes override it to react to responses.
		/// </summary>
		public virtual IEnumerator WaitResponse(WaitForResponse waitResponse)
		{
			yield return null;
		}
		#endregion
		#region Title
		protected void ShowTitle(string title, string description, UnityAction onClickBackButton)
		{
			// The header is searched for in the hierarchy on every call. A missing ScreenArea,
			// SceneHeader or view returns null, and the call below then throws.
			var header = GetSceneHeaderView;
			header.Show(title, description, () => {
				DescriptionController.Instance.Hide();
				if (onClickBackButton != null) onClickBackButton();
			});
		}

		protected void ShowHeaderBg()
		{
			var header = GetSceneHeaderView;
			header.ShowHeaderBg();
		}

		protected void HideTitle()
		{
			var header = GetSceneHeaderView;
			header.Hide();
		}

		protected void HideHeaderBg()
		{
			var header = GetSceneHeaderView;
			header.HideHeaderBg();
		}

		protected void UpdateTitle(string title = "", string description = "")
		{
			var header = GetSceneHeaderView;
			// An empty string means "leave unchanged", so this method cannot blank the title or
			// the description.
			if(title != string.Empty) header.SetPageTitle(title);
			if(description != string.Empty) header.SetPageDescription(description);
		}

		protected void UpdateDescriptionColor(Color color)
		{
			var header = GetSceneHeaderView;
			header.SetPageDescriptionColor(color);
		}
		
		private SceneHeaderView GetSceneHeaderView
		{
			get
			{
				var screen = this.FindDeep<RectTransform>("ScreenArea");
				if(screen == null) {
					Debug.Log ("ScreenArea not found.");
					return null;
				}

				var header = screen.gameObject.FindDeep("SceneHeader");
				if(header == null) {
					Debug.Log ("SceneHeader not found.");
					return null;
				}

				var view = header.GetComponent<SceneHeaderView>();
				if(view == null) {
					Debug.Log ("SceneHeaderView not found.");
					return null;
				}
				return view;
			}
		}
		#endregion
		#region Tutorial
		public void ShowTutorialView(Action onClose = null)
		{
			App.layer.tutorial.Show(tutorial_code => {
				// A nonzero code outside the battle tutorial is posted to the server first; a zero
				// code or an active battle tutorial just runs onClose.
				if(tutorial_code != 0 && !App.core.player.tutorial.isInBattleTutorial) {
					GoNextTutorial(tutorial_code, onClose);
				}
				else {
					if (onClose != null) onClose();
				}
			});

		}

		private void GoNextTutorial(int tutorial_code, Action onFinish = null)
		{
			App.layer.modal.ShowBlankModal();
			// The blank modal blocks input during the request. The first Done stores the new
			// tutorial state and hides the modal, the second Done runs onFinish, and Catch routes
			// a failure to ShowError.
			App.proxy.player.GoNextTutorial(tutorial_code)
				.Done(vo => {
					App.core.player.tutorial = vo;
					App.layer.modal.HideBlankModal();
				})
				.Done(() => { if(onFinish != null) onFinish(); })
				.Catch(ShowError);
		}
		#endregion
		#region BGM
		public void PlaySceneBgm()
		{
			if (CriJalrirenManager.IsInitialized) {
				// Uses this object's name, which GetBaseScene requires to equal the scene name.
				App.cri.bgm.PlaySceneBgm(name);
			}
		}
		#endregion
	}
}
