/*
 * Shows a reward dialog. Show adds one reward cell from the prefab, sets the name-and-count text,
 * activates the view and starts the opening animation. Only after that animation ends does the
 * modal get a click listener; a click hides the view and then runs the stored close callback.
 */
using System;
using System.Collections;
using Core;
using Core.VO;
using Scenes;
using Shared;
using UnityEngine;
using UnityEngine.UI;

public class ClearRewardDialogView : BaseScript
{
    [SerializeField] Button modal;
    [SerializeField] RewardCellView rewardCellViewPrefab;
    [SerializeField] GameObject cellBase;
    [SerializeField] Text nameWithNum;

    Action onClose;

    public void Show(RewardVO vo, SceneAssets clearRewardIconAssets, Action onClose = null)
    {
        var cell = cellBase.AddPrefab<RewardCellView>(rewardCellViewPrefab.gameObject);
        cell.Init(vo, clearRewardIconAssets.Find<Sprite>(vo.icon_path));
        cell.Show();
        
        nameWithNum.text = vo.GetNameWithNum();


        this.onClose = onClose;
        SetActive(true);
        StartCoroutine(ShowInternal());
    }

    IEnumerator ShowInternal()
    {
        Animator anim = GetComponent<Animator>();
        anim.Play("Start", 0);
        yield return null;
        yield return new WaitForAnimation(anim, 0, 1f);

        // The listener is bound only after the animation ends, so taps during the opening cannot
        // close the dialog.
        modal.SetListener(() => { Hide(); });
    }
    
    void Hide()
    {
        SetActive(false);

        if (onClose != null)
        {
            onClose();
        }
    }
}
