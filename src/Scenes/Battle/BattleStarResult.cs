/*
 * Shows the star result after a battle. Show stores the result, and StartEffect then reveals three
 * achievement rows 0.32 seconds apart before it shows the next button. Each press of next moves
 * along a chain: the garden-open animation once if vo.IsOpenShikian is set, then the clear reward
 * dialog if there is a reward, then the BattleResult scene. seenKaihou and _kaihou carry this
 * state between presses, and Show resets them.
 */
using System.Collections;
using Jalriren.Cri;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class BattleStarResult : BaseScript
	{
		[SerializeField] Animator[] stars;
		[SerializeField] Image[] marks;
		[SerializeField] Text[] texts;
		[SerializeField] Button nextButton;
		[SerializeField] GameObject shikianBase;
		[SerializeField] ClearRewardDialogView clearRewardDialogView;
		[SerializeField] GameObject shikianProduct;
		[SerializeField] GameObject shikianRed;
		[SerializeField] GameObject shikianBlue;
		[SerializeField] GameObject shikianGreen;
        [SerializeField] GameObject shikianFree;

        BattleResultVO vo;
		SceneAssets clearRewardIconAssets;

		/// <summary>
		/// Fully transparent; hides the mark of an unfinished achievement while the row keeps its
		/// layout.
		/// </summary>
		Color clear = new Color(0, 0, 0, 0);

		bool seenKaihou;
		GameObject _kaihou;

		public void Show(BattleResultVO vo, bool multiFlg, SceneAssets clearRewardIconAssets)
		{
			this.vo = vo;
			this.clearRewardIconAssets = clearRewardIconAssets;
			seenKaihou = false;
			_kaihou = null;
			gameObject.SetActive(true);
			nextButton.SetListener(() => { OnClickNextButton(); });
			StartCoroutine(StartEffect());
		}

		IEnumerator StartEffect()
		{
            BattleScene scene = base.GetComponentInParent<BattleScene>();
			// Always three rows, so vo.dungeon_achievements, stars, marks and texts each need at
			// least three entries.
			for (var i = 0; i < 3; ++i)
			{
				var achievementVO = vo.dungeon_achievements[i];
				var star = stars[i];
				var mark = marks[i];
				var text = texts[i];

				star.SetActive(true);
				mark.SetActive(true);
				text.SetActive(true);
				text.text = achievementVO.description;

				// A status outside these three cases leaves the star animation and mark color
				// unchanged.
				switch (achievementVO.status)
				{
					case DungeonAchievementStatus.NotComplete:
						star.Play("dark_star", 0);
						mark.color = clear;
						break;
					case DungeonAchievementStatus.Complete:
						star.Play("light_star", 0);
						scene.se.Play(CriConsts.SeBattleSystem.Star);
						mark.color = Color.white;
						break;
					case DungeonAchievementStatus.AlreadyCompleted:
						star.Play("star", 0);
						scene.se.Play(CriConsts.SeBattleSystem.Star);
						mark.color = Color.white;
						break;
				}
				// Also waits after the third row, so the button appears 0.32 seconds after it.
				yield return new WaitForSeconds(0.32f);
			}
			nextButton.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void OnClickNextButton()
		{
            // Once the garden animation sets seenKaihou, the next press falls through to the
            // reward or the result scene.
            if (vo.IsOpenShikian && !seenKaihou)
            {
                ShowShikianKaihou();
            }
            else if (vo.clear_reward.num > 0)
			{
				ShowClearReward();
			}
			else
			{
				GoToBattleResult();
			}
		}

		void ShowShikianKaihou()
		{
			for (int i = 0; i < 3; ++i)
			{
				stars[i].gameObject.SetActive(false);
				marks[i].SetActive(false);
				texts[i].SetActive(false);
			}
			nextButton.SetActive(false);
			StartCoroutine(StartShowShikianKaihou());
		}

        IEnumerator StartShowShikianKaihou()
		{
            GameObject gardenPrefab;
            // Any other graphic_code, null included, uses the free prefab.
            switch (vo.garden_reward.graphic_code)
            {
	            case "product":gardenPrefab = shikianProduct;break;
                case "red": gardenPrefab = shikianRed; break;
                case "blue": gardenPrefab = shikianBlue; break;
                case "green": gardenPrefab = shikianGreen; break;
                default:gardenPrefab = shikianFree;break;
            }
			
            _kaihou = shikianBase.AddPrefab(gardenPrefab);
			// Kept hidden until the sound starts; anim.gameObject is the new instance itself, so
			// the next lines show it again.
			_kaihou.SetActive(false);
			GetComponentInParent<BattleScene>().se.Play(CriConsts.SeBattleSystem.OpenGarden01);
            var anim = _kaihou.GetComponent<Animator>();
            anim.gameObject.SetActive(true);
            // One frame lets the Animator enter its state before WaitForAnimation checks layer 0.
            yield return null;
			yield return new WaitForAnimation(anim, 0);
			seenKaihou = true;
			nextButton.SetActive(true);
		}

		void ShowClearReward()
		{
			clearRewardDialogView.Show(vo.clear_reward, clearRewardIconAssets,
				() => { GoToBattleResult(); });
		}

		void GoToBattleResult()
		{
			// Removes the garden instance if one was created.
			Destroy(_kaihou);
			nextButton.SetActive(false);
			BattleResult.BattleResultScene.LoadWithVO(vo);
		}
	}
}
