/*
 * Fills one result card from a BattleResultUnitVO. The face sprite comes from the passed
 * SceneAssets, using the path UnitVO.FaceIconPath builds from the avatar code. Frame, background
 * and weapon-attribute icons come from the nearest UnitIconAssets up the hierarchy, chosen by
 * rarity, attribute and weapon type.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Scenes.Unit;
using Shared;

namespace Scenes.BattleResult
{
	public class BattleResultCard : MonoBehaviour
	{
		[SerializeField] private Image frame;
		[SerializeField] private Image face;
		[SerializeField] private Image bg;
		[SerializeField] private Number level;
		[SerializeField] private Image weaponAttr;
		
		public void Set(BattleResultUnitVO unit, SceneAssets assets)
		{
			face.sprite = assets.Find<Sprite> (UnitVO.FaceIconPath (unit.avatar_code));

			var unitAssets = this.GetComponentInParent<UnitIconAssets> ();
			weaponAttr.sprite = unitAssets.GetWeaponAttrIcon (unit.attribute_type, unit.weapon_type);

			level.SetNum (unit.level);
			frame.sprite = unitAssets.GetFrame (unit.rarity_type);
			bg.sprite = unitAssets.GetBg (unit.rarity_type);
		}
	}
}
