/*
 * Opens the sound test screen. Init adds a SoundTestHandler to this object and gives it the view.
 * It then creates one button per manifest cue sheet, sorted by name, and each button starts the
 * handler's SetCueSheet coroutine for its sheet.
 */
using Jalriren.Cri;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using Core;
using Scenes.Home;

namespace Scenes.Development
{
	public class SoundTestScene : BaseScene
	{
		[SerializeField]
		private CueContentsView cueContentsView;

		SoundTestHandler soundTestHandler;

		public static void Load()
		{
			LoadScene("SoundTest", (baseScene) =>
			{
				var scene = baseScene as SoundTestScene;
				scene.Init();
				// The loading overlay is hidden only after Init has built the cue sheet list.
				App.layer.modal.HideLoading();
			}, SceneMode.RemoveAllScenes);
		}

		public void Init()
		{
			CriUtil.GetCategoriesInfo();
			SetCommonCamera();

			soundTestHandler = gameObject.AddComponent<SoundTestHandler>();
			soundTestHandler.cueContentsView = cueContentsView;

			Transform trans = cueContentsView.cueSheetListView.transform;
			Core.App.cri.GetCriManifest().cue_sheets.OrderBy(s => s.name).ToList().ForEach(cueSheet =>
			{
				UnityAction onClick = new UnityAction(() =>
				{
					StartCoroutine(soundTestHandler.SetCueSheet(cueSheet.name));
				});
				cueContentsView.CreateButton(trans, cueSheet.name, onClick);
			});
		}
	}
}
