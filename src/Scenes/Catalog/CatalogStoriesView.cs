/*
 * Lists stories sorted by position. Clicking one plays a sound cue, tells the scene a story is
 * starting and loads the story scene by the story's code; when the story ends, the scene is told
 * and its music restarts.
 */
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog {
	public class CatalogStoriesView : TableViewController<CatalogStoryInfo> {
		private CatalogScene scene;

		protected override float CellHeightAtIndex(int index) {
			return 64;
		}

		public void Show(CatalogScene scene, List<StoryVO> storyList) {
			this.scene = scene;
			var infos = storyList
				.Select(i => new CatalogStoryInfo(i, OnClickStoryTitle)) 
				.OrderBy(i => i.storyVO.position)
				.ToList();
			tableData = infos;
			UpdateContents();
		}

		private void OnClickStoryTitle(StoryVO vo) {
			scene.criSource.Play(5); 
			scene.StartStory();
			Story.StoryScene.Load(vo.code, OnFinishStory);
		}

		private void OnFinishStory() {
			scene.FinishStory();
			scene.PlaySceneBgm();
		}
	}
}
