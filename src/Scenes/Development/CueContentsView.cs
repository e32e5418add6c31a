/*
 * Builds and updates the widgets of a sound test screen: callers clone a template button into one
 * of the two list containers, and set text showing the playing cue and the cue sheet's category.
 */
using Jalriren.Cri;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Development
{
	public class CueContentsView: MonoBehaviour
	{
		[SerializeField]
		private Button baseButton;

		public GameObject cueSheetListView;

		public GameObject cueListView;

		[SerializeField]
		private Text cueSheetInfoText;

		[SerializeField]
		private Text playingCueNameText;

		/// <summary>
		/// Clones the serialized template under the given parent, then activates, captions and
		/// wires the clone.
		/// </summary>
		public void CreateButton(Transform parentTransform, string buttonText, UnityAction onClick)
		{
			Button button = Instantiate(this.baseButton, parentTransform);

			button.SetActive(true);
			button.SetText(buttonText);
			button.SetListener(onClick);
		}

		public void SetPlayingCueName(string cueName)
		{
			this.playingCueNameText.text = string.Format("♪ " + cueName);
		}

		public void SetCueSheetInfoText(ushort categoryType, string cueSheetName)
		{
			CriAtomExAcfDebug.CategoryInfo categoryInfo = new CriAtomExAcfDebug.CategoryInfo();

			// If the category index is not found, a red UNKNOWN is shown and a warning is logged
			// instead.
			if(CriAtomExAcfDebug.GetCategoryInfoByIndex(categoryType, ref categoryInfo))
			{
				this.cueSheetInfoText.text = string.Format("{0}: {1}", cueSheetName, categoryInfo.name);
			}
			else
			{
				this.cueSheetInfoText.text = string.Format("{0}: {1}", cueSheetName, "UNKNOWN".Red());
				Debug.LogWarning("SetCueSheetInfoText, not found categoryInfo, categoryType:" + categoryType + " cueSheetName:" + cueSheetName);
			}
		}
	}
}
