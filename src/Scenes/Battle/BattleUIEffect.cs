/*
 * Plays the battle screen's full-screen cut-ins and overlays as coroutines that the caller runs or
 * yields on. Each effect enables the Image on this object as a mask while it plays and disables it
 * when done. Most effects share one pattern: activate a serialized Animator's object, yield one
 * frame, wait on WaitForAnimation, then deactivate the object. The SP and combination cut-ins
 * instead load illustration assets through SceneAssets and pass them to SpSkillCutInController.
 */
using Core;
using Core.Battle;
using Core.Battle.Message;
using Shared;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	[RequireComponent(typeof(Image))]
	public class BattleUIEffect : MonoBehaviour
	{
		[SerializeField]
		private Animator _battleStart = null;

		[SerializeField]
		private Animator _fieldDeathTurn = null;

		[SerializeField]
		private Animator _fieldEffect = null;

		[SerializeField]
		private SpSkillCutInController _spSkillCutInController = null;

		[SerializeField]
		private Animator _preAttack = null;

		[SerializeField]
		private Animator _enemyLineSpeech = null;

		[SerializeField]
		private Animator _enemyLineAction = null;

		[SerializeField]
		private Animator _bossCutIn = null;

		[SerializeField]
		private Animator _winCutIn = null;

		[SerializeField]
		private Animator _loseCutIn = null;

		[SerializeField]
		private Animator _comboSpCharge = null;

		[SerializeField]
		private Animator _enemyAttackPlayer = null;

		private Image _maskImage;

		/// <summary>
		/// Caches the Image on first use; RequireComponent keeps one on this object so GetComponent
		/// has something to return.
		/// </summary>
		private Image maskImage
		{
			get
			{
				if (_maskImage == null)
				{
					_maskImage = GetComponent<Image>();
				}
				return _maskImage;
			}
		}

		public IEnumerator ShowBattleStart()
		{
			OnEffectStart();
			_battleStart.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_battleStart);
			_battleStart.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowFieldDeathTurn(int turn)
		{
			OnEffectStart();
			// TurnRestrictionsCutIn.Init runs before activation, so the turn value is set before
			// the animation first shows.
			_fieldDeathTurn.GetComponent<TurnRestrictionsCutIn>().Init(turn);
			_fieldDeathTurn.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_fieldDeathTurn);
			_fieldDeathTurn.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowFieldEffect(string description, System.Action onFinish)
		{
			OnEffectStart();
			_fieldEffect.GetComponent<FieldEffectCutIn>().Init(description);
			_fieldEffect.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_fieldEffect);
			// onFinish runs while the cut-in is still active and the mask still enabled, before
			// either is turned off.
			onFinish();
			_fieldEffect.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowSpCutIn(string playerName, AllyUnit unit, string serif, List<SpSlitName> spSplitNames, int spIndex, SceneAssets sceneAssets)
		{
			OnEffectStart();
			// The illustration loads as a GameObject and the skill name as a Sprite, one after the
			// other, each fetched with Find right after its load completes.
			yield return sceneAssets.LoadAsync(new List<string>
			{
				unit.illustration_path
			}, typeof(GameObject));
			GameObject prefab = sceneAssets.Find<GameObject>(unit.illustration_path);
			yield return null;
			yield return sceneAssets.LoadAsync(new List<string>
			{
				unit.sp_skill_name_path
			}, typeof(Sprite));
			Sprite skillNameSprite = sceneAssets.Find<Sprite>(unit.sp_skill_name_path);
			yield return null;
			int skillLevel = unit.sp_ability.level;
			SpSkillCutIn spSkillCutIn = _spSkillCutInController.Show(prefab, playerName, unit, serif, spSplitNames, spIndex, skillNameSprite, skillLevel);
			// If Show returns null, the mask is switched off at once with no 0.74 second wait.
			if (spSkillCutIn != null)
			{
				yield return spSkillCutIn.Wait(0.74f);
			}
			OnEffectFinish();
		}

		public IEnumerator ShowCombiAttack(List<AllyUnit> units, SceneAssets sceneAssets)
		{
			OnEffectStart();
			// illusts keeps the order of units, so prefabs and rarities line up by index with each
			// other and with units.
			List<string> illusts = units.Select((AllyUnit u) => u.illustration_path).ToList();
			yield return sceneAssets.LoadAsync(illusts, typeof(GameObject));
			List<GameObject> prefabs = illusts.Select(new System.Func<string, GameObject>(sceneAssets.Find<GameObject>)).ToList();
			List<int> rarities = units.Select((AllyUnit u) => (int)u.rarity_type).ToList();
			yield return null;
			yield return _spSkillCutInController.ShowCombiAttack(prefabs, rarities);
			OnEffectFinish();
		}

		public IEnumerator ShowPreAttack()
		{
			OnEffectStart();
			_preAttack.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_preAttack);
			_preAttack.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowEnemyLine(EnemyLine line)
		{
			OnEffectStart();
			// frame_type 1 selects the speech frame; every other value, including 0, falls to the
			// action frame.
			if (line.frame_type == 1)
			{
				// The inner coroutine enables and disables the mask itself, so the mask goes off
				// when it ends and this method's OnEffectFinish disables it again.
				yield return ShowEnemyLineSpeech(line.text);
			}
			else
			{
				yield return ShowEnemyLineAction(line.text);
			}
			OnEffectFinish();
		}

		private IEnumerator ShowEnemyLineSpeech(string str)
		{
			OnEffectStart();
			_enemyLineSpeech.gameObject.SetActive(value: true);
			// includeInactive finds the Text even if its own object is inactive; the string is set
			// after activation and before the first animation wait.
			Text speech = _enemyLineSpeech.GetComponentInChildren<Text>(includeInactive: true);
			speech.text = str;
			yield return null;
			yield return new WaitForAnimation(_enemyLineSpeech);
			_enemyLineSpeech.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		private IEnumerator ShowEnemyLineAction(string str)
		{
			OnEffectStart();
			_enemyLineAction.gameObject.SetActive(value: true);
			Text speech = _enemyLineAction.GetComponentInChildren<Text>(includeInactive: true);
			speech.text = str;
			yield return null;
			yield return new WaitForAnimation(_enemyLineAction);
			_enemyLineAction.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowBossCutIn(System.Action showBg)
		{
			OnEffectStart();
			_bossCutIn.gameObject.SetActive(value: true);
			yield return null;
			// showBg is called one frame after the cut-in is activated, while its animation is
			// still playing.
			showBg();
			yield return new WaitForAnimation(_bossCutIn);
			_bossCutIn.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowWinCutIn(System.Action callback = null)
		{
			OnEffectStart();
			App.cri.bgm.CueSheetPlay("win01");
			_winCutIn.gameObject.SetActive(value: true);
			yield return null;
			// Unlike the other cut-ins, the win object is never deactivated here, so it stays on
			// screen after the mask is removed and the callback runs.
			yield return new WaitForAnimation(_winCutIn, 0, 0.2f);
			OnEffectFinish();
			callback?.Invoke();
		}

		public IEnumerator ShowLoseCutIn(System.Action callback = null)
		{
			OnEffectStart();
			App.cri.bgm.CueSheetPlay("lose01");
			_loseCutIn.gameObject.SetActive(value: true);
			yield return null;
			// As with the win cut-in, this object stays active; callback, if given, runs after the
			// mask is disabled.
			yield return new WaitForAnimation(_loseCutIn, 0, 0.2f);
			OnEffectFinish();
			callback?.Invoke();
		}

		public IEnumerator ShowComboSpCharge()
		{
			OnEffectStart();
			_comboSpCharge.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_comboSpCharge);
			_comboSpCharge.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		public IEnumerator ShowEnemyAttackPlayer()
		{
			OnEffectStart();
			_enemyAttackPlayer.gameObject.SetActive(value: true);
			yield return null;
			yield return new WaitForAnimation(_enemyAttackPlayer, 0, 0.5f);
			_enemyAttackPlayer.gameObject.SetActive(value: false);
			OnEffectFinish();
		}

		private void OnEffectStart()
		{
			maskImage.enabled = true;
		}

		private void OnEffectFinish()
		{
			maskImage.enabled = false;
		}
	}
}
