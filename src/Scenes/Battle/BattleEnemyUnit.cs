/*
 * Runs one enemy's on-screen presence in battle: it forwards taps to registered callbacks, shows
 * HP, attribute and rotating buff/debuff icons in either a small or a boss layout, marks the enemy
 * as a target, and plays hit, heal, status and death animations as coroutines the caller runs.
 * Init must come before SetInitInfo, because SetInitInfo reads the icon assets, and SetEnemyGO
 * must come before anything that touches the attached sprite object. The current HP decides
 * isAlive, and isAlive gates clicks, selection and whether a hit ends in the death effect.
 * boss_flg, set once per enemy, decides which of each paired small/big widget the private
 * properties hand out.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Battle;
using Core.Battle.Message;
using Jalriren.Cri;

namespace Scenes.Battle
{
    public class BattleEnemyUnit : BaseBattleUnit, IBattleUnit
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private Button barButton;

        [SerializeField]
        private LongTap longTap;

        [SerializeField]
        private RectTransform smallEnemyInfo;

        [SerializeField]
        private RectTransform bigEnemyInfo;

        [SerializeField]
        private BattleEnemyGauge smallGauge;

        [SerializeField]
        private BattleEnemyGauge bigGauge;

        [SerializeField]
        private Image smallAttrIcon;

        [SerializeField]
        private Image bigAttrIcon;

        [SerializeField]
        private RawImage smallBuffIcon;

        [SerializeField]
        private RawImage bigBuffIcon;

        [SerializeField]
        private RawImage smallDebuffIcon;

        [SerializeField]
        private RawImage bigDebuffIcon;

        [SerializeField]
        private RectTransform smallNamePanel;

        [SerializeField]
        private RectTransform bigNamePanel;

        [SerializeField]
        private Text smallEnemyName;

        [SerializeField]
        private Text bigEnemyName;

        [SerializeField]
        private Image smallOverKill;

        [SerializeField]
        private Image bigOverKill;

        [SerializeField]
        private GameObject targetOn;

        [SerializeField]
        private Image targetAttr;

        [SerializeField]
        private GameObject damagePrefab;

        [SerializeField]
        private List<Animator> damages;

        [SerializeField]
        private GameObject inEffectPrefab;

        [SerializeField]
        private GameObject outEffectPrefab;

        /// <summary>
        /// Attached in SetEnemyGO; isAttacking, Shake, the fades and the death paths dereference
        /// it, so they expect that call to have happened.
        /// </summary>
        private Enemy2DObject _enemy2DObject;

        private System.Action<BattleEnemyUnit> _onClick;
        private System.Action<BattleEnemyUnit> _onLongTap;

        private IconAssets _iconAssets;

        /// <summary>
        /// Time.time of the last icon rotation; Update compares against it to step the icons about
        /// once a second.
        /// </summary>
        private float _buffTimer;
        /// <summary>
        /// Position in _buffs of the icon now shown; ResetBuff and the wrap-around in UpdateBuff
        /// set it back to 0.
        /// </summary>
        private int _buffIndex;
        private int _debuffIndex;

        /// <summary>
        /// Set by the long-tap handler and cleared on release; while it is true, the main button's
        /// click listener returns without calling _onClick.
        /// </summary>
        private bool longTapInvoked;

        private EnemyDetail _enemyDetail;

        private BattleMenu _menu;

        /// <summary>
        /// Chosen in SetBossFlg; each property below returns the big widget when it is true and the
        /// small one otherwise.
        /// </summary>
        public bool boss_flg { get; private set; }

        private BattleEnemyGauge gauge { get { return boss_flg ? bigGauge : smallGauge; } }
        private Image attrIcon { get { return boss_flg ? bigAttrIcon : smallAttrIcon; } }
        private RawImage buffIcon { get { return boss_flg ? bigBuffIcon : smallBuffIcon; } }
        private RawImage debuffIcon { get { return boss_flg ? bigDebuffIcon : smallDebuffIcon; } }
        public RectTransform namePanel { get { return boss_flg ? bigNamePanel : smallNamePanel; } }
        public Text enemyName { get { return boss_flg ? bigEnemyName : smallEnemyName; } }
        public Image overKill { get { return boss_flg ? bigOverKill : smallOverKill; } }

        [SerializeField]
        private Sprite weak;

        [SerializeField]
        private Sprite resist;

        protected override void Start()
        {
            // A long tap fires _onLongTap whether or not the enemy is alive, unlike the click
            // paths below.
            longTap.onLongTap = () =>
            {
                longTapInvoked = true;

                if(_onLongTap != null)
                {
                    _onLongTap(this);
                }
            };
            longTap.onRelease = () =>
            {
                longTapInvoked = false;
            };
            // Clicks reach _onClick only for a living enemy, and not while a long tap is still
            // held.
            button.SetListener(() =>
            {
                if(longTapInvoked)
                {
                    return;
                }

                if (isAlive)
                {
                    if (_onClick != null)
                    {
                        _onClick(this);
                    }
                }
            });
            // The bar button does not look at longTapInvoked, so it only needs the enemy to be
            // alive.
            barButton.SetListener(() =>
            {
                if (isAlive)
                {
                    if (_onClick != null)
                    {
                        _onClick(this);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the shared helpers and rebuilds the damage-number pool from every Animator under
        /// the "Damages" descendant, inactive ones included; it returns this so calls can be
        /// chained.
        /// </summary>
        public BattleEnemyUnit Init(IconAssets iconAssets, EnemyDetail enemyDetail, BattleMenu menu)
        {
            _iconAssets = iconAssets;
            _enemyDetail = enemyDetail;
            _menu = menu;

            damages = FindDeep("Damages").GetComponentsInChildren<Animator>(true).ToList();

            return this;
        }

        public void RegisterCallback(System.Action<BattleEnemyUnit> onClick, System.Action<BattleEnemyUnit> onLongTap)
        {
            _onClick = onClick;
            _onLongTap = onLongTap;
        }

        /// <summary>
        /// The lists are stored by reference, not copied, so later Add and Clear calls here also
        /// change the caller's lists; the first entry of each is shown at once, and the rotation
        /// restarts so the next tick moves to index 1.
        /// </summary>
        public void ResetBuff(List<BuffInfo> buffs, List<DebuffInfo> debuffs)
        {
            _buffs = buffs;
            _debuffs = debuffs;

            if (_buffs.Any())
            {
                buffIcon.texture = _iconAssets.buff.GetBuffIcon(_buffs.First());
                buffIcon.gameObject.SetActive(true);
            }
            else
            {
                buffIcon.gameObject.SetActive(false);
            }

            if (_debuffs.Any())
            {
                debuffIcon.texture = _iconAssets.buff.GetDebuffIcon(_debuffs.First());
                debuffIcon.gameObject.SetActive(true);
            }
            else
            {
                debuffIcon.gameObject.SetActive(false);
            }

            _buffTimer = Time.time;
            _buffIndex = 0;
            _debuffIndex = 0;
        }

        /// <summary>
        /// Drops the click callback and icon assets and stops a pending four-second target mark so
        /// it cannot switch the marker off later.
        /// </summary>
        public override void Dispose()
        {
            _onClick = null;
            _iconAssets = null;

            if(targetMarkCoroutine != null)
            {
                StopCoroutine(targetMarkCoroutine);
                targetMarkCoroutine = null;
            }
            _selectedState = false;
        }

        public void EnableButton()
        {
            button.interactable = true;
            longTap.interactable = true;
        }

        public void DisableButton()
        {
            button.interactable = false;
            longTap.interactable = false;
        }

        /// <summary>
        /// Runs once a frame but rotates icons only after more than one second; e.g. with
        /// _buffTimer at 10.0, the first rotation happens on the first frame after 11.0.
        /// </summary>
        protected override void Update()
        {
            var timer = Time.time - _buffTimer;
            if (timer > 1f)
            {
                UpdateBuff();
                UpdateDebuff();
                _buffTimer = Time.time;
            }
        }

        /// <summary>
        /// Steps through _buffs in order and wraps, e.g. with three buffs the index goes 0, 1, 2,
        /// 0; with one buff the else branch reloads the same icon each second.
        /// </summary>
        private void UpdateBuff()
        {
            var buffCount = _buffs.Count;

            if (buffCount == 0)
            {
                buffIcon.gameObject.SetActive(false);
            }
            else if (_buffIndex < buffCount - 1)
            {
                _buffIndex++;
                buffIcon.texture = _iconAssets.buff.GetBuffIcon(_buffs[_buffIndex]);
                buffIcon.gameObject.SetActive(true);
            }
            else
            {
                _buffIndex = 0;
                buffIcon.texture = _iconAssets.buff.GetBuffIcon(_buffs[_buffIndex]);
                buffIcon.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same cycle as UpdateBuff, except that a single debuff only keeps the icon visible and
        /// does not reload its texture.
        /// </summary>
        private void UpdateDebuff()
        {
            var debuffCount = _debuffs.Count;

            if (debuffCount == 0)
            {
                debuffIcon.gameObject.SetActive(false);
            }
            else if(debuffCount == 1)
            {
                debuffIcon.gameObject.SetActive(true);
            }
            else if (_debuffIndex < debuffCount - 1)
            {
                _debuffIndex++;
                debuffIcon.texture = _iconAssets.buff.GetDebuffIcon(_debuffs[_debuffIndex]);
                debuffIcon.gameObject.SetActive(true);
            }
            else
            {
                _debuffIndex = 0;
                debuffIcon.texture = _iconAssets.buff.GetDebuffIcon(_debuffs[_debuffIndex]);
                debuffIcon.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the target marker until hidden, cancelling any four-second timer, and adds a weak
        /// or resist badge by comparing the enemy's attribute with attrType.
        /// </summary>
        public void ShowTargetCandidate(AttrType attrType)
        {
            if(targetMarkCoroutine != null)
            {
                StopCoroutine(targetMarkCoroutine);
            }
            targetMarkCoroutine = null;

            targetOn.SetActive(true);

            // Before SetInitInfo there is no unit to compare against, so only the plain marker is
            // shown.
            if (unit == null)
            {
                targetAttr.SetActive(false);
                return;
            }

            if (unit.attribute_type == attrType)
            {
                targetAttr.SetActive(false);
            }
            else
            {
                targetAttr.SetActive(true);
                // Weak pairs are enemy Blue with Green, enemy Green with Red, and enemy Red with
                // Blue; e.g. a Blue enemy with attrType Red gets resist. An enemy attribute not
                // listed leaves the badge showing its previous sprite.
                switch (unit.attribute_type)
                {
                    case AttrType.Blue:
                        if (attrType == AttrType.Green)
                        {
                            targetAttr.sprite = weak;
                        }
                        else
                        {
                            targetAttr.sprite = resist;
                        }
                        break;
                    case AttrType.Green:
                        if (attrType == AttrType.Red)
                        {
                            targetAttr.sprite = weak;
                        }
                        else
                        {
                            targetAttr.sprite = resist;
                        }
                        break;
                    case AttrType.Red:
                        if (attrType == AttrType.Blue)
                        {
                            targetAttr.sprite = weak;
                        }
                        else
                        {
                            targetAttr.sprite = resist;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Hides both the marker and the attribute badge; the HP gauge's target bar is left as it
        /// is.
        /// </summary>
        public void HideTargetCandidate()
        {
            targetOn.SetActive(false);
            targetAttr.SetActive(false);
        }

        bool _selectedState;

        /// <summary>
        /// Setting true on a dead enemy takes the false branch; setting true on a living one shows
        /// the gauge's target bar and restarts the four-second marker.
        /// </summary>
        public bool selected
        {
            get
            {
                return _selectedState;
            }

            set
            {
                if (value && isAlive)
                {
                    _selectedState = true;

                    if(targetMarkCoroutine != null)
                    {
                        StopCoroutine(targetMarkCoroutine);
                    }
                    gauge.targetBar.SetActive(true);
                    targetMarkCoroutine = StartCoroutine(ShowTargetMark4sec());
                }
                else
                {
                    targetOn.SetActive(false);
                    gauge.targetBar.SetActive(false);
                    _selectedState = false;
                }
            }
        }

        Coroutine targetMarkCoroutine;

        /// <summary>
        /// Shows the marker for four seconds, then clears the handle so the other methods see that
        /// nothing is pending.
        /// </summary>
        private IEnumerator ShowTargetMark4sec()
        {
            targetOn.SetActive(true);
            yield return new WaitForSeconds(4.0f);
            targetOn.SetActive(false);
            targetMarkCoroutine = null;
        }

        /// <summary>
        /// 0 until SetInitInfo has stored a unit.
        /// </summary>
        public int id { get { return unit == null ? 0 : unit.id; } }
        public EnemyUnit unit { get; private set; }

        /// <summary>
        /// Stored once by SetInitInfo and reused as the divisor by every later SetHp call.
        /// </summary>
        int max_hp;
        int cur_hp;

        /// <summary>
        /// Zero or negative HP counts as dead.
        /// </summary>
        public bool isAlive { get { return cur_hp > 0; } }

        /// <summary>
        /// Last overkill flag passed in by Damage or MultiDamages; with it set, a killing hit skips
        /// DeadEffect.
        /// </summary>
        bool over_kill;
        public bool isOverKill { get { return over_kill; } }
        public bool isAttacking { get { return _enemy2DObject.attacking; } }

        /// <summary>
        /// True when no sprite object is attached, when a destroyed one compares equal to null
        /// under Unity's rules, or when it is inactive, as after DeadImmediate.
        /// </summary>
        public bool isDisappeared
        {
            get
            {
                if(_enemy2DObject == null) { return true; }
                if(!_enemy2DObject.isActiveAndEnabled) { return true; }

                return false;
            }
        }

        /// <summary>
        /// The boss flag is set first because gauge, overKill and attrIcon read it, so HP and the
        /// icon go to the layout that will be visible.
        /// </summary>
        public void SetInitInfo(EnemyUnit enemyUnit)
        {
            SetBossFlg(enemyUnit.boss_flg);

            max_hp = enemyUnit.max_hp;

            SetHp(enemyUnit.hp, enemyUnit.max_hp);
            SetOverKill(false);
            overKill.SetActive(false);

            attrIcon.sprite = _iconAssets.GetAttrIcon(enemyUnit.attribute_type);

            // Assigned last, so id and unit still show the previous state while the widgets are
            // being filled.
            unit = enemyUnit;
        }

        /// <summary>
        /// Each small widget gets the opposite state of its big twin, so exactly one of each pair
        /// stays active.
        /// </summary>
        private void SetBossFlg(bool flg)
        {
            boss_flg = flg;
            smallEnemyInfo.gameObject.SetActive(!flg);
            bigEnemyInfo.gameObject.SetActive(flg);
            smallGauge.SetActive(!flg);
            bigGauge.SetActive(flg);
            smallAttrIcon.SetActive(!flg);
            bigAttrIcon.SetActive(flg);
            smallNamePanel.gameObject.SetActive(!flg);
            bigNamePanel.gameObject.SetActive(flg);
        }

        /// <summary>
        /// Syncs state at the start of a turn; an enemy already at 0 HP is hidden at once, with no
        /// disappear effect or sound.
        /// </summary>
        public void SetTurnInitInfo(TurnInitEnemy enemy)
        {
            SetHp(enemy.hp, max_hp);
            SetOverKill(false);
            ResetBuff(enemy.buffs, enemy.debuffs);

            if (enemy.hp == 0)
            {
                DeadImmediate();
            }
        }

        /// <summary>
        /// A null object is ignored; a previous sprite object is disposed before the new one gets
        /// its own Enemy2DObject.
        /// </summary>
        public void SetEnemyGO(GameObject go)
        {
            if (go == null) { return; }

            if (_enemy2DObject != null)
            {
                _enemy2DObject.Dispose();
                _enemy2DObject = null;
            }

            _enemy2DObject = go.AddComponent<Enemy2DObject>();

            // The "target" descendant gives the anchor for the marker and the out effect; without
            // it the root is used and an error is logged.
            var targetGO = go.FindDeep("target");
            if (targetGO == null)
            {
                Debug.LogError("target not found, enemy:" + go.name);
                targetGO = go;
            }
            var target = targetGO.transform;

            // バトルメニューのターゲット指定UIをターゲットの位置に移動
            var targetRoot = targetOn.GetComponent<RectTransform>();
            // Local units are scaled by 100 into anchored UI units, e.g. a target at (1.2, -0.5)
            // puts the marker at (120, -50).
            targetRoot.anchoredPosition = new Vector2(target.localPosition.x * 100f, target.localPosition.y * 100f);
            targetRoot.localScale = new Vector2(target.localScale.x, target.localScale.y);

            // 演出位置をターゲットの位置に移動
            inEffectPrefab.transform.localPosition = go.transform.localPosition;
            outEffectPrefab.transform.localPosition = new Vector2(target.localPosition.x * 100f, target.localPosition.y * 100f);

            // Only bosses get the 150 scale on both effects; other enemies keep the scale the
            // prefab has.
            if (boss_flg)
            {
                inEffectPrefab.transform.localScale = new Vector3(150f, 150f, 150f);
                outEffectPrefab.transform.localScale = new Vector3(150f, 150f, 150f);
            }

            // The entrance effect and the sprite fade-in run side by side; neither waits for the
            // other.
            StartCoroutine(ShowInEffect());
            StartCoroutine(_enemy2DObject.FadeIn());
        }

        /// <summary>
        /// Plays the entrance animation once, then hides the effect object again so it can be
        /// reused.
        /// </summary>
        private IEnumerator ShowInEffect()
        {
            inEffectPrefab.SetActive(true);
            var anim = inEffectPrefab.GetComponent<Animator>();
            anim.Play("enemy_in", 0);

            // Waits one frame so the Play call has taken effect before WaitForAnimation checks
            // layer 0.
            yield return null;
            yield return new WaitForAnimation(anim, 0, 1.0f);

            inEffectPrefab.SetActive(false);
        }

        /// <summary>
        /// Fill is HP over max, e.g. 250 of 1000 gives 0.25; it goes to the gauge of the current
        /// layout.
        /// </summary>
        private void SetHp(int a_hp, int a_max_hp)
        {
            cur_hp = a_hp;
            gauge.hpBar.fillAmount = (float)a_hp / (float)a_max_hp;
        }

        private void SetOverKill(bool a_over_kill)
        {
            over_kill = a_over_kill;
        }

        /// <summary>
        /// Plays one hit: waits on the skill effect, pops a cloned damage number, applies HP and
        /// overkill, shakes the sprite, waits for the number animation, then removes it and starts
        /// the death effect if this hit killed without overkill.
        /// </summary>
        public IEnumerator Damage(int a_hp, DamageInfo a_damage, bool a_over_kill, BattleEffect effect, bool combiAttack = false)
        {
            Debug.Log("Enemy.Damage, id:" + id + " hp:" + a_hp + " damage:" + a_damage.damage);

            ShowEffect(effect);

            if(effect != null) { yield return effect.Wait(0.67f); }

            // Uses this hit's overkill state, before it is stored further down.
            if(a_over_kill)
            {
                overKill.SetActive(a_over_kill);
            }

            // A fresh clone per call, parented next to the template, so hits that overlap each get
            // their own number.
            var damageGO = Instantiate(damagePrefab);
            var damageAnim = damageGO.GetComponentInChildren<Animator>(true);
            damageGO.transform.SetParent(damagePrefab.transform.parent, false);
            damageAnim.gameObject.SetActive(true);

            var damageText = damageAnim.GetComponent<Number>();
            damageText.SetNum(a_damage.damage, a_damage.critical_flg ? Number.critical_damage : Number.damage);

            string animName = string.Empty;

            // Animation choice goes critical first, then combo, then normal; a critical combo hit
            // plays "EnemyCritical".
            if (a_damage.critical_flg)
            {
                animName = "EnemyCritical";
            }

            if (animName == string.Empty && combiAttack)
            {
                animName = "EnemyCoopDamage";
            }

            if (animName == string.Empty)
            {
                animName = "EnemyNormal";
            }

            damageAnim.Play(animName, 0);

            damageAnim.transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Combo and critical hits show at full size, while normal hits are shrunk to 0.8.
            if(combiAttack || a_damage.critical_flg)
                damageAnim.transform.localScale = Vector3.one;
            else
                damageAnim.transform.localScale = new Vector3(0.8f, 0.8f, 1);

            // HP is applied after the number starts animating, so the bar drops as the number
            // appears.
            SetHp(a_hp, this.max_hp);
            SetOverKill(a_over_kill);

            _enemy2DObject.Shake();

            yield return null;
            yield return new WaitForAnimation(damageAnim, 0, 1.0f);

            Destroy(damageGO);

            if(!isAlive && !isOverKill)
            {
                DeadEffect();
            }
        }

        /// <summary>
        /// Shows several hits from the pooled animators in this.damages (the parameter of the same
        /// name holds the hit data), one per hit; the pool needs at least as many animators as
        /// there are hits.
        /// </summary>
        public IEnumerator MultiDamages(int a_hp, List<DamageInfo> damages, bool a_over_kill, BattleEffect effect)
        {
            _enemy2DObject.Shake();

            ShowEffect(effect);

            int i = 0;

            float r = 0;
            float angle = 0f;
            foreach (var d in damages)
            {
                var damage = this.damages[i];
                damage.gameObject.SetActive(true);
                var damageText = damage.GetComponentInChildren<Number>();
                damageText.SetNum(d.damage, d.critical_flg ? Number.critical_damage : Number.multi_damage);

                string animName = string.Empty;

                if (d.critical_flg)
                {
                    animName = "EnemyCritical";
                }

                if (animName == string.Empty)
                {
                    animName = "EnemyNormal";
                }

                damage.Play(animName, 0);

                // Each number turns a further 45 to 90 degrees around the centre, so the numbers
                // spread around the enemy.
                angle += UnityEngine.Random.Range(Mathf.PI / 4f, Mathf.PI / 2f);

                // The first number sits at the centre (r = 0); each later one adds 50 to 80 and
                // wraps at 120, e.g. 0, then 65, then (65 + 70) % 120 = 15.
                if (i != 0)
                {
                    r = (r + UnityEngine.Random.Range(50f, 80f)) % 120f;
                }

                var vec = new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
                damage.transform.parent.GetComponent<RectTransform>().anchoredPosition = vec;
                damage.transform.localScale = d.critical_flg ? Vector3.one : new Vector3(0.8f, 0.8f, 1);

                // Numbers appear 0.22 s apart; HP is applied only after the last one.
                yield return new WaitForSeconds(0.22f);

                i++;
            }

            SetHp(a_hp, max_hp);
            SetOverKill(a_over_kill);

            // Every pooled number is hidden again, including any not used by this attack.
            foreach (var d in this.damages)
            {
                d.gameObject.SetActive(false);
            }

            if (effect != null) { yield return effect.Wait(0.7f); }

            if(!isAlive && !isOverKill)
            {
                DeadEffect();
            }
        }

        /// <summary>
        /// Starts the attack motion and returns at once; isAttacking reflects the sprite object's
        /// state.
        /// </summary>
        public void AttackMotion()
        {
            StartCoroutine(_enemy2DObject.PlayAttackMotion());
        }

        /// <summary>
        /// Picks the response by hit count: no hits destroys the effect and plays Miss, one hit
        /// goes to Damage, more go to MultiDamages.
        /// </summary>
        public IEnumerator Attacked(Attack attack, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            var damageCount = attack.damages.Count;
            if (damageCount <= 0)
            {
                if (effect != null)
                {
                    Destroy(effect.gameObject);
                }
                yield return Miss();
            }
            else if (damageCount == 1)
            {
                var damage = attack.damages.First();
                yield return Damage(attack.hp, damage, attack.over_kill, effect);
            }
            else
            {
                yield return MultiDamages(attack.hp, attack.damages, attack.over_kill, effect);
            }
        }

        /// <summary>
        /// Removes the enemy with no animation: clears the markers through selected, empties the
        /// status lists and deactivates the sprite, the detail panel and this unit.
        /// </summary>
        private void DeadImmediate()
        {
            selected = false;

            _buffs.Clear();
            _debuffs.Clear();

            _enemy2DObject.gameObject.SetActive(false);
            _enemyDetail.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The animated death: it hides the info panels and detail, plays the disappear sound, and
        /// runs the out effect and the fade-out together while this object stays active so those
        /// coroutines keep running.
        /// </summary>
        public void DeadEffect()
        {
            selected = false;

            _buffs.Clear();
            _debuffs.Clear();

            smallEnemyInfo.gameObject.SetActive(false);
            bigEnemyInfo.gameObject.SetActive(false);
            _enemyDetail.SetActive(false);

            scene.se.Play(CriConsts.SeBattleSystem.EnemyDisappear);

            StartCoroutine(ShowOutEffect());
            StartCoroutine(_enemy2DObject.FadeOut());
        }

        private IEnumerator ShowOutEffect()
        {
            outEffectPrefab.SetActive(true);
            var anim = outEffectPrefab.GetComponent<Animator>();
            anim.Play("enemy_out", 0);

            yield return null;
            yield return new WaitForAnimation(anim, 0, 1.0f);

            outEffectPrefab.SetActive(false);
        }

        /// <summary>
        /// Shows the heal number and a message that depends on the target range; the HP bar is
        /// updated only after the number's animation.
        /// </summary>
        public IEnumerator Healed(Heal a_heal, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            heal.gameObject.SetActive(true);
            var healText = heal.GetComponentInChildren<Number>();
            healText.SetNum(a_heal.amount, Number.heal);

            ShowEffect(effect);

            switch (target_range)
            {
                case TargetRange.Solo:
                case TargetRange.Self:
                    _menu.message.Show(enemyName.text + "に回復効果！");
                    break;
                case TargetRange.Multi:
                    _menu.message.Show("複数に回復効果！");
                    break;
                case TargetRange.All:
                    _menu.message.Show("全体に回復効果！");
                    break;
            }

            yield return null;
            yield return new WaitForAnimation(heal, 0, 0.6f);

            SetHp(a_heal.hp, max_hp);

            heal.gameObject.SetActive(false);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Shows the buff message and waits for the effect; a buff type already listed is not added
        /// again, so its valid_until stays as it was. The icon is shown either way.
        /// </summary>
        public IEnumerator Buffered(Buff a_buff, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            BuffInfo buffInfo = new BuffInfo(a_buff.buff_type, a_buff.valid_until);

            ShowEffect(effect);

            _menu.message.Show(enemyName.text + "に" + a_buff.buff_type.GetBuffInfo() + "効果！");

            yield return new WaitForSeconds(0.6f);

            if (effect != null) { yield return effect.Wait(0.7f); }

            if (this._buffs.All(b => !(b.type == buffInfo.type)))
            {
                this._buffs.Add(buffInfo);
                buffIcon.texture = _iconAssets.buff.GetBuffIcon(buffInfo);
                _enemyDetail.SetBuffInfo(_buffs, currentTurn);
            }

            buffIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// A failed debuff only shows the failure message and ends, with no effect or wait; a
        /// successful one follows the same no-duplicate rule as Buffered.
        /// </summary>
        public IEnumerator Debuffered(Debuff a_debuff, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            DebuffInfo debuffInfo = new DebuffInfo(a_debuff.debuff_type, a_debuff.valid_until);

            bool success_flg = a_debuff.success_flg;
            if(!success_flg)
            {
                _menu.message.Show(enemyName.text + "に" + a_debuff.debuff_type.GetDebuffInfo() + "...失敗！");
                yield break;
            }

            _menu.message.Show(enemyName.text + "に" + a_debuff.debuff_type.GetDebuffInfo() + "効果！");
            
            ShowEffect(effect);

            yield return new WaitForSeconds(0.7f);

            if (effect != null) { yield return effect.Wait(0.6f); }

            if (_debuffs.All(d => !(d.type == debuffInfo.type)))
            {
                _debuffs.Add(debuffInfo);
                debuffIcon.texture = _iconAssets.buff.GetDebuffIcon(debuffInfo);

                _enemyDetail.SetDebuffInfo(_debuffs, currentTurn);
            }

            debuffIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Replaces the debuff list with the debuffs the cure leaves and shows the first one; if
        /// none remain, the icon stays until the next UpdateDebuff tick hides it.
        /// </summary>
        public IEnumerator Cured(Cure cure, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            this._debuffs.Clear();
            var index = 0;
            foreach (var d in cure.debuffs)
            {
                DebuffInfo debuffInfo = new DebuffInfo(d.debuff_type, d.valid_until);
                _debuffs.Add(debuffInfo);
                if (index == 0)
                {
                    debuffIcon.texture = _iconAssets.buff.GetDebuffIcon(debuffInfo);
                    debuffIcon.gameObject.SetActive(true);
                }
                index++;
            }

            ShowEffect(effect);

            _menu.message.Show(enemyName.text + "に状態異常回復効果！");

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Removes every buff at once and passes the now-empty list to the detail panel.
        /// </summary>
        public IEnumerator Dispelled(Dispel dispel, int currentTurn, TargetRange target_range, BattleEffect effect, bool isFirst)
        {
            _buffs.Clear();
            buffIcon.gameObject.SetActive(false);
            _enemyDetail.SetBuffInfo(_buffs, currentTurn);
            ShowEffect(effect);

            _menu.message.Show(enemyName.text + "の強化を解除！");

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Plays the effect, shows the regenerated amount after 0.6 s, and applies HP once the
        /// number's animation ends.
        /// </summary>
        public IEnumerator Regeneration(Regene regene, TargetRange target_range, BattleEffect effect)
        {
            ShowEffect(effect);

            yield return new WaitForSeconds(0.6f);

            heal.gameObject.SetActive(true);
            var healText = heal.GetComponentInChildren<Number>();
            healText.SetNum(regene.amount, Number.heal);

            yield return null;
            yield return new WaitForAnimation(heal, 0, 1.0f);

            heal.gameObject.SetActive(false);

            SetHp(regene.hp, max_hp);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Uses the first pooled damage animator for the poison number; HP drops one frame after it
        /// starts, before the animation is waited on.
        /// </summary>
        public IEnumerator Poisoned(Poison poison, TargetRange target_range, BattleEffect effect)
        {
            ShowEffect(effect);

            switch(target_range)
            {
                case TargetRange.Solo:
                case TargetRange.Self:
                    _menu.message.Show(enemyName.text + "に毒効果！");
                    break;
                case TargetRange.Multi:
                    _menu.message.Show("複数に毒効果！");
                    break;
                case TargetRange.All:
                    _menu.message.Show("全体に毒効果！");
                    break;
            }

            var damage = damages.First();

            damage.gameObject.SetActive(true);
            damage.Play("EnemyNormal", 0);

            var damageText = damage.GetComponentInChildren<Number>();
            damageText.SetNum(poison.damage, Number.damage);

            yield return null;

            SetHp(poison.hp, max_hp);

            yield return new WaitForAnimation(damage, 0, 1.0f);

            damage.gameObject.SetActive(false);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Only plays and waits on the effect; this unit's HP and status are left unchanged.
        /// </summary>
        public IEnumerator Meditation(Meditation meditation, BattleSp sp, TargetRange target_range, BattleEffect effect)
        {
            ShowEffect(effect);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Same as Meditation: it only plays the effect and waits on it.
        /// </summary>
        public IEnumerator SpDot(SpDot sp_dot, BattleSp sp, TargetRange target_range, BattleEffect effect)
        {
            ShowEffect(effect);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }

        /// <summary>
        /// Logs an error on every call, then plays the effect like the other status handlers.
        /// </summary>
        public IEnumerator SpDisable(Debuff sp_disable, TargetRange target_range, BattleEffect effect)
        {
            Debug.LogError("BattleEnemyUnit.SpDisable called");

            ShowEffect(effect);

            if (effect != null) { yield return effect.Wait(0.7f); }
        }
    }
}
