/*
 * Test scene that moves a snapping scroll view between three horizontal pages. Load opens it as
 * the only scene, sets the common camera and calls Init, which rewires the buttons and starts the
 * fade-in.
 */
using Jalriren.Cri;
using Core;
using Scenes.Home;
using Shared;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Development
{
	public class ScrollRectTestScene : BaseScene
	{
		[SerializeField]
		private Button backButton;

		[SerializeField]
		private Button leftButton;

		[SerializeField]
		private Button centerButton;

		[SerializeField]
		private Button rightButton;

		[SerializeField]
		private ScrollRectSnap scrollRect;

		[SerializeField]
		private ItemView itemView;

		public static void Load()
		{
			LoadScene("ScrollRectTest", (baseScene) =>
			{
				var scene = baseScene as ScrollRectTestScene;
				scene.SetCommonCamera();

				scene.Init();
			}, SceneMode.RemoveAllScenes);
		}

		public void Init()
		{
			// Strips listeners from every active child button, so calling Init again does not add
			// duplicate handlers.
			GetComponentsInChildren<Button>().ToList().ForEach(button =>
			{
				button.onClick.RemoveAllListeners();
			});

			backButton.onClick.AddListener(HomeScene.Load);

			leftButton.onClick.AddListener(() =>
			{
				// Each button sets the force flag together with its page index: left 0, center 1,
				// right 2.
				scrollRect.forcePositionUpdate = true;
				scrollRect.hIndex = 0;
			});

			centerButton.onClick.AddListener(() =>
			{
				scrollRect.forcePositionUpdate = true;
				scrollRect.hIndex = 1;
			});

			rightButton.onClick.AddListener(() =>
			{
				scrollRect.forcePositionUpdate = true;
				scrollRect.hIndex = 2;
			});

			StartCoroutine(FadeIn());
		}

		void Clear()
		{

		}

		public override void Dispose()
		{
			Clear();

			base.Dispose();
		}

		public override IEnumerator FadeIn()
		{
			yield return fader.FadeIn();

			yield return AfterFadeIn();
		}

		IEnumerator AfterFadeIn()
		{
			yield return null;
		}

		public override IEnumerator FadeOut()
		{
			// Clear runs after the fade-out finishes, and it also runs from Dispose.
			yield return fader.FadeOut(true);

			Clear();
		}
	}
}
