using Core;
using Core.VO;
using Jalriren.Cri;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    /// <summary>
    /// Title change: the player's titles in a list, the picked one shown on top, and a decide
    /// button that changes the title through the scene.
    /// </summary>
    public class TitleChangeView : BaseScript
    {
        [SerializeField] TitleListParentView titleListView;
        [SerializeField] Image selectedTitleIcon;
        [SerializeField] Text selectedTitleName;
        [SerializeField] Button decideButton;

        TitlesVO titlesVO;
        SceneAssets assets;
        CriAtomSource cri;
        TitleVO selectedTitle;

        public void Init(TitlesVO titlesVO, SceneAssets assets, CriAtomSource cri)
        {
            this.titlesVO = titlesVO;
            this.assets = assets;
            this.cri = cri;
            // The title in use is picked at first, so decide starts disabled.
            selectedTitle = titlesVO.title;
            titleListView.Init(titlesVO.titles, assets, OnClickCell);
            decideButton.SetListener(OnClickDecide);
        }

        public void Show()
        {
            SetActive(true);
            ShowSelected(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        void OnClickCell(TitleListCellView cell)
        {
            cri.Play((int)CriConsts.SeSystem.Select);
            selectedTitle = cell.vo;
            ShowSelected(false);
        }

        void ShowSelected(bool scrollTop)
        {
            selectedTitleIcon.sprite = assets.Find<Sprite>(selectedTitle.icon_path);
            selectedTitleName.text = selectedTitle.name;
            decideButton.SetInteractable(selectedTitle.id != titlesVO.title.id);
            titleListView.Show(scrollTop, titlesVO.title.id, selectedTitle.id);
        }

        void OnClickDecide()
        {
            cri.Play((int)CriConsts.SeSystem.Decide);
            // The scene hides this view once the server accepts the change.
            scene.ChangeTitle(selectedTitle, assets.Find<Sprite>(selectedTitle.icon_path));
        }

        private ProfileScene scene { get { return GetComponentInParent<ProfileScene>(); } }
    }
}
