/*
 * Runs one expression line, the kind that carries dialogue and character directions. Play clears
 * emotes and the text buffer, then splits the content into pieces. Plain text goes to the serif
 * stage, and command pieces go to the handler in commandFunc keyed by the command's first key.
 * Each piece is awaited in turn, so text and commands play in their written order. The handlers
 * only forward to EpisodeView's character stage with the line's target_code, and Init must run
 * before Play.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;


namespace Scenes.Episode {
	
	public class EpisodeExpressionView : BaseScript {


		Dictionary<string, Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>> commandFunc;
		/// <summary>
		/// Found on the same GameObject on every access.
		/// </summary>
		EpisodeView                     View                  { get { return GetComponent<EpisodeView>();                      } }

		public void Init() {
			commandFunc  = new Dictionary<string, Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>> {
				{"show",             DispatchShowCommand             },
				{"wait",             DispatchWaitCommand             },
				{"motion",           DispatchMotionCommand           },
				{"walk",             DispatchWalkCommand             },

				{"emote",            DispatchEmoteCommand            },
			};
		}

		public override void Dispose() {
			if (commandFunc != null) {
				this.commandFunc.Clear();
			}

			base.Dispose();
		}

		public IEnumerator Play(EpisodeLineVO vo) {
			// Both resets happen once per line, so the text pieces of one line add up, while each
			// new line starts empty.
			View.charaStage.ResetAllEmotes();
			View.serifStage.ResetText();
			List<string> contents = EpisodeUtil.ParseLineContent(vo.content);

			foreach (string content in contents) {
				if (!EpisodeUtil.IsCommandContent(content)) {
					yield return DispatchTextContent(vo, content);
					continue;
				}
				
				List<KeyValuePair<string, string>> args = EpisodeUtil.ParseCommandContent(content);
				string command = args.First().Key;
				// An unknown or missing command is logged and skipped, and the rest of the line
				// still plays.
				if (command == null || !commandFunc.ContainsKey(command)) {
					Debug.LogError("Invalid command: " + content);
					continue;
				}
				yield return commandFunc[command](vo, args);
			}
		}

		private IEnumerator DispatchTextContent(EpisodeLineVO vo, string content) {
			yield return View.serifStage.DoSerif(vo, content);
		}

		private IEnumerator DispatchShowCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			yield return View.charaStage.DoShow(vo.target_code, args);
		}

		private IEnumerator DispatchWaitCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			// The first argument's value is a number of seconds, read with the invariant culture,
			// so "0.5" means half a second whatever the device locale.
			yield return new WaitForSeconds(Single.Parse(args[0].Value, CultureInfo.InvariantCulture));
		}

		private IEnumerator DispatchMotionCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			yield return View.charaStage.DoMotion(vo.target_code, args);
		}

		private IEnumerator DispatchWalkCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			yield return View.charaStage.DoWalk(vo.target_code, args);
		}

		private IEnumerator DispatchEmoteCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args) {
			yield return View.charaStage.DoEmote(vo.target_code, args);
		}
	}
}
