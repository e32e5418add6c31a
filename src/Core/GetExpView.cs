/*
 * Animates gained experience for a unit or a weapon. SetUnitVO or SetWeaponVO records the before
 * and after level, HP, power and experience, picks the master table and colors, and draws the
 * starting numbers; StartPerformance must come after it. StartPerformance opens a blank modal that
 * gets SkipPlaying as its callback, then AddExpInternal steps level by level from the old level to
 * the new one. Each step runs three coroutines, one for the gained counter, one for the
 * remaining-to-next counter and one for the bar. The shared playing flag keeps those coroutines
 * running; the end of the run or a skip clears it, and NormalizeValues writes the final texts and
 * bar.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core.VO;
using Scenes.Unit;
using Scenes.Weapon;

namespace Core
{
    /// <summary>
    /// 獲得経験値演出
    /// </summary>
    public class GetExpView : BaseScript
    {
        /// <summary>
        /// Selects the master table used by GetMaxExp and SetExpSlider. Values start at 1, so the
        /// default 0 of an unset field matches neither case and GetMaxExp then returns 0.
        /// </summary>
        enum ExpType
        {
            Unit   = 1,
            Weapon = 2
        }

        /// <summary>
        /// The from numbers show the starting state and the to numbers show the reached state, so
        /// each pair reads as before and after.
        /// </summary>
        [SerializeField] private Number fromLevel;
        [SerializeField] private Number fromMaxLevel;
        /// <summary>
        /// Holds the target level pair and carries the Animator that ShowToLevel restarts; only
        /// ShowToLevel turns it on, and Hide turns it off.
        /// </summary>
        [SerializeField] private GameObject toLevelGO;
        [SerializeField] private Number toLevel;
        [SerializeField] private Number toMaxLevel;
        [SerializeField] private Image expBar;
        [SerializeField] private Text getExpLabel;
        [SerializeField] private Text getExp;
        [SerializeField] private Text nextExpLabel;
        [SerializeField] private Text nextExp;
        [SerializeField] private Number fromHp;
        [SerializeField] private Number toHp;
        [SerializeField] private Number fromPower;
        [SerializeField] private Number toPower;

        private ExpType expType;
        /// <summary>
        /// UpdateGetExp, UpdateNextExp and UpdateExpBar use this as their loop condition. AddExp
        /// sets it, and the end of AddExpInternal or SkipPlaying clears it, which is what stops
        /// those coroutines.
        /// </summary>
        private bool playing = false;
        /// <summary>
        /// This before/after snapshot is written by SetLevel and SetParams and only read after
        /// that; maxLevel comes from the VO's max_level.
        /// </summary>
        private int beforeLevel;
        private int afterLevel;
        private int maxLevel;
        private int beforeExp;
        private int afterExp;
        private int beforeHp;
        private int afterHp;
        private int beforePower;
        private int afterPower;
        /// <summary>
        /// This is the bar fill added per frame; with the default 0.02 a full bar takes 50 frames.
        /// It also sets the frame count that paces both counters.
        /// </summary>
        private float ratioPerFrame;
        /// <summary>
        /// UpdateExpBar invokes this directly each time a level's bar fills to 1, so a run that
        /// crosses a level needs a non-null callback.
        /// </summary>
        private Action onLevelUpAction;
        private uint defaultColor;   // Numberのデフォルトの色
        private uint emphaziseColor; // Numberの強調時の色

        /// <summary>
        /// Decides whether the target level and values are shown before the bar moves, or only
        /// after the last step finishes.
        /// </summary>
        private bool IsLevelup { get { return (afterLevel != beforeLevel); } }

        /// <summary>
        /// ユニットの経験値情報を設定
        /// </summary>
        /// <param name="fromVO">経験値演出前のVO</param>
        /// <param name="toVO">経験値演出後のVO</param>
        public void SetUnitVO(UnitVO fromVO, UnitVO toVO)
        {
            // レベル
            SetLevel(fromVO.level, toVO.level, fromVO.max_level);

            // HP/Power/Exp
            SetParams(fromVO.total_hp, fromVO.total_power, fromVO.exp, toVO.total_hp, toVO.total_power, toVO.exp);
            // The after-values stay hidden until ShowToValue or ShowGainValue turns them on.
            toHp.SetActive(false);
            toPower.SetActive(false);

            // 種別
            expType = ExpType.Unit;

            // Numberの色設定
            defaultColor = 0xFFFFFFFFu;
            // Unit and weapon setups differ in these two colors, in reading total_hp/total_power
            // versus hp/power, in taking max_level from the before or the after VO, and in the
            // master table.
            emphaziseColor = 0xFFFF80FFu;

            // テキスト
            getExpLabel.text = "獲得";
            nextExpLabel.text = UnitUtil.GetNextExpLabelText(beforeLevel + 1);
            // The first remaining count is the starting level's requirement minus the experience
            // already held; for example, 100 needed with 30 held shows 70.
            nextExp.text = (UnitExpMasterVO.MaxExp(beforeLevel, maxLevel) - beforeExp).ToString();

            // Number表示
            SetNumber();

            SetActive(true);
        }

        /// <summary>
        /// 武器の経験値情報を設定
        /// </summary>
        /// <param name="fromVO">経験値演出前のVO</param>
        /// <param name="toVO">経験値演出後のVO</param>
        public void SetWeaponVO(WeaponVO fromVO, WeaponVO toVO)
        {
            // レベル
            SetLevel(fromVO.level, toVO.level, toVO.max_level);

            // HP/Power/Exp
            SetParams(fromVO.hp, fromVO.power, fromVO.exp, toVO.hp, toVO.power, toVO.exp);
            toHp.SetActive(false);
            toPower.SetActive(false);

            // 種別
            expType = ExpType.Weapon;

            // Numberの色設定
            defaultColor = 0x323232FFu;
            emphaziseColor = 0xF13333FFu;

            // テキスト
            getExpLabel.text = "獲得";
            nextExpLabel.text = UnitUtil.GetNextExpLabelText(beforeLevel + 1);
            nextExp.text = (WeaponExpMasterVO.MaxExp(beforeLevel, maxLevel) - beforeExp).ToString();

            // Number表示
            SetNumber();

            SetActive(true);
        }

        /// <summary>
        /// 経験値演出を開始する
        /// </summary>
        /// <param name="addExp">獲得経験値</param>
        /// <param name="onLevelUp">レベルアップ時のコールバック</param>
        /// <param name="ratioPerFrame">1フレーム当たりに増える経験値バーの量</param>
        public void StartPerformance(int addExp, Action onLevelUp, float ratioPerFrame = 0.02f)
        {
            // レベルアップ時の更新処理追加
            this.onLevelUpAction = onLevelUp;
            // Must be above zero, because AddExpInternal divides the ratio span by it to get a
            // frame count.
            this.ratioPerFrame = ratioPerFrame;

            // 獲得経験値反映
            getExp.text = addExp.ToString().Resize(24);

            // モーダル表示
            App.layer.modal.ShowBlankModal(SkipPlaying);

            // The blank modal opened just above gets SkipPlaying as its callback; AddExp then sets
            // playing and starts the level loop.
            AddExp(addExp);
        }

        public void Hide()
        {
            // Clears the numbers and texts but does not deactivate this object or touch the bar;
            // SetUnitVO or SetWeaponVO redraws them on the next use.
            fromLevel.Reset();
            fromMaxLevel.Reset();
            toLevel.Reset();
            toMaxLevel.Reset();
            toLevelGO.SetActive(false);
            getExpLabel.text = string.Empty;
            getExp.text = string.Empty;
            nextExpLabel.text = string.Empty;
            nextExp.text = string.Empty;
            fromHp.Reset();
            fromPower.Reset();
            toHp.Reset();
            toPower.Reset();
        }

        /// <summary>
        /// レベルを設定する
        /// </summary>
        /// <param name="fromLevel">演出前のレベル</param>
        /// <param name="toLevel">演出後のレベル</param>
        private void SetLevel(int fromLevel, int toLevel, int maxLevel)
        {
            this.beforeLevel = fromLevel;
            this.afterLevel = toLevel;
            this.maxLevel = maxLevel;
        }

        /// <summary>
        /// HP・攻撃力・経験値を設定する
        /// </summary>
        /// <param name="fromHp">演出前HP</param>
        /// <param name="fromPower">演出前攻撃力</param>
        /// <param name="fromExp">演出前経験値</param>
        /// <param name="toHp">演出後HP</param>
        /// <param name="toPower">演出後攻撃力</param>
        /// <param name="toExp">演出後経験値</param>
        private void SetParams(int fromHp, int fromPower, int fromExp, int toHp, int toPower, int toExp)
        {
            this.beforeHp = fromHp;
            this.afterHp = toHp;
            this.beforePower = fromPower;
            this.afterPower = toPower;
            this.beforeExp = fromExp;
            this.afterExp = toExp;
        }

        /// <summary>
        /// Numberの設定をする
        /// </summary>
        private void SetNumber()
        {
            // 演出前の値を設定
            fromLevel.SetNum(beforeLevel, defaultColor);
            fromMaxLevel.SetNum(maxLevel, defaultColor);
            fromHp.SetNum(beforeHp, defaultColor);
            fromPower.SetNum(beforePower, defaultColor);
            fromLevel.SetActive(true);
            fromMaxLevel.SetActive(true);
            fromHp.SetActive(true);
            fromPower.SetActive(true);

            // 演出後の値（初回表示）を設定
            toLevel.SetNum(beforeLevel, defaultColor);
            // The target level starts at the old level; ShowToLevel later writes the reached level
            // and turns toLevelGO on.
            toLevel.SetActive(true);
            toMaxLevel.SetNum(maxLevel, defaultColor);
            toMaxLevel.SetActive(true);
        }

        /// <summary>
        /// 経験値演出をスキップして即終了する
        /// </summary>
        private void SkipPlaying()
        {
            // モーダルを消す
            App.layer.modal.HideBlankModal();

            // レベルアップしていない場合はトーレベルを非表示にしているため、ここで表示し直す＆Animationで再生する
            if (IsLevelup)
            {
                // Jumps straight to the reached level with its animation, the same end state
                // AddExpInternal reaches.
                ShowToLevel(afterLevel, true);
                ShowToValue(true);
            }

            // HP/Attack変更時には演出を行わず表示を変更しておく
            ShowGainValue();

            // Clearing playing ends the counter and bar loops on their next frame; NormalizeValues
            // then overwrites whatever they last drew.
            playing = false;
            NormalizeValues();
        }

        /// <summary>
        /// 経験値を増やす処理を呼ぶ
        /// </summary>
        /// <param name="addExp"></param>
        private void AddExp(int addExp)
        {
            // Set before the coroutine starts, because the child coroutines started inside it loop
            // only while this is true.
            playing = true;
            StartCoroutine(AddExpInternal(addExp));
        }

        /// <summary>
        /// 実際に経験値を増やす処理を行う
        /// </summary>
        /// <param name="addExp"></param>
        /// <returns></returns>
        private IEnumerator AddExpInternal(int addExp)
        {
            // Gained experience not yet spent on earlier levels.
            int restGetExp = addExp;

            // レベルアップしていないパターンの場合は事前に値を出す。
            if (!IsLevelup)
            {
                // With no level change, the target level and values appear at once, without
                // animation.
                ShowToLevel(beforeLevel, false);
                ShowToValue(false);
            }

            // As Is Levelから To Levelまで
            for (int level = beforeLevel; level <= afterLevel; level++)
            {
                // 特定のレベルの演出が完了したかのフラグ
                bool finished = false;

                // 経験値バーの増減をする
                int maxExp = GetMaxExp(level);

                // レベルアップに必要な経験値
                int requiredExp = level == beforeLevel ? maxExp - beforeExp : maxExp;

                // 経験値を使い切るケースか？
                int useExp = restGetExp <= requiredExp ? restGetExp : requiredExp;

                // Only the first level starts from held experience; later levels start from empty.
                // Example: at beforeLevel with maxExp 100 and beforeExp 30, requiredExp is 70 and
                // useExp is min(restGetExp, 70). With 150 gained, 70 is spent here and 80 carries
                // on to the next level.
                int startExp = level == beforeLevel ? beforeExp : 0;
                int endExp = maxExp;
                // Intermediate levels fill to maxExp, which is ratio 1 and triggers the level-up
                // in UpdateExpBar. Only the last level, or the single pass without a level change,
                // stops at afterExp.
                if (!IsLevelup || level == afterLevel)
                {
                    // レベル上昇しない or 最終レベルに達するケース
                    // 途中までしかプラスしない
                    endExp = afterExp;
                }
                float startRatio = (float)startExp / maxExp;
                float endRatio = (float)endExp / maxExp;
                // The frame count paces the counters to the bar. For example, startRatio 0.25 to
                // endRatio 1.0 at 0.02 per frame gives 0.75 / 0.02 = 37.5, which the int cast
                // truncates to 37 frames.
                int frame = (int)((endRatio - startRatio) / ratioPerFrame);

                // 獲得経験値の減りとMAXまでに必要な経験値
                StartCoroutine(UpdateGetExp(restGetExp, restGetExp - useExp, level, frame));
                // Both counters run while playing is true and are not awaited; only the bar's
                // finish callback ends the level step.
                StartCoroutine(UpdateNextExp(requiredExp, requiredExp - useExp, level, frame));

                // 経験値バーの増減
                StartCoroutine(UpdateExpBar(startRatio, endRatio, level, () => { finished = true; }));

                // 演出実行中までスリープ
                yield return null;
                // Waits at least one frame, then until UpdateExpBar reports the step done. That
                // happens on reaching endRatio, at maxLevel, or when playing is cleared.
                yield return new WaitUntil(() => finished == true);


                // 使い切った②
                getExp.text = addExp.ToString().Resize(24);

                // 経験値の減る処理
                restGetExp -= useExp;
            }

            // モーダルを消す
            App.layer.modal.HideBlankModal();

            // レベルアップしていない場合はトーレベルを非表示にしているため、ここで表示し直す＆Animationで再生する
            if (IsLevelup)
            {
                // The reached level and values are animated here only when the level changed;
                // otherwise they were already shown before the loop.
                ShowToLevel(afterLevel, true);
                ShowToValue(true);
            }

            // HP/Attack変更時には演出を行わず表示を変更しておく
            ShowGainValue();

            playing = false;
            NormalizeValues();
        }

        /// <summary>
        /// 指定した経験値の次のレベルに必要な経験値量取得
        /// </summary>
        /// <param name="level">レベル</param>
        /// <returns>次のレベルまでに必要な経験値</returns>
        private int GetMaxExp(int level)
        {
            // Stays 0 if expType was never set by SetUnitVO or SetWeaponVO.
            var exp = 0;
            switch (expType)
            {
                case ExpType.Unit:
                    exp = UnitExpMasterVO.MaxExp(level, maxLevel);
                    break;
                case ExpType.Weapon:
                    exp = WeaponExpMasterVO.MaxExp(level, maxLevel);
                    break;
            }
            return exp;
        }

        /// <summary>
        /// 獲得経験値を更新する
        /// </summary>
        /// <param name="restGetExp">未消化のExp</param>
        /// <param name="endExp">消化しきった</param>
        /// <param name="level">レベル</param>
        /// <returns></returns>
        private IEnumerator UpdateGetExp(int restGetExp, int endExp, int level, int frame)
        {
            int currentExp = restGetExp;
            // The span is spread over the frame count, and one more is taken off each frame. For
            // example, 150 down to 80 over 37 frames gives 70 / 37 = 1, so the counter drops by 2
            // per frame; with frame 0 the fallback of 1 also gives 2 per frame.
            int numPerFrame = (frame == 0) ? 1 : (currentExp - endExp) / frame;
            while (playing)
            {
                // 獲得経験値の更新
                getExp.text = currentExp.ToString().Resize(24);

                currentExp -= (numPerFrame + 1);
                yield return null;

                // The clamp runs after the yield, so the next pass displays 0; the loop itself
                // keeps running until playing is cleared.
                if (currentExp <= 0)
                {
                    currentExp = 0;
                }
            }
        }

        /// <summary>
        /// 次のレベルまでの必要な経験値を更新する
        /// </summary>
        /// <param name="requiredExp">次のレベルまでに必要な経験値</param>
        /// <param name="endExp">最終的に減らした経験値</param>
        /// <param name="level">レベル</param>
        /// <returns></returns>
        private IEnumerator UpdateNextExp(int requiredExp, int endExp, int level, int frame)
        {
            int currentExp = requiredExp;
            int numPerFrame = (frame == 0) ? 1 : (currentExp - endExp) / frame;
            while (playing)
            {
                // 次の力の覚醒までにたまる経験値の更新
                nextExpLabel.text = UnitUtil.GetNextExpLabelText(level + 1);
                // The label is refreshed every frame with level + 1, the level this step is
                // working toward.
                nextExp.text = currentExp.ToString();

                currentExp -= (numPerFrame + 1);
                yield return null;

                if (currentExp <= 0)
                {
                    currentExp = 0;
                }
            }
        }

        /// <summary>
        /// 経験値バーを更新する
        /// </summary>
        /// <param name="startRatio">開始時の経験値バーの割合</param>
        /// <param name="endRatio">終了時の経験値バーの割合</param>
        /// <param name="level">レベル</param>
        /// <param name="onFinish">更新処理終了時のコールバック</param>
        /// <returns></returns>
        private IEnumerator UpdateExpBar(float startRatio, float endRatio, int level, Action onFinish)
        {
            // レベルMaxの場合は経験値バーを動かさないでRETURN
            if (level == maxLevel)
            {
                // At the level cap the bar is left empty and the step ends at once. onFinish runs
                // before the first yield, so it runs inside the StartCoroutine call.
                onFinish();
                expBar.fillAmount = 0;
                yield break;
            }

            float currentStartRatio = startRatio;
            while (playing)
            {
                // Checked before drawing, so the last drawn frame can fall short of endRatio; the
                // bar's final value comes from SetExpSlider in NormalizeValues.
                if (currentStartRatio >= endRatio)
                {
                    // endRatioが1に達した時
                    if (endRatio == 1f)
                    {
                        // Only a step that fills to ratio 1 counts as a level-up: the target level
                        // shows level + 1 with its animation, and the caller's callback runs once
                        // for that level.
                        ShowToLevel(level + 1, true);
                        onLevelUpAction();
                    }
                    break;
                }
                expBar.fillAmount = currentStartRatio;

                currentStartRatio += ratioPerFrame;
                yield return null;
            }
            onFinish();
        }

        /// <summary>
        /// トーレベルを表示する
        /// </summary>
        /// <param name="level"></param>
        private void ShowToLevel(int level, bool motion)
        {
            // The level number switches to the emphasis color once it reaches maxLevel.
            toLevel.SetNum(level, level < maxLevel ? defaultColor : emphaziseColor);
            toMaxLevel.SetNum(maxLevel, defaultColor);
            toLevelGO.SetActive(true);

            // motionがある場合はanimatorを手動で動かす
            if (motion)
            {
                var animator = toLevelGO.GetComponent<Animator>();
                // Animator.Play with normalized time 0 restarts the Start state on layer 0 even
                // when it is already playing.
                animator.Play("Start", 0, 0);
            }
        }

        /// <summary>
        /// 演出後のHP・攻撃力を表示する
        /// </summary>
        /// <param name="motion">モーションの有無</param>
        private void ShowToValue(bool motion)
        {
            // Values use the default color here; ShowGainValue recolors any that rose.
            toHp.SetActive(true);
            toPower.SetActive(true);

            toHp.SetNum(afterHp, defaultColor);
            toPower.SetNum(afterPower, defaultColor);
        }
        
        /// <summary>
        /// HP・攻撃力が上がった場合は強調色で表示する
        /// </summary>
        private void ShowGainValue()
        {
            // Emphasis is used only for a strict rise; equal or lower values keep the default
            // color.
            toHp.SetNum(afterHp, afterHp > beforeHp ? emphaziseColor : defaultColor);
            toPower.SetNum(afterPower, afterPower > beforePower ? emphaziseColor : defaultColor);
            
            toHp.SetActive(true);
            toPower.SetActive(true);
        }

        /// <summary>
        /// 経験値演出が終了後の状態を設定する
        /// </summary>
        private void NormalizeValues()
        {
            var maxExp = GetMaxExp(afterLevel);

            getExpLabel.text = string.Empty;
            getExp.text = string.Empty;
            // At the level cap the label is cleared and the count shows 0. Otherwise the count is
            // the reached level's requirement minus afterExp, for example 120 - 45 = 75.
            if (afterLevel == maxLevel)
            {
                nextExpLabel.text = string.Empty;
                nextExp.text = "0";
            }
            else
            {
                nextExpLabel.text = UnitUtil.GetNextExpLabelText(afterLevel + 1);
                nextExp.text = (maxExp - afterExp).ToString();
            }
            SetExpSlider();
        }

        /// <summary>
        /// 経験値スライダーの数値をセットする
        /// </summary>
        private void SetExpSlider()
        {
            // The final bar comes from the unit or weapon helper; with expType unset, neither case
            // runs and the bar is left as it is.
            switch (expType)
            {
                case ExpType.Unit:
                    UnitUtil.SetExpSlider(expBar, afterLevel, maxLevel, afterExp);
                    break;
                case ExpType.Weapon:
                    WeaponUtil.SetExpSlider(expBar, afterLevel, maxLevel, afterExp);
                    break;
            }            
        }
    }
}
