/*
 * A player summary button that shows the title icon, name, rank and rank experience from the
 * player model, and shrinks slightly while pressed. Toggle greys out or restores the button and
 * all child images and texts, keeping each one's alpha.
 */
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core;

/// <summary>
/// プレイヤー情報の表示
/// </summary>
public class PlayerInfoView : Core.BaseScript, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Image     Title;
    [SerializeField] private Text      playerName;
    [SerializeField] private Number    playerRank;
    [SerializeField] private Image     expBar;
    [SerializeField] private Text      expText;


    public void Init(UnityAction onClick)
    {
        // Requires a Button on the same object; onClick becomes its click handler.
        var btn = GetComponent<Button>();
        btn.SetListener(onClick);

        Title.color = Color.white;
    }

    /// <summary>
    /// プレイヤー情報を元に画面情報を更新する
    /// </summary>
    /// <param name="titleSprite">称号アイコン</param>
    public void SetInfo(Sprite titleSprite)
    {
        // 称号アイコン
        Title.sprite = titleSprite;
        Color c= Title.color;
        // Only alpha is forced to 1, so any RGB that Toggle set stays.
        c.a = 1f;
        Title.color = c;

        // プレイヤー名
        playerName.text = App.core.player.name;

        // ランク
        playerRank.SetNum(App.core.player.rank.rank);

        // 経験値
        if (App.core.player.rank.next_exp == 0)
        {
            // A next_exp of 0 shows an empty bar and a dash placeholder, and skips the division
            // below.
            expBar.fillAmount = 0f;
            expText.text      = "----/----";
        }
        else
        {
            // The fill is exp over next_exp, for example 40 of 160 gives 0.25; the text comes from
            // the rank's Exp string.
            expBar.fillAmount = (float) App.core.player.rank.exp / (float)App.core.player.rank.next_exp;
            expText.text      = App.core.player.rank.Exp;
        }
    }

    // 押下中は縮小表示する
    public void OnPointerDown(PointerEventData e)
    {
        // Scaled to 96% on press and restored to full size on release.
        this.transform.localScale = new Vector3(0.96f, 0.96f, 0.96f);
    }

    public void OnPointerUp(PointerEventData e)
    {
        this.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// オンオフ切り替え
    /// </summary>
    /// <param name="enable"></param>
    public void Toggle(bool enable)
    {
        if (enable)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    private void Deactivate()
    {
        // ボタン非活性
        var btn = GetComponent<Button>();
        btn.SetInteractable(false);

        // Image
        var images = GetComponentsInChildren<Image>(true);
        foreach (var image in images)
        {
            // GetComponentsInChildren with true includes inactive children and this object itself;
            // RGB becomes 0.5 grey and alpha is kept.
            image.color = new Color(0.5f, 0.5f, 0.5f, image.color.a);
        }

        // Text
        var texts = GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            text.color = new Color(0.5f, 0.5f, 0.5f, text.color.a);
        }
    }


    private void Activate()
    {
        // ボタン活性
        var btn = GetComponent<Button>();
        btn.SetInteractable(true);

        // Image
        var images = GetComponentsInChildren<Image>(true);
        foreach (var image in images)
        {
            // Every child's RGB is set to white, so a child tinted any other color comes back
            // white.
            image.color = new Color(1f, 1f, 1f, image.color.a);
        }

        // Text
        var texts = GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            text.color = new Color(1f, 1f, 1f, text.color.a);
        }
    }
}
