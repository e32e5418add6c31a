/*
 * Binds filter buttons to the shared condition flags. Init pairs the i-th button with the i-th
 * flag and sets its check mark to match. Each click toggles the mark and the flag in place, then
 * passes the same condition object to the select callback. attrButtons needs at least as many
 * buttons as there are flags.
 */
using System;
using System.Collections.Generic;
using Core;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Item
{
    public class ItemListFilterView : BaseScript
    {
        [SerializeField] List<Button> attrButtons;

        // テーブルを更新する処理
        Action<ItemListConditionInfo> onClickSelect;

        ItemListConditionInfo conditionInfo;

        public void Init(Action<ItemListConditionInfo> onClickSelect, ItemListConditionInfo conditionInfo)
        {
            this.onClickSelect = onClickSelect;
            this.conditionInfo = conditionInfo;

            for (var i = 0; i < this.conditionInfo.attrTypes.Count; i++)
            {
                var index = i;
                SetButtonListener(attrButtons[i], conditionInfo.attrTypes, index);
                SetButtonStatus(attrButtons[i], conditionInfo.attrTypes[i]);
            }
        }

        void SetButtonListener(Button button, List<bool> array, int index)
        {
            button.SetListener(() =>
                {
                    // ボタン : Activeなし = onの時はチェックマークを非表示にする
                    var check = button.gameObject.FindDeep<Image>("CheckOn");
                    // The mark gets the negated old value, which is the new flag value written
                    // next, so the mark and the flag stay in step.
                    check.SetActive(!array[index]);

                    // データセットの更新
                    array[index] = !array[index];

                    // 更新処理
                    onClickSelect(conditionInfo);
                }
            );
        }
        
        void SetButtonStatus(Button button, bool status)
        {
            var check = button.gameObject.FindDeep<Image>("CheckOn");
            check.SetActive(status);
        }
    }
}
