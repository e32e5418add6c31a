/*
 * Shows a dialog with a custom's name, its status gains and the conditions attached to it. Init
 * must run first: it stores the scene and wires the backdrop and cancel buttons to Hide. Show then
 * fills the name, notice, status view and condition slots before activating the dialog. Hide sets
 * the scene's canSwipe flag back to true as it closes the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Core;
using Shared;

namespace Scenes.Unit
{
    public class UnitCustomConditionDialogView : BaseScript
    {
        [SerializeField] Text customName;
        [SerializeField] Text notice;
        [SerializeField] UnitCustomStatusView statusView;
        [SerializeField] GameObject conditionGroup;
        [SerializeField] List<UnitCustomConditionView> conditions;
        [SerializeField] Button modal;
        [SerializeField] Button cancelButton;

        UnitScene scene;

        public void Init(UnitScene scene)
        {
            this.scene = scene;
            // The group starts hidden and SetConditons shows it only when at least one condition
            // exists.
            conditionGroup.SetActive(false);
            conditions.ForEach(view => view.Hide());
            modal.SetListener(Hide);
            cancelButton.SetListener(Hide);
        }

        public void Show(UnitCustomMasterVO vo, SceneAssets assets)
        {
            customName.text = vo.name;
            // The notice appears only while has_custom is false.
            if (vo.has_custom) notice.SetActive(false);
            else notice.SetActive(true);
            statusView.Init(vo, assets);
            SetConditons(vo.conditions);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            scene.canSwipe = true;
            gameObject.SetActive(false);
        }

        private void SetConditons(List<CustomConditionVO> conditonVOs)
        {
            // Condition VOs map to the fixed slots by index. With 2 VOs and 4 slots, slots 0 and 1
            // show and slots 2 and 3 hide; VOs past the last slot are not shown.
            conditionGroup.SetActive(conditonVOs.Count > 0);
            for (int i = 0; i < conditions.Count; i++)
            {
                if (conditonVOs.Count > i)
                {
                    conditions[i].Show(conditonVOs[i]);
                }
                else
                {
                    conditions[i].Hide();
                }
            }
        }
    }
}
