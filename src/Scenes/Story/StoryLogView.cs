/*
 * Wraps the story log panel. It owns the log entries, appends a spoken line or a choice on
 * request, and pushes the whole list to the list view after each addition; the hoge button hides
 * the panel.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
	public class StoryLogView : BaseScript
	{
		[SerializeField]
		private StoryLogListView listView;

		[SerializeField]
		private Button hoge;

		private List<StoryLogInfo> tableData;

		public void Init()
		{
			// Init must run before AddText or AddChoice, because it creates the list they append
			// to; running it again starts an empty log.
			tableData = new List<StoryLogInfo>();
			hoge.SetListener(() => {
				Hide();
			});
		}

		public void Show()
		{
			SetActive(true);
		}

		public void Hide()
		{
			SetActive(false);
		}

		public void AddText(string text, string speaker = "")
		{
			tableData.Add(new StoryLogInfo(text, speaker));
			// The full list is handed over and redrawn on every single addition.
			listView.Refresh(tableData);
		}

		public void AddChoice(string text, string speaker = "")
		{
			tableData.Add(new StoryLogInfo(text, speaker, true));
			listView.Refresh(tableData);
		}
	}
}
