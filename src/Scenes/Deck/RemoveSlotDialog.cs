/*
 * Dialog that clears parts of the current deck's slots. Every toggle is turned on at each Show.
 * Decide passes the first two toggle states to DeckView.RemoveAllFromSlots as the unit and weapon
 * flags, then closes.
 */
using Core;
using Core.VO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Deck
{
	public class RemoveSlotDialog : MonoBehaviour
	{
		#region Variables
		[SerializeField] List<Toggle> toggles = new List<Toggle>();
		[SerializeField] Button decideButton = null;
		#endregion Variables

		#region Public

		public void Show(DeckView deckView)
		{
			gameObject.SetActive(true);

			toggles.ForEach(t => t.isOn = true);

			// The listener is rebound at each Show, so Decide acts on the DeckView passed this
			// time.
			decideButton.SetListener(() => { Decide(deckView); });

		}

		public void Decide(DeckView deckView)
		{
			var vals = toggles.Select(t => t.isOn).ToList();
			deckView.RemoveAllFromSlots(vals[0], vals[1]);
			Hide();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
		#endregion Public
	}
}
