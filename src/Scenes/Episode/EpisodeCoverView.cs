/*
 * Plays full-screen cover transitions for cover lines. Play splits the line content into commands
 * and runs each one through commandFunc, which Init must fill first. "show" and "hide" play the
 * start or end animation for the line's target_code and wait for it to finish, so each command
 * begins only after the one before it has ended.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
	
	public class EpisodeCoverView : BaseScript {
		[SerializeField] private List<Image> clouds;
		[SerializeField] private Image black;
		[SerializeField] private Image white;

		private CanvasGroup         Group { get { return GetComponent<CanvasGroup         >(); } }
		private Animator            Anim  { get { return GetComponent<Animator            >(); } }

		private Dictionary<string, Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>> commandFunc;

		public void Init() {

			commandFunc  = new Dictionary<string, Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>> {
				{"show",             DispatchShowCommand             },
				{"hide",             DispatchHideCommand             },
			};
		}

		public IEnumerator Play(EpisodeLineVO vo) {
			List<string> contents = EpisodeUtil.ParseLineContent(vo.content);

			foreach (string content in contents) {
				List<KeyValuePair<string, string>> args = EpisodeUtil.ParseCommandContent(content);
				string command = args.First().Key;
				if (command == null) {
					Debug.LogError("Invalid command: " + content);
				}
				// A command other than "show" or "hide" has no entry, and the dictionary indexer
				// throws.
				yield return commandFunc[command](vo, args);
			}
		}

		private IEnumerator DispatchShowCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			string animName = string.Empty;
			// Only target_code "cloud" is known here (CloudStart, with CloudEnd in the hide
			// command); anything else logs an error and ends without animating.
			switch (vo.target_code) {
				case "cloud": animName = "CloudStart"; break;
			}

			if (animName == string.Empty) {
				Debug.LogError("Invalid cover ctarget code: " + vo.target_code);
				yield break; 
			}
			Anim.Play(animName, 0);
			// One frame passes after Play so that the Animator is already in the new state before
			// the wait checks it.
			yield return null;
			yield return new WaitForAnimation(Anim, 0, 1f);
		}

		private IEnumerator DispatchHideCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			string animName = string.Empty;
			switch (vo.target_code) {
				case "cloud": animName = "CloudEnd"; break;
			}

			if (animName == string.Empty) {
				Debug.LogError("Invalid cover ctarget code: " + vo.target_code);
				yield break; 
			}
			Anim.Play(animName, 0);
			yield return null;
			yield return new WaitForAnimation(Anim, 0, 1f);
		}
	}
}
