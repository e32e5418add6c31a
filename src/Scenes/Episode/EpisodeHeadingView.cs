/*
 * Shows a chapter heading: Show puts the line's content into the text and plays the "Start" clip.
 * After one frame for the Animator to enter that clip, it waits for the clip to finish.
 */
using System.Collections;
using System.Collections.Generic;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Scenes.Episode {
	
	public class EpisodeHeadingView : BaseScript {
		[SerializeField] private Text text;

		private Animator Anim { get { return GetComponent<Animator>(); } }

		public IEnumerator Show(EpisodeLineVO vo) {
			text.text = vo.content;

			Anim.Play("Start", 0);
			yield return null;
			yield return new WaitForAnimation(Anim, 0, 1);
		}
	}
}
