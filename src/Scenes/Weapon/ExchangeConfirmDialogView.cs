/*
 * Asks the player to confirm exchanging the selected weapons for currency. Init sets the two
 * buttons. SetCurrency stores the current gold, silver and bronze and shows them as the "before"
 * amounts. Open draws the selected list and the count text, computes each "after" amount as the
 * stored amount plus the weapons' summed exchange values, sets the rarity caution, and then shows
 * the dialog. SetCurrency must run before Open, because Open adds to the stored fields, and these
 * stay 0 until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Core;
using Core.VO;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Scenes.Weapon
{
    public class ExchangeConfirmDialogView : BaseScript
    {
        /// <summary>
        /// リスト描画用コンポーネント
        /// </summary>
        [SerializeField]
        private SelectedWeaponListView listParentView;

        /// <summary>
        /// 選択された武器個数の表示テキスト
        /// </summary>
        [SerializeField]
        private Text selectedWeaponNumText;

        /// <summary>
        /// 変更前骨董品の数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeBronze;

        /// <summary>
        /// 変更前銀貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeSilver;

        /// <summary>
        /// 変更前金貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeGold;

        /// <summary>
        /// 変更後骨董品の数
        /// </summary>
        [SerializeField]
        private Shared.Number afterBronze;

        /// <summary>
        /// 変更後銀貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number afterSilver;

        /// <summary>
        /// 変更後金貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number afterGold;

        /// <summary>
        /// レアリティ3以上を交換時、警告テキスト
        /// </summary>
        [SerializeField]
        private Text exchangeCautionText;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button confirmButton;

        /// <summary>
        /// カラム数
        /// </summary>
        const int ColNum = 6;

        /// <summary>
        /// 変更前骨董品の数
        /// </summary>
        private int bronze;

        /// <summary>
        /// 変更前銀貨の枚数
        /// </summary>
        private int silver;

        /// <summary>
        /// 変更前金貨の枚数
        /// </summary>
        private int gold;


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="OnClickConfirmButton"></param>
        public void Init(UnityEngine.Events.UnityAction OnClickConfirmButton)
        {
            // Back only hides the dialog, and the confirm action is not invoked.
            backButton.SetListener(() =>
            {
                // 非表示にする
                SetActive(false);
            });
            // Confirm runs the caller's action as given, so closing the dialog after confirming is
            // left to that action.
            confirmButton.SetListener(OnClickConfirmButton);
        }

        /// <summary>
        /// 現在の通貨を表示するための情報を設定する
        /// </summary>
        public void SetCurrency(int gold, int silver, int bronze)
        {
            // The amounts are kept for Open, which adds the exchange totals to them without asking
            // for the currency again.
            this.bronze = bronze;
            this.silver = silver;
            this.gold = gold;

            beforeBronze.SetNum(bronze);
            beforeSilver.SetNum(silver);
            beforeGold.SetNum(gold);
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Open(List<WeaponVO> weaponVOs, SceneAssets assets)
        {
            // 選択した武器リストを作る
            listParentView.Init(weaponVOs, ColNum, assets);
            // The list takes its display condition from the app-wide
            // weaponCombineSourceListConditionInfo, so it follows whatever is stored there.
            listParentView.Show(App.core.weaponCombineSourceListConditionInfo, true);

            // 選択武器描画
            selectedWeaponNumText.text = "選択した武器" + weaponVOs.Count() + "個を交換します。";

            // 変更後の通貨数を描画する
            afterBronze.SetNum(weaponVOs.Select(weaponVO => weaponVO.exchange_bronze).Sum() + bronze);
            // Each after amount is the stored amount plus the sum over the selected weapons. For
            // example, weapons worth 5 and 3 silver with 10 silver held give 18. An empty list
            // shows the before amount unchanged.
            afterSilver.SetNum(weaponVOs.Select(weaponVO => weaponVO.exchange_silver).Sum() + silver);
            afterGold.SetNum(weaponVOs.Select(weaponVO => weaponVO.exchange_gold).Sum() + gold);

            // レアリティ3以上の武器が含まれていたら、警告を出す
            if (weaponVOs.Count(weaponVO => weaponVO.rarity_type >= 3) > 0)
            {
                // A single weapon with rarity_type 3 or above is enough to show the caution. For
                // example, rarities 1, 2 and 3 together show it.
                exchangeCautionText.SetActive(true);
            }
            else
            {
                // The caution is hidden explicitly so that one shown by an earlier Open does not
                // stay visible when the dialog is reused.
                exchangeCautionText.SetActive(false);
            }

            // 自身の表示処理
            SetActive(true);
        }

    }
}
