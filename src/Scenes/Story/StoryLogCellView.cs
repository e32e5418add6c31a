/*
 * Keeps the story log list. Each StoryLogInfo entry is one logged line, StoryLogCellView writes an
 * entry's composed text into its text field, and StoryLogListView takes the whole list and redraws
 * it with rows of fixed height.
 */
using Shared;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
	public class StoryLogCellView : TableViewCell<StoryLogInfo>
	{
		[SerializeField]
		private Text textField;

		public override void UpdateContent(StoryLogInfo itemData)
		{
			// Entries flagged as choices have Red() applied to the composed text, and plain lines
			// are shown as composed.
			if (itemData.choice)
			{
				textField.text = itemData.FullText.Red();
			}
			else
			{
				textField.text = itemData.FullText;
			}
		}
	}

	public class StoryLogInfo
	{
		public string text;
		public string speaker;
		public bool choice;

		public StoryLogInfo(string text, string speaker, bool choice = false)
		{
			this.text = text;
			this.speaker = speaker;
			this.choice = choice;
		}

		public string FullText
		{
			get
			{
				string fullText = text;
				// Only a non-empty speaker gets the prefix: speaker "A" and text "hi" give "A：hi",
				// while "" leaves just "hi".
				if (speaker != string.Empty)
				{
					fullText = speaker + "：" + text;
				}
				return fullText;
			}
		}
	}

	public class StoryLogListView : TableViewController<StoryLogInfo>
	{
		protected override float CellHeightAtIndex(int index)
		{
			// Every row is 100 units tall, whatever the length of its text.
			return 100f;
		}

		public void Refresh(List<StoryLogInfo> tableData)
		{
			// Stores the caller's list reference, so the cell data is the same list the caller
			// keeps appending to.
			this.tableData = tableData;
			inverse = true;
			UpdateContents(true);
		}
	}
}
