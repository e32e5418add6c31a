/*
 * One backlog entry that holds a line's text and speaker, as created by EpisodeLogView.Add.
 */
using Core.VO;
using Shared;

namespace Scenes.Episode {
	public class EpisodeLogInfo {
		public string text;
		public string speaker;

        public EpisodeLogInfo(string text, string speaker) {
            this.text = text;
            this.speaker = speaker;
        }
    }
}
