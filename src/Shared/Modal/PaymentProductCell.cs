/*
 * One purchasable package row whose button is disabled when overageFlg is false (no guardian
 * consent) and the package would push this month's total over 10000 yen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Shared.Modal
{
    public class PaymentProductCell : BaseScript
    {

        [SerializeField]
        private Button button;
        [SerializeField]
        private Text productName;
        [SerializeField]
        private Text price;
        private PackageMasterVO vo;
        public void Init(PackageMasterVO vo, Action<PackageMasterVO> onSelect, bool overageFlg, int monthlyPrice)
        {
            // Stored before SetAgeVerificationRes, which reads vo.price.
            this.vo = vo;

            productName.text = vo.name;
            price.text = string.Format("￥{0}", vo.price);

            SetAgeVerificationRes(overageFlg, monthlyPrice);

            //選択時
            button.SetListener(() => onSelect(vo));
        }

        //ユーザーの保護者状態によって、購入可能かを返す
        public void SetAgeVerificationRes(bool overageFlg, int monthlyPrice)
        {
            //選択できなくする条件は保護者同意なし、今月の購入合計額
            if (!overageFlg && monthlyPrice + vo.price > 10000)
            {
                // Exactly 10000 is allowed: 9000 spent plus a 1000 package passes, while a 1200
                // package (10200) disables the button.
                button.SetInteractable(false);
            }
            else
            {
                button.SetInteractable(true);
            }
        }

    }

}
