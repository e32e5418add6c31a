using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    /// <summary>
    /// Stamp edit: the set stamps in rows of five. The first tap picks a stamp, a tap on another
    /// swaps the two through the scene, and a second tap on the picked one lets it go.
    /// </summary>
    public class StampEditView : BaseScript
    {
        [SerializeField] GreetingStampListParentView stampListView;
        [SerializeField] Image selectedStampIcon;

        StampsVO stampsVO;
        SceneAssets assets;
        StampVO selectedStamp;

        public void Init(StampsVO stampsVO, SceneAssets assets)
        {
            this.stampsVO = stampsVO;
            this.assets = assets;
            Unselect();
            stampListView.Init(stampsVO.stamps, assets, OnClickStamp);
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        void OnClickStamp(StampVO stamp)
        {
            if (selectedStamp == null)
            {
                selectedStamp = stamp;
                selectedStampIcon.sprite = assets.Find<Sprite>(stamp.path);
                selectedStampIcon.SetActive(true);
            }
            else if (selectedStamp.id == stamp.id)
            {
                Unselect();
            }
            else
            {
                scene.SwapStamp(selectedStamp.id, stamp.id, vo =>
                {
                    // stampsVO is the scene's own object, so the scene sees the new order too.
                    stampsVO.stamps = vo.stamps;
                    Init(stampsVO, assets);
                });
            }
        }

        void Unselect()
        {
            selectedStamp = null;
            selectedStampIcon.SetActive(false);
        }

        private ProfileScene scene { get { return GetComponentInParent<ProfileScene>(); } }
    }
}
