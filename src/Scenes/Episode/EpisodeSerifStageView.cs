/*
 * Shows the speech bubble. DoSerif first places the bubble for the speaking character and then
 * types the text in one character at a time. The text gathers in displayText until ResetText
 * clears it, so all the text pieces of one line fill one bubble. Init must run first: it stores
 * the EpisodeView and hides the bubble.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
	
	public class EpisodeSerifStageView : BaseScript {
		[SerializeField] private RectTransform serifBase;
		[SerializeField] private Image    serifBg;
		[SerializeField] private Text     serif;

		private EpisodeView view;

		private string displayText;

		public void Init(EpisodeView view) {
			this.view = view;
			
			serifBase.gameObject.SetActive(false);
		}

		public void ResetText() {
			this.displayText = string.Empty;
		}

		public IEnumerator DoSerif(EpisodeLineVO vo, string content) {
			yield return PlaySerifBg(vo); 
			yield return PlaySerif(content);
		}

		private IEnumerator PlaySerifBg(EpisodeLineVO vo) {
			serifBg.sprite    = view.EpisodeAssets.FindSerifBg("normal");
			serifBg.type      = Image.Type.Sliced;

			EpisodeCharaView chara = view.charaStage.Chara(vo.target_code);

			// If no character matches target_code, the bubble keeps its last position and scale.
			// For example, a character in column 2, row 0 gets the bubble at (0, 50) with an x
			// scale of -1, which mirrors it, and the text gets the same scale.
			if(chara != null) {
				// set x, y index
				float x      = EpisodeView.SerifXs[chara.XIndex];
				float y      = EpisodeView.SerifYs[chara.YIndex];
				float xScale = EpisodeView.SerifXScale[chara.XIndex];

				serifBase.anchoredPosition = new Vector2(x, y);
				serifBase.localScale = new Vector3(xScale, 1f, 1f);
				serif.GetComponent<RectTransform>().localScale =  new Vector3(xScale, 1f, 1f);
			}

			serifBase.gameObject.SetActive(true);

			yield break;
		}

		private IEnumerator PlaySerif(string content) {
			content = EpisodeUtil.NormalizeText(content);

			var chars      = content.ToCharArray();
			var textLength = chars.Count();

			// Each step waits 1/240 s, but a coroutine resumes at most once per frame, so in
			// practice one character appears per frame.
			var speed      = 1f / 240f;

			//差し替えた文章を1文字づつ足して表示
			for(var i = 0; i < textLength; i++) {
				displayText      += chars[i];
				serif.text        = displayText;

				yield return new WaitForSeconds(speed);
			}
		}
	}
}
