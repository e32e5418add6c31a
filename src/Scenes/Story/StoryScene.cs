/*
 * Runs a story scene. Load asks the story proxy for a story by code, then either ends at once when
 * skipping applies or calls LoadWithVO, which opens the "Story" scene and stores the callback,
 * mode and reward on it. After the "Start" animation, LoadAssets frees old assets and loads this
 * story's ones, and Init wires the views and starts playback. Finishing, by reaching the end or
 * confirming a skip, records history, optionally shows a clear reward, plays "End", stops BGM,
 * calls onFinish and unloads an additively loaded scene.
 */
using AssetBundles;
using Core;
using Core.VO;
using Shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
	public class StoryScene : BaseScene
	{
		[SerializeField]
		private StoryView view;

		[SerializeField]
		private StoryBgCharView bgCharView;

		[SerializeField]
		private Button skipButton;

		[SerializeField]
		private StorySkipDialogView skipDialogView;

		[SerializeField]
		private ClearRewardDialogView clearRewardDialogView;

		/// <summary>
		/// Handed to the story view in Init together with the story data.
		/// </summary>
		public Jalriren.Cri.CriStorySceneHandler _criStorySceneHandler;

		[HideInInspector]
		public int storyCode;

		[HideInInspector]
		public System.Action onFinish;

		/// <summary>
		/// Read in FinishInternal to decide whether the scene unloads itself.
		/// </summary>
		SceneMode sceneMode;

		/// <summary>
		/// Set only for a reward whose num is above zero, so null here means no reward assets and
		/// no reward dialog.
		/// </summary>
		private RewardVO clearReward;

		public static void Load(int code, System.Action onFinish = null, SceneMode sceneMode = SceneMode.Additional, bool skip_flg = false, RewardVO clearReward = null)
		{
			// The loading overlay is hidden either on the skip path below or later in FadeIn.
			App.layer.modal.ShowLoading(1.4f);
			App.layer.menu.HideMenuButton();
			App.proxy.story.ShowStory(code).Done(storyResVO =>
			{
				// Skips only when the caller asks for it and the response allows it as well; then
				// no scene is loaded and onFinish runs at once.
				if (skip_flg && storyResVO.skip_flg)
				{
					App.layer.modal.HideLoading();
					App.layer.modal.HideBlankModal();
					if (onFinish != null)
					{
						onFinish.Invoke();
					}
				}
				else
				{
					LoadWithVO(storyResVO.story, onFinish, sceneMode, clearReward);
				}
			}).Catch(ShowError);
		}

		public static void LoadWithVO(StoryVO vo, System.Action onFinish = null, SceneMode sceneMode = SceneMode.Additional, RewardVO clearReward = null)
		{
			LoadScene("Story", baseScene =>
			{
				StoryScene scene = baseScene as StoryScene;
				scene.storyCode = vo.code;
				scene.onFinish = onFinish;
				scene.sceneMode = sceneMode;
				// A reward with num 0 is dropped, leaving clearReward null, so Finish goes
				// straight to FinishInternal.
				if (clearReward != null && clearReward.num > 0)
				{
					scene.clearReward = clearReward;
				}

				// Assets start loading only after the Start animation has played out.
				scene.StartCoroutine(scene.Prepare(() =>
				{
					scene.StartCoroutine(scene.LoadAssets(vo));
				}));
			}, sceneMode);
		}

		public IEnumerator LoadAssets(StoryVO vo)
		{
			// Releases previously held scene assets and unused resources before loading, and each
			// load is awaited in turn.
			sceneAssets.Dispose();
			yield return Resources.UnloadUnusedAssets();
			yield return sceneAssets.Load(vo.IllustrationAssetNames, typeof(GameObject));
			yield return sceneAssets.Load(vo.BgAssetNames, typeof(GameObject));
			yield return sceneAssets.Load(vo.AnimAssetNames, typeof(GameObject));
			yield return sceneAssets.Load(vo.CharCutIntNames, typeof(GameObject));
			yield return sceneAssets.LoadAssetsFromBundle(Paths.story_chapter, vo.ChapterAssetNames, typeof(Sprite));
			yield return sceneAssets.LoadAssetsFromBundle(Paths.story_title, vo.TitleAssetNames, typeof(Sprite));

			if (clearReward != null)
			{
				yield return RewardVO.LoadAssets(sceneAssets, new List<RewardVO> { clearReward });
			}

			// Runs only after every load has finished, so the views find their assets in
			// sceneAssets.
			Init(vo);
		}

		void Init(StoryVO vo)
		{
			SetCommonCamera();

			// The view's end callback finishes the story as not skipped.
			view.Init(vo, sceneAssets, () => {
				Finish(false);
			}, _criStorySceneHandler);
			view.Play(0);

			bgCharView.Init(vo, sceneAssets);

			skipButton.SetListener(() => {
				skipDialogView.Show();
			});

			// Confirming in the skip dialog finishes the story as skipped.
			skipDialogView.Init(() => {
				Finish(true);
			});

			StartCoroutine(FadeIn());
		}

		public override void Dispose()
		{
			storyCode = 0;
			onFinish = null;
		}

		public IEnumerator Prepare(System.Action onFinish)
		{
			Animator anim = GetComponent<Animator>();
			anim.Play("Start", 0, 0f);
			// Waits one frame so the Play call has taken effect before WaitForAnimation watches
			// layer 0.
			yield return null;
			yield return new WaitForAnimation(anim, 0);
			onFinish.Invoke();
		}

		public void Finish(bool skip = false)
		{
			// The history request runs as a coroutine on App.Instance, not on this scene object.
			App.Instance.StartCoroutine(
				App.proxy.story.AddStoryHistory(storyCode, skip, vo =>
				{
					// With a reward, the end sequence waits until the reward dialog reports back.
					if (clearReward != null)
					{
						ShowClearReward();
					}
					else
					{
						StartCoroutine(FinishInternal());
					}
				}, ShowError)
			);
		}

		void ShowClearReward()
		{
			clearRewardDialogView.Show(clearReward, sceneAssets, () => {
				FinishAfterShowClearReward();
			});
		}

		void FinishAfterShowClearReward()
		{
			StartCoroutine(FinishInternal());
		}

		IEnumerator FinishInternal()
		{
			Animator anim = GetComponent<Animator>();
			anim.Play("End", 0, 0f);
			yield return null;
			yield return new WaitForAnimation(anim, 0);

			// BGM is stopped only if it is playing.
			if (App.cri.bgm.IsPlaying)
			{
				App.cri.bgm.Stop();
			}

			if (onFinish != null)
			{
				// onFinish runs before the scene is unloaded.
				onFinish.Invoke();
			}

			// In other scene modes the scene is left loaded.
			if (sceneMode == SceneMode.Additional)
			{
				yield return Unload("Story");
			}
		}

		public override IEnumerator FadeIn()
		{
			// Hides the overlay shown by Load, then reveals the skip button one frame later, so
			// skipping is offered only after Init.
			App.layer.modal.HideLoading();
			yield return null;
			skipButton.SetActive(true);
		}

		public override IEnumerator FadeOut()
		{
			yield return fader.FadeOut();
		}
	}
}
