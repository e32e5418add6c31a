/*
 * Shows one payment history row: product name with its yen price in parentheses, and the
 * completion time string as received.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Shared.Modal
{
    public class PaymantHistoryCell : TableViewCell<PaymentHistoryVO>
    {
        [SerializeField]
        private Text product_name;

        [SerializeField]
        private Text time;

        public override void UpdateContent(PaymentHistoryVO vo)
        {
            product_name.text = string.Format("{0}(￥{1})", vo.name, vo.price);
            time.text = vo.complete_at;
        }
    }
}
