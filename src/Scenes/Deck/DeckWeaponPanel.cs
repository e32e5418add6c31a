/*
 * Shows one weapon's name, cell and status in a panel, or an empty slot when there is no weapon.
 * Init must store the SceneAssets before SetData, because SetData uses it to find the icon and
 * passes it to the cell's description trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using Scenes.Weapon;

namespace Scenes.Deck
{
	public class DeckWeaponPanel: MonoBehaviour
	{
		#region Variables
		[SerializeField] GameObject slot = null;
		[SerializeField] Text weaponName = null;
		[SerializeField] WeaponCellView weaponCell = null;
		[SerializeField] WeaponStatus status = null;

		SceneAssets _sceneAssets = null;

		#region Public

		public void Init(SceneAssets sceneAssets)
		{ 
			_sceneAssets = sceneAssets;
		}

		public void SetData(Core.VO.WeaponVO vo)
		{ 
			// A null weapon is drawn as the empty slot, so callers do not have to check for null.
			if (vo == null)
			{
				SetEmpty ();
				return;
			}
			slot.SetActive(false);
			weaponCell.SetActive(true);
			weaponName.SetActive(true);
			weaponName.text = vo.name;
			weaponCell.SetData(vo, _sceneAssets.Find<Sprite>(vo.icon_path), SortType.Level);
			if (weaponCell.descriptionTrigger != null)
			{
				weaponCell.descriptionTrigger.sceneAssets = _sceneAssets;
				// The trigger gets a closure that returns this vo, so it shows the weapon that was
				// last set here.
				weaponCell.descriptionTrigger.delegateWeapon = () => { return vo; };
			}

			status.SetData(vo);
		}

		public void SetEmpty()
		{
			slot.SetActive(true);
			weaponName.SetActive(false);
			weaponCell.SetActive(false);
			status.SetEmpty();
		}
		#endregion Public
		#endregion Variables
	}
}
