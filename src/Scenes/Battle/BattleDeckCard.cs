/*
 * Displays one ally unit as a card. Init stores the scene and icon asset sources and sets an empty
 * unit. SetData then takes the face sprite from the scene assets, and the frame, background and
 * weapon-attribute sprites from the icon assets by rarity, attribute and weapon type. Init must
 * come before SetData, because SetData reads the stored asset sources. Background, weapon icon and
 * rarity row are optional and skipped when unassigned; face and frame are not checked.
 */
using Core;
using Core.Battle;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleDeckCard : BaseScript
    {
        [SerializeField]
        protected Image frame;

        [SerializeField]
        protected Image bg;

        [SerializeField]
        protected Image face;

        [SerializeField]
        protected Image weaponAttrIcon;

        [SerializeField]
        protected GameObject rarityIconContainer;

        [SerializeField]
        protected GameObject rarityIconPrefab;

        public AllyUnit unit { get; protected set; }

        protected SceneAssets _sceneAssets = null;

        protected IconAssets _iconAssets = null;

        public IconAssets iconAssets
        {
            get { return _iconAssets; }
        }

        public virtual BattleDeckCard Init(
            SceneAssets sceneAssets,
            IconAssets iconAssets
        )
        {
            _sceneAssets = sceneAssets;
            _iconAssets = iconAssets;
            unit = AllyUnit.Empty();
            // Returns itself so that creation and Init can be chained.
            return this;
        }

        public override void Dispose()
        {
            _sceneAssets = null;
            _iconAssets = null;
            unit = null;

            if (face != null) { face.sprite = null; }
            if (frame != null) { frame.sprite = null; }
            if (bg != null) { bg.sprite = null; }
            if (weaponAttrIcon != null) { weaponAttrIcon.sprite = null; }
            // Each reference is null-checked here, since any of them may be unassigned on the
            // object.
            if (rarityIconContainer != null) { rarityIconContainer.RemoveAll(); }

            base.Dispose();
        }

        public virtual void SetData(AllyUnit unit)
        {
            this.unit = unit;

            face.sprite = _sceneAssets.Find<Sprite>(unit.face_icon_path);
            frame.sprite = _iconAssets.GetFrame(unit.rarity_type);
            if (bg != null)
            {
                bg.sprite = _iconAssets.GetBg(unit.rarity_type);
            }
            if (weaponAttrIcon != null)
            {
                weaponAttrIcon.sprite = _iconAssets.GetWeaponAttrIcon(unit.attribute_type, unit.weapon_type);
            }

            SetRarity(unit.rarity_type);
        }

        private void SetRarity(RarityType rarityType)
        {
            // Unity's bool conversion also treats destroyed objects as missing.
            if (!rarityIconContainer || !rarityIconPrefab) { return; }
            
            // Old icons are removed first so that repeated SetData calls don't pile them up. The
            // icon count is the enum's integer value: a rarity whose value is 3 gives three icons,
            // and a value of 0 leaves the row empty.
            rarityIconContainer.RemoveAll();
            var rarityCount = (int)rarityType;
            for (var i = 0; i < rarityCount; i++) { rarityIconContainer.AddPrefab(rarityIconPrefab); }
        }
    }
}
