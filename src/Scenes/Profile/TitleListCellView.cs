using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Profile
{
    /// <summary>
    /// One title: its icon, a mark when it is the title in use, and a focus frame when it is the
    /// picked one.
    /// </summary>
    public class TitleListCellView : BaseScript
    {
        [SerializeField] Image icon;
        [SerializeField] Button button;
        [SerializeField] GameObject current;
        [SerializeField] GameObject focus;

        [HideInInspector] public TitleVO vo;

        UnityAction<TitleListCellView> onClick;

        public void Init(UnityAction<TitleListCellView> onClick)
        {
            this.onClick = onClick;
            // TitleListParentView may be given no click callback.
            button.SetListener(() =>
            {
                if (this.onClick != null)
                {
                    this.onClick(this);
                }
            });
        }

        public void SetData(TitleVO vo, Sprite sprite, int currentId, int selectedId)
        {
            this.vo = vo;
            icon.sprite = sprite;
            current.SetActive(vo.id == currentId);
            if (vo.id == selectedId)
            {
                Focus();
            }
            else
            {
                Unfocus();
            }
        }

        public void Focus()
        {
            focus.SetActive(true);
        }

        public void Unfocus()
        {
            focus.SetActive(false);
        }
    }
}
