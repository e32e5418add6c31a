/*
 * One buff or debuff icon in battle. Either Init overload takes its texture from BuffIconAsset,
 * works out the remaining turns and stores the click callback, which the button set up in Start
 * calls with this icon. Init returns the icon so calls can be chained. selected shows or hides the
 * frame.
 */
using System;
using Core.Battle.Message;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BuffIcon : MonoBehaviour
    {
        [SerializeField]
        Button button;
        [SerializeField]
        RawImage icon;
        [SerializeField]
        Text valid_until;
        [SerializeField]
        Image selectedFrame;

        /// <summary>
        /// May be null; the button handler checks before calling it.
        /// </summary>
        Action<BuffIcon> onClick;

        public BuffInfo buff { get; private set; }
        /// <summary>
        /// Each Init overload sets only one of buff and debuff.
        /// </summary>
        public DebuffInfo debuff { get; private set; }

        /// <summary>
        /// BATTLE_SCENE/current_turnから計算されるシーン表示上の効果ターン数
        /// </summary>
        public int validUntil { get; private set; }

        public Texture iconTex { get { return icon.texture; } }

        public bool selected
        {
            // Reads the frame's own active flag, not whether it is visible in the hierarchy.
            get { return selectedFrame.gameObject.activeSelf; }
            set
            {
                if (value) {
                    selectedFrame.SetActive(true);
                } else {
                    selectedFrame.SetActive(false);
                }
            }
        }

        void Start()
        {
            button.SetListener(() => {
                if (onClick != null) {
                    onClick(this);
                }
            });
        }

        public BuffIcon Init(BuffIconAsset asset, BuffInfo buff, int currentTurn, Action<BuffIcon> onClick)
        {
            this.onClick = onClick;

            this.buff = buff;
            icon.texture = asset.GetBuffIcon(buff);
            // The +1 counts the current turn: valid_until 5 at turn 5 gives 1, and at turn 3 gives
            // 3.
            validUntil = buff.valid_until - currentTurn + 1;
            valid_until.text = validUntil.ToString();

            return this;
        }

        public BuffIcon Init(BuffIconAsset asset, DebuffInfo debuff, int currentTurn, Action<BuffIcon> onClick)
        {
            this.onClick = onClick;

            this.debuff = debuff;
            icon.texture = asset.GetDebuffIcon(debuff);
            validUntil = debuff.valid_until - currentTurn + 1;
            valid_until.text = validUntil.ToString();

            return this;
        }
    }
}
