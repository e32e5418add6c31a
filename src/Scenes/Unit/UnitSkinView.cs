/*
 * Lets the player choose a unit's skin. UnitSkinView clones a template toggle once for each avatar
 * of the unit inside a ToggleGroup, and preselects the current avatar. Tapping a toggle only
 * previews its illustration in the scene and enables the confirm button. Confirming sends the
 * chosen code to the unit proxy. On success, the returned avatar is written into the unit, the
 * scene and its cache are refreshed, and every toggle's selected marker is updated.
 * UnitSkinToggleButtonView shows an avatar's name and illustration, and shows its marker when its
 * code matches the unit's current avatar.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
    public class UnitSkinToggleButtonView : BaseScript
    {
        [SerializeField] private GameObject nameGroup;
        [SerializeField] private Text avatarName;
        [SerializeField] private Image selected;
        [SerializeField] private GameObject charIllustrationParent;

        /// <summary>
        /// Read by UnitSkinView when this toggle is tapped, to learn which avatar was picked.
        /// </summary>
        [HideInInspector]
        public AvatarVO avatarVO;

        private UnitVO unitVO;
        public void Init(UnitVO unitVO, AvatarVO avatar, GameObject illustrationPrefab, System.Action<UnitSkinToggleButtonView> onClick)
        {
            this.unitVO = unitVO;
            this.avatarVO = avatar;
            this.avatarName.text = avatarVO.name;
            nameGroup.SetActive(true);
            // The illustration is instantiated under its parent, gets an IllustrationView with no
            // face shown, and is raised 80 units.
            var illustration = charIllustrationParent.AddPrefab(illustrationPrefab);
            var illustrationView = illustration.AddComponent<Shared.IllustrationView>();
            illustrationView.Init();
            illustrationView.ShowFace(Shared.IllustrationView.FaceType.None);
            illustration.transform.localPosition = new Vector3(0, 80f, 0f);
            var toggle = GetComponent<Toggle>();
            // The toggle's value argument is ignored; the callback always receives this view.
            toggle.SetListener(_ =>
            {
                onClick(this);
            });
            // Compares avatar codes rather than objects; UpdateUnitVO repeats this check after the
            // skin changes.
            selected.SetActive(this.unitVO.avatar.code == avatarVO.code);

            SetActive(true);
        }

        public void UpdateUnitVO(UnitVO unitVO)
        {
            this.unitVO = unitVO;
            selected.SetActive(this.unitVO.avatar.code == avatarVO.code);
        }
    }

    public class UnitSkinView : BaseScript
    {
        [SerializeField] private ToggleGroup skinIconParent;
        [SerializeField] private UnitSkinToggleButtonView skinIcon;
        [SerializeField] private Button selectSkinButton;

        private UnitScene unitScene;
        private UnitVO unitVO;
        private SceneAssets assets;
        private AvatarVO selectedAvatarVO;
        /// <summary>
        /// Filled by ShowSkinIcons and emptied by Init, which destroys the old icons first so
        /// repeated Init calls do not stack them.
        /// </summary>
        private List<UnitSkinToggleButtonView> skins = new List<UnitSkinToggleButtonView>();

        public void Init(UnitScene unitScene, UnitShowSkinResVO vo, SceneAssets assets)
        {
            this.unitScene = unitScene;
            this.unitVO = vo.unit;
            this.assets = assets;
            selectSkinButton.SetListener(OnClickSelectSkinButton);
            // Stays disabled until a toggle is tapped.
            selectSkinButton.SetInteractable(false);

            foreach(var skin in skins)
            {
                Destroy(skin.gameObject);
            }
            skins.Clear();
            ShowSkinIcons();
        }

        void ShowSkinIcons()
        {
            // The content is sized so that each icon gets its width plus 10 spacing; for example,
            // a 200-wide template and 3 avatars give (200+10)*3 = 630.
            var width = ((skinIcon.gameObject.GetRectTransform().sizeDelta.x + 10f ) * unitVO.avatars.Count);
            skinIconParent.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 400);
            for (var i = 0; i < unitVO.avatars.Count; i++)
            {
                var obj = Instantiate(skinIcon);
                obj.transform.SetParent(skinIconParent.transform, false);
                skins.Add(obj);

                var toggle = obj.GetComponent<Toggle>();
                toggle.group = skinIconParent;

                var avatar = unitVO.avatars[i];
                // The current avatar's toggle is switched on and seeds selectedAvatarVO, so
                // confirming without a change sends nothing.
                if (avatar.code == unitVO.avatar.code)
                {
                    toggle.isOn = true;
                    selectedAvatarVO = avatar;
                }

                var illustration = assets.Find<GameObject>(UnitVO.IllustrationPath(avatar.code));
                obj.Init(unitVO, avatar, illustration, OnClickUnitSkinToggleButton);
            }
        }

        void OnClickUnitSkinToggleButton(UnitSkinToggleButtonView toggle)
        {
            // Only previews the chosen skin; nothing is saved until the select button is pressed.
            unitScene.cri.Play(1);
            this.selectedAvatarVO = toggle.avatarVO;
            unitScene.UpdateCharIllustration(UnitVO.IllustrationPath(toggle.avatarVO.code));
            selectSkinButton.SetInteractable(true);
        }

        void OnClickSelectSkinButton()
        {
            // Choosing the avatar the unit already wears makes no request.
            if(selectedAvatarVO.code == unitVO.avatar.code)
            {
                return;
            }
            // Swiping is blocked while the request is pending and turned back on in the success
            // handler.
            unitScene.canSwipe = false;
            App.proxy.unit.UpdateSelectedSkin(unitVO.id, selectedAvatarVO.code).Done(vo =>
            {
                App.layer.modal.ShowSuccessMessage("外装を変更しました");
                // The avatar returned by the server replaces both the pending selection and the
                // unit's avatar.
                selectedAvatarVO = vo;
                unitVO.avatar = vo;
                unitScene.UpdateLeftContentUnitVO(unitVO);
                //キャッシュにも反映
                unitScene.UpdateAllUnitVOs(UnitScene.StateType.None);
                // Each toggle is re-checked against the updated unit, so only the new skin shows
                // its marker.
                foreach(var skinObj in skins)
                {
                    skinObj.UpdateUnitVO(this.unitVO);
                }
                unitScene.canSwipe = true;

            }).Catch(BaseScene.ShowError);
        }
    }

}
