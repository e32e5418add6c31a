/*
 * Shows the completion dialog after an exchange. It fills the message with the weapon count and
 * takes the before and after currency amounts straight from the result object rather than
 * computing them here. Its OK button hides the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared.Modal;
using Shared;

namespace Scenes.Weapon
{
    /// <summary>
    /// 交換完了ダイアログ表示用のView
    /// </summary>
    public class ExchangeResultDialogView : BaseScript
    {
        /// <summary>
        /// These fields are filled from resVO as reported, not by summing weapon exchange values
        /// the way the confirm and detail views do.
        /// </summary>
        [SerializeField]
        Shared.Number beforeBronze;

        [SerializeField]
        Shared.Number beforeSilver;

        [SerializeField]
        Shared.Number beforeGold;

        [SerializeField]
        Shared.Number afterBronze;

        [SerializeField]
        Shared.Number afterSilver;

        [SerializeField]
        Shared.Number afterGold;

        /// <summary>
        /// Receives the message built in Init from the exchanged weapon count.
        /// </summary>
        [SerializeField]
        Text context;

        [SerializeField]
        Button okButton;

        /// <summary>
        /// 交換完了ダイアログの初期化
        /// </summary>
        /// <param name="resVO"></param>
        /// <param name="weaponCount"></param>
        public void Init(WeaponExchangeResVO resVO, int weaponCount)
        {
            // 通知メッセージ
            context.text = "武器を" + weaponCount + "個、交換しました。";

            // 変更前骨董品の枚数
            beforeBronze.SetNum(resVO.before_currency.bronze);

            // 変更前銀貨の枚数
            beforeSilver.SetNum(resVO.before_currency.silver);

            // 変更前金貨の総数枚数
            beforeGold.SetNum(resVO.before_currency.gold);

            // 変更後骨董品の枚数
            afterBronze.SetNum(resVO.after_currency.bronze);

            // 変更後銀貨の枚数
            afterSilver.SetNum(resVO.after_currency.silver);

            // 変更後金貨の総数枚数
            afterGold.SetNum(resVO.after_currency.gold);

            // OKボタンの処理
            okButton.SetListener(() =>
            {
                // Closing only hides the dialog, and no other step runs here.
                SetActive(false);
            });
        }

    }
}
