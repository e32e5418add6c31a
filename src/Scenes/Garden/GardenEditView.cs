/*
 * The garden edit screen. It wires its buttons to selector panels for units, objects, wall, floor
 * and background. Each selector is opened with the shared GardenAssets and the current gardenVO,
 * and the board sprite is swapped and its "Rotate" animation replayed. It also shows and hides the
 * edit controls, turns their interactivity on and off, and confirms a full reset. Awake must build
 * the component list before Activate, EnableButtons or DisableButtons run. Init must run before
 * Show, because the handlers rely on _scene and gardenVO from the base class.
 */
using System.Linq;
using System.Collections.Generic;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Garden
{
    public class GardenEditView : GardenBaseView
    {
        [SerializeField] Button             backButton;
        [SerializeField] Image              boardImage;
        [SerializeField] GameObject         editButtonGroup;
        [SerializeField] Button             removeAllButton;
        [SerializeField] Button             shikihimeButton;
        [SerializeField] Button             gardenObjButton;
        [SerializeField] Button             gardenWallButton;
        [SerializeField] Button             gardenFlrButton ;
        [SerializeField] Button             gardenBgButton  ;
        [SerializeField] GardenUnitSelector shikihimeSelector;
        [SerializeField] GardenObjectSelector gardenObjectSelector ;
        [SerializeField] GardenWallSelector wallSelector;
        [SerializeField] GardenFloorSelector floorSelector;
        [SerializeField] GardenBgSelector bgSelector;
        [SerializeField] Sprite   editBoard;
        [SerializeField] Sprite   shikihimeBoard;
        [SerializeField] Sprite   objBoard;
        [SerializeField] Sprite   wallBoard;
        [SerializeField] Sprite   floorBoard;
        [SerializeField] Sprite   bgBoard;

        [SerializeField] Material grayScale;

        /// <summary>
        /// The components that Show and Hide toggle together. The selectors and editButtonGroup are
        /// not in this list.
        /// </summary>
        List<Component>     allComponents;

        protected override void Awake()
        {
            allComponents = new List<Component>()
            {
                backButton, boardImage, removeAllButton
              , shikihimeButton, gardenObjButton, gardenWallButton, gardenFlrButton, gardenBgButton
            };
        }

        /// <summary>
        /// The wall, floor and background handlers capture the assets found here once. The unit and
        /// object handlers look them up again on each click.
        /// </summary>
        public override void Init(GardenScene scene, GardenVO vo)
        {
            base.Init(scene, vo);
            var assets = scene.GetComponent<GardenAssets>();

            shikihimeButton .SetListener(()=> { ShowGardenUnitSelector(); });
            gardenObjButton .SetListener(()=> { ShowGardenObjectSelector(); });
            gardenWallButton.SetListener(()=> { OnClickGardenWall(assets); });
            gardenFlrButton .SetListener(()=> { OnClickGardenFlr(assets); });
            gardenBgButton  .SetListener(()=> { OnClickGardenBg(assets); });
            removeAllButton .SetListener(()=> { OnClickRemoveAll(scene); });
        }

        /// <summary>
        /// Each call resets the board to the edit sprite, re-enables the back button and binds it
        /// to _scene again.
        /// </summary>
        public override void Show()
        {
            boardImage.sprite   = editBoard;

            EnableBackButton();
            Activate(true);
            backButton.SetListener(()=>
            {
                OnClickBackButton(_scene);
            });
        }

        public override void Hide()
        {
            Activate(false);
        }

        /// <summary>
        /// The as-cast skips boardImage, so only the Button entries change, including backButton.
        /// </summary>
        public void EnableButtons()
        {
            foreach(var c in allComponents)
            {
                var b   = c as Button;
                if(null != b) b.interactable = true;
            }
        }

        public void DisableButtons()
        {
            foreach(var c in allComponents)
            {
                var b   = c as Button;
                if(null != b) b.interactable = false;
            }
        }

        public void EnableBackButton()
        {
            backButton.interactable = true;
        }

        public void DisableBackButton()
        {
            backButton.interactable = false;
        }

        /// <summary>
        /// Unlike EnableButtons, this toggles every listed component, including the board image,
        /// and also the separate button group.
        /// </summary>
        void Activate(bool enable)
        {
            foreach(var c in allComponents)
            {
                c.gameObject.SetActive(enable);
            }
            editButtonGroup.SetActive(enable);
        }

        /// <summary>
        /// Hides the view and returns to the top only from the callback, after the item positions
        /// have been updated.
        /// </summary>
        void OnClickBackButton(GardenScene scene)
        {
            scene.UpdateGardenItemPos(()=>
            {
                Hide();
                scene.GoTopView();
            });
        }

        void OnClickRemoveAll(GardenScene scene)
        {
            string msg;

            // A Generatable object in the current garden switches the prompt to the longer warning
            // about items in production.
            var hasSweets   = gardenVO.current_garden.garden_objects.Any(o =>
            {
                return o.garden_object_type == GardenObjectType.Generatable;
            });

            if(hasSweets)
            {
                msg = "生産置物をしまうと\n<color=#F13333>生産中のアイテムが全て消滅し\n時間もリセットされます。</color>\n\nこの式庵から全ての式姫と置物を外しますか？";
            }
            else
            {
                msg = "この式庵から全ての式姫と置物を外しますか？";
            }


            // Yes closes the window, then resets the garden. No only closes it.
            Core.App.layer.modal.OpenYesNoWindow("確認", msg,
                (w)=>
                {
                    w.Close();
                    scene.ResetGarden();
                }, 
                (w)=>
                {
                    w.Close();
                });
        }

        public void ShowGardenUnitSelector()
        {
            var assets  = _scene.GetComponent<GardenAssets>();
            ShowBoard(shikihimeBoard);
            shikihimeSelector.Show(assets, gardenVO);
        }

        public void ShowGardenObjectSelector()
        {
            var assets  = _scene.GetComponent<GardenAssets>();
            ShowBoard(objBoard);
            gardenObjectSelector.Show(assets, gardenVO);
        }

        void OnClickGardenWall(GardenAssets assets)
        {
            ShowBoard(wallBoard);
            wallSelector.Show(assets, gardenVO);
        }

        void OnClickGardenFlr(GardenAssets assets)
        {
            ShowBoard(floorBoard);
            floorSelector.Show(assets, gardenVO);
        }

        void OnClickGardenBg(GardenAssets assets)
        {
            ShowBoard(bgBoard);
            bgSelector.Show(assets, gardenVO);
        }

        /// <summary>
        /// Restarts the Animator's "Rotate" state from time 0 on layer 0, so the animation replays
        /// on every switch.
        /// </summary>
        void ShowBoard(Sprite sprite)
        {
            boardImage.sprite   = sprite;
            boardImage.GetComponent<Animator>().Play("Rotate", 0, 0);
        }

        public void ShowEditBoard()
        {
            ShowBoard(editBoard);
        }

        /// <summary>
        /// Selectors opened later, and OnClickRemoveAll, read the replaced value.
        /// </summary>
        public void UpdateGardenVO(GardenVO vo)
        {
            gardenVO = vo;
        }
    }
}
