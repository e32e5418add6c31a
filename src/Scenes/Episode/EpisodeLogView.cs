/*
 * Backlog panel. Init must run first, because it creates the list and makes a tap on this object's
 * Button hide the panel. Add appends an entry and reloads the whole list each time, while Show and
 * Hide only toggle the object.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
	public class EpisodeLogView : BaseScript {
        [SerializeField] private EpisodeLogListView listView;

        private List<EpisodeLogInfo> tableData;
		private Button button           { get { return GetComponent<Button>(); } }

        public void Init() {
            tableData = new List<EpisodeLogInfo>();

            button.SetListener(this.Hide);
        }

        public void Show() {
            SetActive(true);
        }

        public void Hide() {
            SetActive(false);
        }

        public void Add(string text, string speaker = "") {
            tableData.Add(new EpisodeLogInfo(text, speaker));
            listView.Refresh(tableData);
        }
	}
}
