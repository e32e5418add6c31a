/*
 * Drives the left pane of the unit screen: the mode toggles, the detail arrows, the unit name,
 * weapon-attribute icon, rarity stars and illustration prefab, plus the title and name shown in
 * custom mode. Init must run first, since it stores the callbacks that the toggles and arrows
 * forward to and starts with only the detail toggle on. Sprites and prefabs are found by path in
 * the UnitScene's sceneAssets, so they must already be loaded before UpdateUnitVO,
 * SetCharIllustration or SetCustomUnit is called.
 */
using System;
using System.Collections.Generic;

using Core;
using Core.VO;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using static Scenes.Unit.UnitScene;

namespace Scenes.Unit {

  public class UnitSceneLeftContentsView : BaseScript {
    
    /// <summary>
    /// Resolved on each access, so a UnitIconAssets component must be on the same GameObject.
    /// </summary>
    private UnitIconAssets iconAssets => GetComponent<UnitIconAssets>();

    [SerializeField] private GameObject nameFrameGO;
    [SerializeField] private GameObject customGroupGO;
    [SerializeField] private Image unitName;

    [SerializeField] private Image titleIcon;
    [SerializeField] private Text customUnitName;

    [SerializeField] private Image weaponAttrIcon;
    [SerializeField] private List<Image> rarities;
    [SerializeField] private List<Image> emptyRarities;
    [SerializeField] private List<Image> glows;

    [SerializeField] private GameObject charIllustrationParent;
    [SerializeField] private Button lovePointButton;

    [SerializeField] private Toggle unitComposeButton;
    [SerializeField] private Toggle unitEvolveButton;
    [SerializeField] private Toggle unitCustomButton;
    [SerializeField] private Toggle unitSkinButton;
    [SerializeField] private Toggle unitDetailButton;
    [SerializeField] private Button detailRightArrow;
    [SerializeField] private Button detailLeftArrow;

    private UnitScene unitScene;
    private UnitVO unitVO;
    private Action composeAction;
    private Action evolveAction;
    private Action customAction;
    private Action skinAction;
    private Action detailAction;
    private Action<Direction> ArrowAction;

    public void Init(
      UnitScene unitScene,
      Action composeAction,
      Action evolveAction,
      Action customAction,
      Action skinAction,
      Action detailAction,
      Action<Direction> ArrowAction) {

      this.unitScene = unitScene;
      this.composeAction = composeAction;
      this.evolveAction = evolveAction;
      this.customAction = customAction;
      this.skinAction = skinAction;
      this.detailAction = detailAction;
      this.ArrowAction = ArrowAction;

      unitComposeButton.SetListener(OnClickComposeButton);
      unitEvolveButton.SetListener(OnClickEvolveButton);
      unitCustomButton.SetListener(OnClickCustomButton);
      unitSkinButton.SetListener(OnClickSkinButton);
      unitDetailButton.SetListener(OnClickDetailButton);
      SetDefaultLeftButtons();

      // The arrows are crossed: the left arrow reports Direction.Right and the right arrow
      // Direction.Left, and the ArrowAction handler receives them that way.
      detailLeftArrow.SetListener(() => OnClickArrowButton(Direction.Right));
      detailRightArrow.SetListener(() => OnClickArrowButton(Direction.Left));

      lovePointButton.SetListener(OnClickLovePointButton);
      
      // The pane starts in illustration mode with the custom title group hidden.
      customGroupGO.SetActive(false);
    }

    public void ShowLeftButtons() {

      unitComposeButton.SetActive(true);
      unitEvolveButton.SetActive(true);
      unitCustomButton.SetActive(true);
      unitSkinButton.SetActive(true);
      unitDetailButton.SetActive(true);
    }

    public void HideLeftButtons() {

      unitComposeButton.SetActive(false);
      unitEvolveButton.SetActive(false);
      unitCustomButton.SetActive(false);
      unitSkinButton.SetActive(false);
      unitDetailButton.SetActive(false);
    }

    public void SetDefaultLeftButtons() {

      unitComposeButton.isOn = false;
      unitEvolveButton.isOn = false;
      unitCustomButton.isOn = false;
      unitSkinButton.isOn = false;
      unitDetailButton.isOn = true;
    }

    public void DetaiArrowButtonActivate(bool activate) {

      detailLeftArrow.SetActive(activate);
      detailRightArrow.SetActive(activate);
    }

