/*
 * Fills the unit-specific part of the shop item detail panel: a description with line breaks
 * removed, rarity marks, a weapon attribute icon and the unit illustration. The illustration is
 * added once the scene's coroutine has loaded the unit prefab. Each purchase from this view is for
 * one unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Unit;

namespace Scenes.Shop
{
	public class ShopItemDetailTypeUnitView: ShopItemDetailTypeView
	{
		[SerializeField]
		GameObject charPrefabShadowBase;

		[SerializeField]
		GameObject charPrefabBase;

		[SerializeField]
		List<Image> rarities;

		[SerializeField]
		Image weaponAttrIcon;

		[SerializeField]
		Text additionalDescription;

		[SerializeField]
		ScrollRect descriptionScrollRect;

		/// <summary>
		/// This runs GetComponent on every access, so UnitIconAssets must be on this same
		/// GameObject.
		/// </summary>
		UnitIconAssets iconAssets
		{
			get { return GetComponent<UnitIconAssets>(); }
		}

		protected override void ShowContents()
		{
			description.text = itemData.shopItem.description.Replace("\r", string.Empty).Replace("\n", string.Empty);
			additionalDescription.text = itemData.shopItem.additional_description;
			// Scrolls the description back to its top, because the panel is shown again for each
			// item.
			descriptionScrollRect.content.anchoredPosition = new Vector2 (descriptionScrollRect.content.anchoredPosition.x, 0f);

			// Both character containers are emptied before loading, so an earlier illustration
			// does not stay under the new one.
			charPrefabShadowBase.RemoveAll ();
			charPrefabBase.RemoveAll ();

			reward.gameObject.SetActive (false);
			ShowRarities ();
			weaponAttrIcon.sprite = iconAssets.GetWeaponAttrIcon (itemData.shopItem.attribute_type, itemData.shopItem.weapon_type);

			scene.StartCoroutine (
				scene.LoadUnitPrefab (() => {
					var illustPath = Core.VO.UnitVO.IllustrationPath (itemData.shopItem.avatar_code);

					var character = charPrefabBase.AddPrefab (itemData.assets.Find<GameObject>(illustPath));
					var presenter = character.AddComponent<Shared.IllustrationView> ();
					presenter.Init ();
					presenter.ShowFace (Shared.IllustrationView.FaceType.None);
				}));
		}

		void ShowRarities ()
		{
			// Turns on the first rarity_type images and turns off the rest; with rarity_type 3 and
			// five images, indices 0 to 2 are lit.
			for (var i = 0; i < rarities.Count; i++) {
				if (itemData.shopItem.rarity_type > i) {
					rarities [i].SetActive (true);
				} else {
					rarities [i].SetActive (false);
				}
			}
		}
			

		protected override int GetNum ()
		{
			return 1;
		}
	}
}
