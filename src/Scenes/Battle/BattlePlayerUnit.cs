/*
 * Drives one player's portrait on the battle screen: the name, face, HP bar and number, NPC icon,
 * SP aura, thinking icon, stamp, cycling buff and debuff icons, and the row of attack units. Init
 * stores the assets, and SetInitInfo reads the title assets from them, so Init must run first;
 * SetInitInfo then stores the player and the max HP that later HP updates divide by. Battle events
 * arrive as coroutines that show an effect, post a message only for the first target, change the
 * buff or debuff lists and the detail panel, and wait for animations. Update steps the buff and
 * debuff icons through those lists once per second.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Jalriren.Cri;
using Core;
using Core.Battle;
using Core.Battle.Message;

namespace Scenes.Battle
{
	public class BattlePlayerUnit : BaseBattleUnit, IBattleUnit
	{
		[SerializeField]
		public Text playerName;
		[SerializeField]
		Image faceImage;
		[SerializeField]
		Image hpBar;
		[SerializeField]
		Image npcIcon;
		[SerializeField]
        Shared.Number hpNumber;
		[SerializeField]
		ShakeUnit shakeUnit;
		[SerializeField]
		GameObject figurePrefab;
		[SerializeField]
		Animator damage;
		[SerializeField]
		Animator dead;
		[SerializeField]
		Button button;
		[SerializeField]
		Animator thinking;
		[SerializeField]
		RectTransform stamp;
		[SerializeField]
		Image stampImage;
		[SerializeField]
		GameObject unitParentGO;
		[SerializeField]
		List<BattleAttackUnit> attackUnits;
		[SerializeField]
        GameObject spIcon;
		[SerializeField]
		GameObject spOn;
		[SerializeField]
		GameObject spAura;
		[SerializeField]
		RawImage buff;
		[SerializeField]
		RawImage debuff;
		[SerializeField]
		Material uiDefault;
		[SerializeField]
		Material grayScale;
		/// <summary>
		/// Taken once in SetInitInfo; turn, hit, heal and tick updates all divide by this value.
		/// </summary>
		int max_hp;
		/// <summary>
		/// Set only at the end of DeadEffect, so a portrait still at 0 HP on later turns does not
		/// replay the death animation.
		/// </summary>
		bool isShowDeadEffect;
		Action<BattlePlayerUnit> _onClick;
		IconAssets _iconAssets;
		/// <summary>
		/// Time of the last icon step; ResetBuff and Update set it, and Update compares against it.
		/// </summary>
		float _buffTimer;
		/// <summary>
		/// Index into _buffs of the icon now shown; _debuffIndex plays the same role for _debuffs.
		/// </summary>
		int _buffIndex;
		int _debuffIndex;
		PlayerDetail _playerDetail;
		SceneAssets _stampAssets;
		SceneAssets _titleAssets;
		BattleMenu _menu;
		PlayerUnit _player;

		/// <summary>
		/// Reads 0 until SetInitInfo stores a player, so isMe compares against 0 before then.
		/// </summary>
		public int id { get { return _player == null ? 0 : _player.id; } }
		public bool isMe { get { return id == App.core.player.id; } }
		/// <summary>
		/// Reflects the last ShowAbilityAura or HideAbilityAura call, or a reset in SetInitInfo,
		/// SetTurnInitInfo or DeadEffect.
		/// </summary>
		public bool isUseSp { get { return spAura.activeSelf; } }

		/// <summary>
		/// Wires the button once; each click forwards to the callback last passed to
		/// RegisterCallback, and does nothing after Dispose clears it.
		/// </summary>
		protected override void Start()
		{
			button.SetListener(() =>
			{
				if (_onClick != null) {
					_onClick(this);
				}
			});
		}

        /// <summary>
        /// Swaps in a new figures prefab and points the damage, miss and heal animators at its
        /// children with those names; ShowDamage later clones its popups under this prefab.
        /// </summary>
        public void SetFigures(GameObject figurePrefab)
        {
            this.figurePrefab = figurePrefab;
            var damage = figurePrefab.FindDeep<Animator>("Damage", true);
            var miss = figurePrefab.FindDeep<Animator>("Miss", true);
            var heal = figurePrefab.FindDeep<Animator>("Heal", true);
			this.damage = damage;
			this.miss = miss;
			this.heal = heal;
        }

        public void DiactivateFigurePrefab()
        {
            figurePrefab.SetActive(false);
        }

		/// <summary>
		/// Passes the scene assets down to every attack unit and returns this so the call can be
		/// chained.
		/// </summary>
		public BattlePlayerUnit Init(SceneAssets sceneAssets, SceneAssets titleAssets, SceneAssets stampAssets, IconAssets iconAssets, PlayerDetail playerDetail, BattleMenu menu)
		{
			_titleAssets = titleAssets;
			_stampAssets = stampAssets;
			_iconAssets = iconAssets;
			_playerDetail = playerDetail;
			_menu = menu;
			foreach (var attackUnit in attackUnits) {
				attackUnit.Init(sceneAssets, iconAssets, menu);
			}
			return this;
		}

		public void RegisterCallback(Action<BattlePlayerUnit> onClick)
		{
			_onClick = onClick;
		}

		/// <summary>
		/// Keeps the given list objects themselves, so the later Add and Clear calls in the event
		/// coroutines change those same lists. Shows the first entry of each list and restarts the
		/// one-second rotation from index 0.
		/// </summary>
		public void ResetBuff(List<BuffInfo> buffs, List<DebuffInfo> debuffs)
		{
			_buffs = buffs;
			_debuffs = debuffs;
			if (_buffs.Any()) {
				buff.texture = _iconAssets.buff.GetBuffIcon(_buffs.First());
				buff.gameObject.SetActive(true);
			} else {
				buff.gameObject.SetActive(false);
			}
			if (_debuffs.Any()) {
				debuff.texture = _iconAssets.buff.GetDebuffIcon(_debuffs.First());
				debuff.gameObject.SetActive(true);
			} else {
				debuff.gameObject.SetActive(false);
			}

			_buffTimer = Time.time;
			_buffIndex = 0;
			_debuffIndex = 0;
		}

		/// <summary>
		/// Fires once more than a second has passed since the last step, so each icon holds for at
		/// least one second.
		/// </summary>
		protected override void Update()
		{
			float timer = Time.time - _buffTimer;
			if (timer > 1f) {
				UpdateBuff();
				UpdateDebuff();
				_buffTimer = Time.time;
			}
		}

		public void EnableButton()
		{
			button.interactable = true;
		}

		public void DisableButton()
		{
			button.interactable = false;
		}

		public void StartHoverCards()
		{
			if (unitParentGO != null) {
				var animator = unitParentGO.GetComponent<Animator>();
				
				if (animator != null) {
				}
			}
		}

		public void StopHoverCards()
		{
			if (unitParentGO != null) {
				var animator = unitParentGO.GetComponent<Animator>();
				if (animator != null) {
				}
			}
		}

		/// <summary>
		/// Steps to the next buff and wraps around: with three buffs the index goes 0, 1, 2, 0.
		/// With one buff the texture stays as set elsewhere; with none the icon is hidden.
		/// </summary>
		void UpdateBuff()
		{
			int buffCount = _buffs.Count;
			if (buffCount == 0) {
				buff.gameObject.SetActive(false);
			}else if (buffCount == 1) {
				buff.gameObject.SetActive(true);
			}else if (_buffIndex < buffCount-1) {
				_buffIndex += 1;
				buff.texture = _iconAssets.buff.GetBuffIcon(_buffs[_buffIndex]);
				buff.gameObject.SetActive(true);
			} else {
				_buffIndex = 0;
				buff.texture = _iconAssets.buff.GetBuffIcon(_buffs[_buffIndex]);
				buff.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Same stepping as UpdateBuff, applied to the debuff list and icon.
		/// </summary>
		void UpdateDebuff()
		{
			int debuffCount = _debuffs.Count;
			if (debuffCount == 0) {
				debuff.gameObject.SetActive(false);
			}else if (debuffCount == 1) {
				debuff.gameObject.SetActive(true);
			}else if (_debuffIndex < debuffCount-1) {
				_debuffIndex += 1;
				debuff.texture = _iconAssets.buff.GetDebuffIcon(_debuffs[_debuffIndex]);
				debuff.gameObject.SetActive(true);
			} else {
				_debuffIndex = 0;
				debuff.texture = _iconAssets.buff.GetDebuffIcon(_debuffs[_debuffIndex]);
				debuff.gameObject.SetActive(true);
			}
		}

		public override void Dispose()
		{
			_onClick = null;
		}

		/// <summary>
		/// Sets the face, name and NPC marker, stores max HP and fills the bar; the SP aura and
		/// icons start hidden.
		/// </summary>
		public void SetInitInfo(PlayerUnit player)
		{
			_player = player;
			faceImage.sprite = _titleAssets.Find<Sprite>(player.title.icon_path);
			playerName.text = player.name;
			max_hp = player.max_hp;
			SetHp(player.hp, player.max_hp);
			npcIcon.SetActive(player.npc_flg);
			spAura.SetActive(false);
			spIcon.SetActive(false);
			if (isMe) {
				spOn.SetActive(false);
			}
		}

		/// <summary>
		/// Called at each turn start. The thinking icon appears only for living players. On other
		/// players' portraits the attack units are put back in list order, 50 apart, so index 2
		/// sits at x = 100.
		/// </summary>
		public void SetTurnInitInfo(TurnInitPlayer player)
		{
			if (player.hp > 0) {
				ShowThinking();
			}
			spAura.SetActive(false);
			spIcon.SetActive(false);
			if (isMe) {
				spOn.SetActive(false);
			}
			if (!isMe) {
				for (int index = 0; index < attackUnits.Count; index++)
				{
					var attackUnit = attackUnits[index];
					attackUnit.transform.SetSiblingIndex(index);
					attackUnit.GetComponent<RectTransform>().anchoredPosition = new Vector2(index * 50, 0);
				}
			}
			SetHp(player.hp, max_hp);
			// The death effect starts only the first time HP reads 0. Otherwise, including a
			// player already shown dead, the buff lists are replaced from the turn data.
			if ((player.hp == 0) && !isShowDeadEffect) {
				StartCoroutine(DeadEffect());
			}else{
				ResetBuff(player.buffs, player.debuffs);
				npcIcon.SetActive(player.npc_flg);
			}
		}

		public void ShowStamp(StampInfo info)
		{
			StartCoroutine(StartStamp(info));
		}

		/// <summary>
		/// Sets the sprite, waits one frame, then shows the stamp, scaling it up from 0.8 over 0.2
		/// seconds, and hides it after 2 seconds.
		/// </summary>
		IEnumerator StartStamp(StampInfo info)
		{
			stampImage.sprite = _stampAssets.Find<Sprite>(info.stamp.graphic_code);
			yield return null;
			stamp.gameObject.SetActive(true);
			iTween.ScaleFrom(stamp.gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
			yield return new WaitForSeconds(2f);
			stamp.gameObject.SetActive(false);
		}

		public void ShowAbilityAura()
		{
			spAura.SetActive(true);
			spIcon.SetActive(true);
			if (isMe) {
				spOn.SetActive(true);
			}
		}

		public void HideAbilityAura()
		{
			spAura.SetActive(false);
			spIcon.SetActive(false);
			if (isMe) {
				spOn.SetActive(false);
			}
		}

		/// <summary>
		/// Only other players' portraits show a thinking state; the local player's icon is hidden.
		/// Playing from time 0 restarts the clip even when it is already running.
		/// </summary>
		public void ShowThinking()
		{
			if (!isMe) {
				thinking.gameObject.SetActive(true);
				thinking.Play("IconThinking", 0, 0f);
			}else{
				thinking.gameObject.SetActive(false);
			}
		}

		public void ShowThinkingSpAbility()
		{
			if (!isMe) {
				thinking.gameObject.SetActive(true);
				thinking.Play("IconSpAbility", 0, 0f);
			}else{
				thinking.gameObject.SetActive(false);
			}
		}

		public void ShowThinkingDecide()
		{
			if (!isMe) {
				thinking.gameObject.SetActive(true);
				thinking.Play("IconDecide", 0, 0f);
			}else{
				thinking.gameObject.SetActive(false);
			}
		}

		public void HideThinking()
		{
			thinking.gameObject.SetActive(false);
		}

		/// <summary>
		/// The bar fills to the HP ratio, so 30 of 120 HP gives 0.25.
		/// </summary>
		void SetHp(int a_hp, int a_max_hp)
		{
			hpBar.fillAmount = (float)a_hp/(float)a_max_hp;
            if (hpNumber != null)
            {
                hpNumber.SetNum(a_hp, uint.MaxValue, 0);
			}
        }

		/// <summary>
		/// Active attack units whose weapon types are not among the newly chosen units' types are
		/// reported as failed. With active sword, bow and staff, and sword and staff chosen, enable
		/// is [sword, staff] and failed is [bow]. Except also drops repeated types. The enable list
		/// follows _player.units order, not the order of the selection.
		/// </summary>
		public void SetSelectingUnits(List<NextUnit> units, BattleCombo combo)
		{	
			ShowThinking();
			var weaponTypes = attackUnits.Where(u => u.gameObject.activeSelf).Select(u => u.unit.weapon_type);
			var enableUnits = _player.units.Where(au => units.Select(nu => nu.id).Contains(au.id));
			var enableWeaponTypes = enableUnits.Select(u => u.weapon_type).ToList();
			var failedWeaponTypes = weaponTypes.Except(enableWeaponTypes).ToList();

			combo.OnSelectUnit(enableWeaponTypes, failedWeaponTypes, null);
			SetNextUnits(units);
		}

		/// <summary>
		/// Ignores the local player's own entry. An NPC portrait shows its decide mark after a
		/// delay through ShowDecideMark; a human portrait shows it at once.
		/// </summary>
		public void SetNextUnitInfo(NextUnitPlayer nextUnitsPlayer, BattleCombo combo)
		{
			if (App.core.player.id == nextUnitsPlayer.id) {
				return;
			}
			var weaponTypes = _player.units
				.Where(u => nextUnitsPlayer.units.Select(nu => nu.id).Contains(u.id))
				.Select(u => u.weapon_type).ToList()
				;
			combo.OnDecideUnit(weaponTypes, null);
			var spUnit = nextUnitsPlayer.units.Find(u => u.sp_ability_flg);
			bool spFlg = spUnit != null;
			if (npcIcon.gameObject.activeSelf) {
				StartCoroutine(ShowDecideMark(spFlg));
			}else if (spFlg) {
				ShowThinkingSpAbility();
			}else{
				ShowThinkingDecide();
			}
			SetNextUnits(nextUnitsPlayer.units);
		}

		/// <summary>
		/// Fills the first units.Count attack units in order and hides the rest. An id missing from
		/// _player.units is logged, and that slot keeps its previous content.
		/// </summary>
		void SetNextUnits(List<NextUnit> units)
		{	// 選択したユニットがここにセットされる…
			for (int index = 0; index < attackUnits.Count; index++)
			{
				var attackUnit = attackUnits[index];
				if (index < units.Count) {
					// 選択したユニットの技情報（見た目）を反映
					var selectUnit = units[index];
					int unit_id = selectUnit.id;
					var allyUnit = _player.units.FirstOrDefault(u => u.id == unit_id);
					if (allyUnit == null) {
						Debug.LogError("BattlePlayerUnit.SetNextUnits, allyUnit == null, unit_id:" + unit_id);
					}else{
						attackUnit.SetNextUnit(allyUnit, selectUnit);
					}
				}else{
					attackUnit.SetActive(false);
					// 呪いも消去（見た目）
					attackUnit.ClearCurseInfo();
				}
			}
		}

		/// <summary>
		/// A normal decision waits a random 0.5 to 1 second. An SP decision waits only 0.01 seconds
		/// and plays the skill sound.
		/// </summary>
		IEnumerator ShowDecideMark(bool spFlg)
		{
			float delayTime = spFlg ? 0.01f : UnityEngine.Random.Range(0.5f, 1f);
			yield return new WaitForSeconds(delayTime);
			if (spFlg) {
				ShowThinkingSpAbility();
				scene.se.Play(CriConsts.SeBattleSystem.SkillOther);
			}else{
				ShowThinkingDecide();
			}
		}

		/// <summary>
		/// Plays one damage popup per cursed attack unit, one after another, reusing the single
		/// damage animator. The shake and the message appear only when at least one unit is cursed.
		/// </summary>
		public IEnumerator ShowCurseDamage()
		{
			if (_player == null) {
				yield break;
			}
			var damages = attackUnits
				.Where(u => u.curse_flg)
				.Select(u => u.curse_damage).ToList();
			if (damages.Any()) {
				shakeUnit.StartShake();
				_menu.message.Show (_player.name + "に呪い効果！");
			}
			var damage_num = damage.GetComponent<Number>();
			foreach (var d in damages)
			{
				damage.gameObject.SetActive(true);
				damage.Play("PlayerNormal", 0);
				damage_num.SetNum(d, Number.damage, 0);
				yield return null;
				yield return new WaitForAnimation(damage, 0, 1f);
				damage.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Numbers appear after a fixed 0.42 second wait. An empty damage list destroys the effect
		/// and plays the miss instead. Each hit's popup runs as its own coroutine, so several can
		/// overlap. HP is taken from attack.hp, and the death animation is awaited before the final
		/// 0.1 second pause.
		/// </summary>
		public IEnumerator Attacked(Attack attack, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			ShowEffect(effect);
			if (isMe && _player.hp > 0) {
				scene.StartCoroutine(scene.uiEffect.ShowEnemyAttackPlayer());
			}
			yield return new WaitForSeconds(0.42f);
			int damageCount = attack.damages.Count;
			if (damageCount <= 0) {
				if (effect != null) {
					GameObject.Destroy(effect.gameObject);
				}
				yield return Miss();
			}else{
				shakeUnit.StartShake();
				foreach (var a in attack.damages)
				{
					StartCoroutine(ShowDamage(a));
				}
				SetHp(attack.hp, max_hp);
				if ((attack.hp == 0) && !isShowDeadEffect) {
					yield return DeadEffect();
				}
			}
			yield return new WaitForSeconds(0.1f);
		}

		/// <summary>
		/// Works on a clone of the damage template, so overlapping hits do not share one animator;
		/// the clone is destroyed once its clip ends.
		/// </summary>
		IEnumerator ShowDamage(DamageInfo a_damage)
		{
			var go = figurePrefab.AddPrefab(damage.gameObject);
			var anim = go.GetComponent<Animator>();
			var damage_num = go.GetComponent<Number>();
			damage_num.SetNum(a_damage.damage, Number.damage, 0);
			go.SetActive(true);
			anim.Play("PlayerNormal", 0);
			yield return null;
			yield return new WaitForAnimation(anim, 0, 1f);
			go.SetActive(false);
			GameObject.Destroy(go);
		}

		/// <summary>
		/// Clears the SP display, hides the detail panel and empties both lists, so the next Update
		/// hides the buff and debuff icons. The face turns grayscale only after the animation ends,
		/// and the flag is set last.
		/// </summary>
		IEnumerator DeadEffect()
		{
			dead.gameObject.SetActive(true);
			spAura.SetActive(false);
			spIcon.SetActive(false);
			if (isMe) {
				spOn.SetActive(false);
			}
			_playerDetail.SetActive(false);
			_buffs.Clear();
			_debuffs.Clear();
			yield return null;
			yield return new WaitForAnimation(dead, 0, 1f);
			faceImage.material = grayScale;
			dead.gameObject.SetActive(false);
			isShowDeadEffect = true;
		}

		/// <summary>
		/// The message appears only for the first target of the action. The HP bar updates after
		/// the heal animation finishes.
		/// </summary>
		public IEnumerator Healed(Heal a_heal, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			ShowEffect(effect);
			if (effect != null) {
				yield return effect.Wait (0.7f);
			}
			if (isFirst) {
				switch (target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					_menu.message.Show(_player.name + "に回復効果！");
					break;
				case TargetRange.Multi:
					_menu.message.Show("複数に回復効果！");
					break;
				case TargetRange.All:
					_menu.message.Show("全体に回復効果！");
					break;
				}
			}
			ShowHealPoint(a_heal);
			yield return null;
			yield return new WaitForAnimation(heal, 0, 1f);
			SetHp(a_heal.hp, max_hp);
			HideHealPoint();
		}

		/// <summary>
		/// The new buff is added to the list, shown at once as the current icon, and passed to the
		/// detail panel with the current turn. Rotation then carries on from the existing
		/// _buffIndex.
		/// </summary>
		public IEnumerator Buffered(Buff a_buff, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			var buffInfo = new BuffInfo(a_buff.buff_type, a_buff.valid_until);
			ShowEffect(effect);
			if (isFirst) {
				switch (target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					_menu.message.Show(
						_player.name + "に" + a_buff.buff_type.GetBuffInfo() + "効果！");
					break;
				case TargetRange.Multi:
					_menu.message.Show("複数に" + a_buff.buff_type.GetBuffInfo() + "効果！");
					break;
				case TargetRange.All:
					_menu.message.Show("全体に" + a_buff.buff_type.GetBuffInfo() + "効果！");
					break;
				}
			}
			var texture = _iconAssets.buff.GetBuffIcon(buffInfo);
			_buffs.Add(buffInfo);
			_playerDetail.SetBuffInfo(_buffs, currentTurn);
			buff.texture = texture;
			buff.gameObject.SetActive(true);
			if (effect != null) {
				yield return effect.Wait (0.7f);
			}
		}

		/// <summary>
		/// A failed debuff returns before any effect, message or list change.
		/// </summary>
		public IEnumerator Debuffered(Debuff a_debuff, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			var debuffInfo = new DebuffInfo(a_debuff.debuff_type, a_debuff.valid_until);
			bool success_flg = a_debuff.success_flg;
			if (!success_flg) {
				yield break;
			}
			ShowEffect(effect);
			if (isFirst) {
				switch (target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					_menu.message.Show(
						_player.name + "に" + a_debuff.debuff_type.GetDebuffInfo() + "効果！");
					break;
				case TargetRange.Multi:
					_menu.message.Show("複数に" + a_debuff.debuff_type.GetDebuffInfo() + "効果！");
					break;
				case TargetRange.All:
					_menu.message.Show("全体に" + a_debuff.debuff_type.GetDebuffInfo() + "効果！");
					break;
				}
			}
			var texture = _iconAssets.buff.GetDebuffIcon(debuffInfo);
			_debuffs.Add(debuffInfo);
			_playerDetail.SetDebuffInfo(_debuffs, currentTurn);
			debuff.texture = texture;
			debuff.gameObject.SetActive(true);
			if (effect != null) {
				yield return effect.Wait (0.7f);
			}
		}

		/// <summary>
		/// Replaces the debuff list with the debuffs still left on the cure and shows the first
		/// one. When none are left the icon is not hidden here; the next UpdateDebuff hides it
		/// because the count is 0.
		/// </summary>
		public IEnumerator Cured(Cure cure, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			_debuffs.Clear();
			int i = 0;
			foreach (var a in cure.debuffs) {
				var debuffInfo = new DebuffInfo(a.debuff_type, a.valid_until);
				_debuffs.Add(debuffInfo);
				if (i == 0) {
					debuff.texture = _iconAssets.buff.GetDebuffIcon(debuffInfo);
					debuff.gameObject.SetActive(true);
				}
				++i;
			}
			ShowEffect(effect);
			if (isFirst) {
				switch (target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					_menu.message.Show(_player.name + "に状態異常回復効果！");
					break;
				case TargetRange.Multi:
					_menu.message.Show("複数に状態異常回復効果！");
					break;
				case TargetRange.All:
					_menu.message.Show("全体に状態異常回復効果！");
					break;
				}
			}
			_playerDetail.SetDebuffInfo(_debuffs, currentTurn);
			_debuffIndex = 0;
			if (effect != null) {
				yield return effect.Wait (0.7f);
			}
		}

		/// <summary>
		/// Clears every buff and hides the icon at once, then refreshes the detail panel and
		/// restarts rotation at 0.
		/// </summary>
		public IEnumerator Dispelled(Dispel dispel, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
		{
			_buffs.Clear();
			buff.gameObject.SetActive(false);
			ShowEffect(effect);
			if (isFirst) {
				switch (target_range) {
				case TargetRange.Solo:
				case TargetRange.Self:
					_menu.message.Show(_player.name + "の強化を解除！");
					break;
				case TargetRange.Multi:
					_menu.message.Show("複数の強化を解除！");
					break;
				case TargetRange.All:
					_menu.message.Show("全体の強化を解除！");
					break;
				}
			}
			_playerDetail.SetBuffInfo(_buffs, currentTurn);
			_buffIndex = 0;
			if (effect != null) {
				yield return effect.Wait (0.7f);
			}
		}

		/// <summary>
		/// The HP bar updates only after the heal number's animation ends.
		/// </summary>
		public IEnumerator Regeneration(Regene regene, TargetRange target_range, BattleEffect effect)
		{
			ShowEffect(effect);
			heal.gameObject.SetActive(true);
			var healText = heal.GetComponentInChildren<Shared.Number>();
			healText.SetNum(regene.amount, Number.heal, 0);
			yield return null;
			yield return new WaitForAnimation(heal, 0, 1f);
			heal.gameObject.SetActive(false);
			SetHp(regene.hp, max_hp);
			if (effect != null) {
				yield return effect.Wait(0.7f);
			}
		}

		/// <summary>
		/// Unlike regeneration, the HP bar drops one frame after the popup starts, before its
		/// animation ends.
		/// </summary>
		public IEnumerator Poisoned(Poison poison, TargetRange target_range, BattleEffect effect)
		{
			ShowEffect(effect);
			damage.gameObject.SetActive(true);
			damage.Play("PlayerNormal", 0);
			var damageText = damage.GetComponentInChildren<Shared.Number>();
			damageText.SetNum(poison.damage, Number.damage, 0);
			yield return null;
			SetHp(poison.hp, max_hp);
			yield return null;
			yield return new WaitForAnimation(damage, 0, 1f);
			damage.gameObject.SetActive(false);
			if (effect != null) {
				yield return effect.Wait(0.7f);
			}
		}

		/// <summary>
		/// Sets the shared SP gauge to the value carried by the event; SpDot below does the same.
		/// </summary>
		public IEnumerator Meditation(Meditation meditation, BattleSp sp, TargetRange target_range, BattleEffect effect)
		{
			ShowEffect(effect);
			sp.SetPointNum(meditation.sp);
			if (effect != null) {
				yield return effect.Wait(0.6f);
			}
		}

		public IEnumerator SpDot(SpDot sp_dot, BattleSp sp, TargetRange target_range, BattleEffect effect)
		{
			ShowEffect(effect);
			sp.SetPointNum(sp_dot.sp);
			if (effect != null) {
				yield return effect.Wait(0.7f);
			}
		}

		/// <summary>
		/// The effect is placed 100 units out on the local player's portrait and 65 units out on
		/// other players'. Its sound is chosen by the effect object's name.
		/// </summary>
		protected override void ShowEffect(BattleEffect effect)
		{
			if (effect == null) {
				return;
			}
			float offset = isMe ? 100f : 65f;
			effect.Show(transform, offset);
			scene.skillSe.Play(effect.name);
		}
	}
}