    /// <summary>
    /// Switches to illustration mode; HideDetailArrowButton is its exact reverse and shows the
    /// custom group instead.
    /// </summary>
    public void ShowDetailArrowButton() {

      DetaiArrowButtonActivate(true);
      customGroupGO.SetActive(false);
      ShowCharIllustration();
    }

    public void HideDetailArrowButton() {

      DetaiArrowButtonActivate(false);
      customGroupGO.SetActive(true);
      HideCharIllustration();
    }

    /// <summary>
    /// Only interactable changes here, so the controls stay visible but cannot be pressed, unlike
    /// ShowLeftButtons and HideLeftButtons, which hide them.
    /// </summary>
    public void ChangeButtonsActive(bool isActive) {

      unitComposeButton.interactable = isActive;
      unitEvolveButton.interactable = isActive;
      unitCustomButton.interactable = isActive;
      unitSkinButton.interactable = isActive;
      unitDetailButton.interactable = isActive;
      detailLeftArrow.interactable = isActive;
      detailRightArrow.interactable = isActive;
    }
    
    public void UpdateUnitVO(UnitVO unitVO) {

      this.unitVO = unitVO;
      unitName.sprite = unitScene.sceneAssets.Find<Sprite>(unitVO.summon_name_path);
      weaponAttrIcon.sprite = iconAssets.GetWeaponAttrIcon(unitVO.attribute_type, unitVO.weapon_type);
      // unitVO is assigned above first because ShowRarities reads its max_rarity_type.
      ShowRarities(unitVO.rarity_type);
      SetCharIllustration(unitVO.illustration_path);
    }

    /// <summary>
    /// Draws one slot per rarity up to the unit's maximum, filled and glowing while the slot index
    /// is below rarityType and empty otherwise. Example: rarityType 3 with a maximum of 5 fills
    /// slots 0 to 2 and leaves slots 3 and 4 empty. The rarities, glows and emptyRarities lists
    /// need at least max_rarity_type entries.
    /// </summary>
    private void ShowRarities(RarityType rarityType) {
      for (var i = 0; i < (int)unitVO.max_rarity_type; i++) {
        if (rarityType > (RarityType)i) {
          rarities[i].SetActive(true);
          glows[i].SetActive(true);
          emptyRarities[i].SetActive(false);
        }
        else {
          rarities[i].SetActive(false);
          glows[i].SetActive(false);
          emptyRarities[i].SetActive(true);
        }
      }
    }

    public void SetCharIllustration(string illustration_path) {

      // The previous illustration is destroyed first so only the new prefab remains; Unity removes
      // destroyed objects at the end of the frame, so they remain children until then.
      foreach (Transform child in charIllustrationParent.transform) {
        Destroy(child.gameObject);
      }
      var gameObject = charIllustrationParent.AddPrefab(unitScene.sceneAssets.Find<GameObject>(illustration_path));
      // Each new instance gets its own IllustrationView, initialised and set to FaceType.None.
      var illustrationView = gameObject.AddComponent<Shared.IllustrationView>();
      illustrationView.Init();
      illustrationView.ShowFace(Shared.IllustrationView.FaceType.None);
    }

    public void SetCustomUnit(UnitVO unitVO) {

      // Also replaces unitVO, so a later ShowRarities call reads this unit's maximum rarity.
      this.unitVO = unitVO;
      titleIcon.sprite = unitScene.sceneAssets.Find<Sprite>(unitVO.title.icon_path);
      customUnitName.text = unitVO.name;
    }

    /// <summary>
    /// Toggle handlers act only on the switch to on, so a toggle turning off when another is chosen
    /// triggers nothing.
    /// </summary>
    private void OnClickComposeButton(bool isOn) {
      if (isOn) { composeAction(); }
    }

    private void OnClickEvolveButton(bool isOn) {
      if (isOn) { evolveAction(); }
    }

    private void OnClickCustomButton(bool isOn) {
      if (isOn) { customAction(); }
    }

    private void OnClickSkinButton(bool isOn) {
      if (isOn) { skinAction(); }
    }

    private void OnClickDetailButton(bool isOn) {
      if (isOn) { detailAction(); }
    }

    private void ShowCharIllustration() {
      nameFrameGO.SetActive(true);
      charIllustrationParent.SetActive(true);
      customGroupGO.SetActive(false);
    }

    private void HideCharIllustration() {
      nameFrameGO.SetActive(false);
      charIllustrationParent.SetActive(false);
      customGroupGO.SetActive(true);
    }

    private void OnClickArrowButton(Direction direction) {

      ArrowAction(direction);
    }

    private void OnClickLovePointButton() {
    }
  }
}
