/*
 * Shows or hides one assigned marker object through SetEquipFlg, using the given flag.
 */
using UnityEngine;

namespace Scenes.Deck
{
	public class EquipFlg: MonoBehaviour
	{
		#region Variables
		[SerializeField] GameObject flgImage = null;

		#region Public
		public void SetEquipFlg(bool enable) { flgImage.SetActive(enable); }
		#endregion Public
		#endregion Variables
	}
}
