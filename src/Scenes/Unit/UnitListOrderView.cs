/*
 * Shows one order button that toggles between ascending and descending. The button visible while
 * the order is Asc sets Desc, and the other sets Asc. Each click updates the shared conditionInfo,
 * passes it to onClick, and swaps which button is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using System;

namespace Scenes.Unit
{
    public class UnitListOrderView : BaseScript
    {
        [SerializeField] Button ascButton = null;
        [SerializeField] Button descButton = null;

        Action<UnitListConditionInfo> onClick = null;
        UnitListConditionInfo conditionInfo;

        public void Init(Action<UnitListConditionInfo> onClick, UnitListConditionInfo conditionInfo)
        {
            this.onClick = onClick;
            this.conditionInfo = conditionInfo;

            SetButtonListener(ascButton, OrderType.Desc);
            SetButtonListener(descButton, OrderType.Asc);

            SetButtonsVisibility();
        }

        void SetButtonListener(Button button, OrderType orderType)
        {
            button.SetListener(() =>
            {
                conditionInfo.orderType = orderType;
                onClick(conditionInfo);

                SetButtonsVisibility();
            });
        }

        /// <summary>
        /// Only Asc and Desc change visibility; any other order value leaves both buttons as they
        /// were.
        /// </summary>
        void SetButtonsVisibility()
        {
            switch (conditionInfo.orderType)
            {
                case OrderType.Asc:
                    ascButton.gameObject.SetActive(true);
                    descButton.gameObject.SetActive(false);
                    break;
                case OrderType.Desc:
                    ascButton.gameObject.SetActive(false);
                    descButton.gameObject.SetActive(true);
                    break;
            }
        }
    }
}
