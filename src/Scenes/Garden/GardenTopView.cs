/*
 * Top-level garden menu that wires buttons to actions and shows or hides them together. Awake
 * collects the buttons toggled by Show and Hide and sets the listeners that need no scene data.
 * Init binds the remaining listeners to the given scene and GardenVO and prepares the effect
 * dialog, so those buttons act only after Init.
 */
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Garden {
public class GardenTopView : GardenBaseView {
    [SerializeField] GameObject menuButtonGroup;
    [SerializeField] Button homeButton;
    [SerializeField] Button cameraButton;
    [SerializeField] Button editButton;
    [SerializeField] Button moveButton;
    [SerializeField] Button viewButton;
    [SerializeField] Button detailButton;
    [SerializeField] Button effectButton;
    [SerializeField] GardenRoomSelector roomSelector;
    [SerializeField] GardenDetailDialog detailDialog;
    [SerializeField] GardenEffectDialog effectDialog;

    List<Component> allComponents = new List<Component>();

    protected override void Awake() {

        // effectButton is not in this list, so Show and Hide do not set it active or inactive on
        // its own.
        var components = new Component[] {
            homeButton, editButton, moveButton, viewButton, cameraButton,
            detailButton,
        };
        allComponents.AddRange(components);

        cameraButton.SetListener(OnClickCameraButton);
        homeButton.SetListener(Scenes.Home.HomeScene.Load);
        editButton.SetListener(OnClickEditButton);
    }

    public override void Init(GardenScene scene, GardenVO vo) {
        base.Init(scene, vo);

        // These lambdas capture the scene and vo passed to this Init call.
        moveButton.SetListener(() => OnClickMoveButton(scene, vo));
        viewButton.SetListener(() => OnClickViewButton(scene));
        detailButton.SetListener(() => OnClickDetailButton(scene, vo));
        effectButton.SetListener(() => OnClickEffectButton(scene, vo));

        // Usable only when at least one garden has garden_code 3 or higher: codes {1,2} disable
        // it, {1,4} enable it.
        effectButton.interactable = vo.gardens.Any(g => g.garden_code >= 3);

        effectDialog.Init(vo);
    }

    public override void Show() {
        foreach (var component in allComponents) {
            component.gameObject.SetActive(true);
        }
        menuButtonGroup.SetActive(true);
    }

    public override void Hide() {
        foreach (var component in allComponents) {
            component.gameObject.SetActive(false);
        }
        menuButtonGroup.SetActive(false);
    }

    void OnClickMoveButton(GardenScene scene, GardenVO vo) {
        roomSelector.Show(scene.gardenAssets, vo);
    }

    void OnClickEditButton() {
        // Hides this view before the scene switches to edit mode.
        Hide();
        _scene.GoEditView();
    }

    void OnClickViewButton(GardenScene scene) {
        scene.GoTransparentView();
    }

    void OnClickDetailButton(GardenScene scene, GardenVO vo) {
        detailDialog.Show(scene.gardenAssets, vo, vo.current_garden.id);
    }

    public void ShowDetail(int garden_id) {
        // Unlike the detail button, which always opens the current garden, this opens any garden
        // id, using the scene and VO stored by base.Init.
        detailDialog.Show(_scene.gardenAssets, gardenVO, garden_id);
    }

    void OnClickEffectButton(GardenScene scene, GardenVO vo) {
        effectDialog.Show();
    }
}
}
