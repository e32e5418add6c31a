/*
 * Holds one story and its click action, and a cell that shows the story title and passes the story
 * to the action when its button is pressed; no listener is set when the action is null.
 */
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class CatalogStoryInfo {
		public StoryVO storyVO;
		public UnityAction<StoryVO> onClick;

		public CatalogStoryInfo(StoryVO storyVO, UnityAction<StoryVO> onClick) {
			this.storyVO = storyVO;
			this.onClick = onClick;
		}
	}

	public class CatalogStoriesChildView : TableViewCell<CatalogStoryInfo> {
		[SerializeField] Text serif;

		public override void UpdateContent(CatalogStoryInfo info) {
			serif.text = info.storyVO.title;
			if (info.onClick != null) {
				GetComponent<Button>().SetListener(() => {
					info.onClick(info.storyVO);
				});
			}
		}
	}
}
