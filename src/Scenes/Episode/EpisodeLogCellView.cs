/*
 * Table cell for the episode log that shows only the text of its EpisodeLogInfo; the speaker is
 * not displayed.
 */
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
	
	public class EpisodeLogCellView : TableViewCell<EpisodeLogInfo> {
		[SerializeField] private Text serif;

		public override void UpdateContent(EpisodeLogInfo itemData) {
			serif.text = itemData.text;
		}
	}
}
