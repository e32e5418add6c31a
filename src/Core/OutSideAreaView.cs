/*
 * Shows or hides the upper and lower outside-area objects as a pair; both must be assigned in the
 * inspector or these calls throw.
 */
using UnityEngine;

namespace Core
{
	public class OutSideAreaView : BaseScript
	{
		[SerializeField]
		private GameObject upperOutSideArea;

		[SerializeField]
		private GameObject lowerOutSideArea;

		[SerializeField]
		private GameObject leftOutSideArea;

		[SerializeField]
		private GameObject rightOutSideArea;

		public void ShowUpperAndLowerArea()
		{
			upperOutSideArea.SetActive(true);
			lowerOutSideArea.SetActive(true);
		}

		public void HideUpperAndLowerArea()
		{
			upperOutSideArea.SetActive(false);
			lowerOutSideArea.SetActive(false);
		}
	}
}
