/*
 * Displays one character in an episode scene: Init builds its sprite chip, DoShow places it on a
 * grid of column and row indices, DoMotion plays motions, DoWalk tweens it sideways and DoEmote
 * shows a bubble over it. XIndex and YIndex hold the current grid cell and are read elsewhere to
 * place the speech bubble, so each move has to update them. Init must run before the other calls,
 * because they all use the root it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core;
using Core.VO;
using Shared;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

				
namespace Scenes.Episode {
	public class EpisodeCharaView : BaseScript {
		[SerializeField] private GameObject chipBase;
		[SerializeField] private GameObject emoteBase;
		[SerializeField] private Image emoteBg;
		[SerializeField] private Image emote;

		/// <summary>
		/// Material差し替えを行う参照先シーン
		/// 
		/// 注意: このシーンが参照されていない場合 Material が null参照されて表示が崩れる
		/// </summary>
		[SerializeField] private Scenes.Garden.GardenAvatarChanger changer;

		/// <summary>
		/// Chip instance created under chipBase by Init; root is its sprite animation root, and
		/// every motion call goes through it.
		/// </summary>
		private GameObject chip;
		private Script_SpriteStudio_Root root;

		/// <summary>
		/// Column index into EpisodeView.CharaXs (0 to 3); YIndex below is the row index into
		/// CharaYs (0 to 2).
		/// </summary>
		public int XIndex;
		public int YIndex;

		/// <summary>
		/// Looked up on every access; it plays the emote clips.
		/// </summary>
		private Animator Anim { get { return GetComponent<Animator>(); } }

		private readonly float moveTime = 3f;

		// MARK : LIFECYCLE

		public void Init(GardenUnitVO vo, SceneAssets assets) {
			// name is always the character code
			name = vo.code.ToString();

			// Reset emote
			HideEmote();

			// In both branches root is taken from the new chip with inactive children included, so
			// later motion calls work on either kind of chip.
			if (vo.avatar.default_flg) {
				// アバター切り替えを行わず直接 Prefab を適用する場合
				chip = chipBase.AddPrefab(assets.Find<GameObject>(vo.path));
				root = chip.GetComponentInChildren<Script_SpriteStudio_Root>(true);

			} else {
				// キャラのアバターを外装に切り替える場合
				chip = chipBase.AddPrefab(changer.gameObject);
				root = chip.GetComponentInChildren<Script_SpriteStudio_Root>(true);

				// Bodyを差し替え
				root.TextureChangeTableMaterial(1, assets.Find<Sprite>(vo.body_path).texture);

				// アクセサリを差し替え
				root.TextureChangeTableMaterial(0, assets.Find<Sprite>(vo.avatar.Path(vo.shape_type)).texture);
			}

			chip.SetActive(true);

			// standing
			GameObject forward = chip.FindDeep("Forward");
			// The child named "Forward" is put on the UI layer with unit scale and zero rotation,
			// so no scale or rotation from the prefab is left on it.
			forward.layer      = LayerMask.NameToLayer("UI");
			forward.transform.localScale = new Vector3(1, 1, 1);
			forward.transform.localEulerAngles = new Vector3(0, 0, 0);
		}

		void Activate() {
			SetActive(true);
		}

		public void Deactivate() {
			SetActive(false);
		}

		// MARK : SHOW

		public void DoShow(Dictionary<string, string> options) {
			
			// x, y index
			XIndex = int.Parse( options["x"] );
			// Both option values must be present and be integers, or the dictionary or int.Parse
			// throws. For example, x "2" and y "1" put the character at (460, 0).
			YIndex = int.Parse( options["y"] );

			// x, y value
			float x = EpisodeView.CharaXs[XIndex];
			float y = EpisodeView.CharaYs[YIndex];
	
			// always activate
			Activate();

			// Placement is instant, and the character then idles on the wait_l motion.
			ShowImmediately(x, y);
			root.PlayForEpisode(UnitMotion.wait_l);
		}

		private void ShowImmediately(float x, float y) {
			rectTransform.anchoredPosition = new Vector2(x, y);
		}

		// MARK : MOTION

		public void DoMotion(string labelsString, Dictionary<string, string> options) {

			string separator = "->";
			// The "a -> b" form plays motion a once and then switches to b. A single label is
			// played options["times"] times instead.
			if (labelsString.Contains( separator )) {

				Regex             reg    = new Regex(" ");
				labelsString = reg.Replace(labelsString, String.Empty);

				// Splitting on both '-' and '>' leaves an empty piece between them, which FindAll
				// drops. For example, "a -> b" becomes "a->b" once the spaces are removed, then
				// ["a", "", "b"], then ["a", "b"].
				List<string> labels = labelsString.Split(separator.ToCharArray())
					.ToList()
					.FindAll(l => l != String.Empty)
					.ToList();

				UnitMotion fromMotion = UnitMotion.labels[ labels[0] ];
				UnitMotion toMotion = UnitMotion.labels[ labels[1] ];

				root.PlayForEpisode(fromMotion, 1, toMotion);
			} else {
				UnitMotion lMotion = UnitMotion.labels[labelsString];
				root.PlayForEpisode(lMotion, int.Parse(options["times"]));
			}
		}

		// MARK: WALK

		public IEnumerator DoWalk(Dictionary<string, string> options) {
			int toXIndex = int.Parse( options["x"] );

			// Tweens x from the current column to the target over moveTime seconds. iTween calls
			// OnUpdateDoWalk by name with each value, and that keeps the current y. For example, a
			// move from column 1 to column 2 runs x from -460 to 460.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", EpisodeView.CharaXs[XIndex],
				"to",   EpisodeView.CharaXs[toXIndex],
				"time", moveTime,
				"onupdate", "OnUpdateDoWalk",
				"oncompletetarget", gameObject));

			// XIndex takes the target at once, so a bubble shown during the walk is already placed
			// for the destination column.
			XIndex = toXIndex;
			// The wait matches the tween's duration, so the caller resumes when the walk ends.
			yield return new WaitForSeconds(moveTime);
		}

		private void OnUpdateDoWalk(float x) {
			ShowImmediately(x, rectTransform.anchoredPosition.y);
		}

		// MARK : EMOTE

		public IEnumerator DoEmote(string label, Dictionary<string, string> options, EpisodeAssets episodeAssets) {
			
			emoteBg.sprite    = episodeAssets.FindEmoteBg(options["bg"]);
			emote.sprite      = episodeAssets.FindEmote(label);

			string clipName = EmoteAnimName(options);

			emoteBase.SetActive(true);
			// The frame yielded after Play lets the Animator enter the clip before
			// WaitForAnimation starts watching layer 0.
			Anim.Play(clipName, 0);
			yield return null;
			yield return new WaitForAnimation(Anim, 0, 1);
		}

		private string EmoteAnimName(Dictionary<string, string> options) {
			string result = String.Empty;

			// Only bg "normal" maps to a clip; any other value logs an error and returns an empty
			// name.
			switch (options["bg"]) {
				case "normal": result = "EmoteNormal"; break;
			}

			if (result == String.Empty) {
				Debug.LogError("Invalid emote bg: " + options["bg"]);
			}

			return result;
		}

		public void HideEmote() {
			emoteBase.SetActive(false);
		}
	}
}
