/*
 * Static helpers that story views call for each scene entry. They switch the text background and
 * speaker plate by text_bg_type, move narrator text, dim or highlight character illustrations,
 * turn speed_type into scaled values, give slide offsets by char_position_type, and find or build
 * the background and "CharBase" objects in a background prefab. Prefabs count as characters or
 * backgrounds when their name contains Paths.illustration or Paths.story_bg. The text background
 * objects and speaker sprites are indexed by the int value of text_bg_type, so their list order
 * must follow that enum.
 */
using AssetBundles;
using Core.VO;
using Shared;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
	public class StoryUtil : Core.BaseScript
	{
		/// <summary>
		/// 話者がキャラの場合は、スピーカー表示
		/// </summary>
		public static void PrepareSpeaker(SceneVO sceneVO, GameObject textArea, List<Sprite> textSpeakerBgs, List<GameObject> textBgObjects)
		{
			var gameSpeakerBg = textArea.FindDeep<Image>("SpeakerBg", true);
			var gameTextSpeakerText = gameSpeakerBg.gameObject.FindDeep<Text>("Text");
			// Only the background whose index equals the enum's int value stays active; a value
			// outside the list leaves all of them hidden.
			for (int i = 0; i < textBgObjects.Count; i++)
			{
				textBgObjects[i].SetActive((int)sceneVO.text_bg_type == i);
			}
			gameTextSpeakerText.text = sceneVO.name;
			switch (sceneVO.text_bg_type)
			{
				case SceneVO.TextBgType.Char:
				case SceneVO.TextBgType.Enemy:
					// textSpeakerBgs needs an entry at this enum index, and the plate shows only
					// when the speaker name is non-empty.
					gameSpeakerBg.sprite = textSpeakerBgs[(int)sceneVO.text_bg_type];
					gameSpeakerBg.SetActive(sceneVO.name != string.Empty);
					break;
				case SceneVO.TextBgType.Narrator:
					gameSpeakerBg.SetActive(false);
					break;
				// Other types leave the plate as it was.
				default:
					break;
			}
		}

		/// <summary>
		/// Public static, so a change here affects every later SetTextY call.
		/// </summary>
		public static float monologOffsetY = 6f;

		public static void SetTextY(SceneVO sceneVO, float defaultY, Text text)
		{
			var rectTransform = text.GetComponent<RectTransform>();
			var position = rectTransform.anchoredPosition;
			//モノローグだったら文字をYずらす（スピーカーボードでテキストが隠れそうだから）
			switch (sceneVO.text_bg_type)
			{
				case SceneVO.TextBgType.Narrator:
					// For example, defaultY 10 becomes 16 for narrator text, while Char and Enemy
					// reset to defaultY so an earlier shift does not remain.
					rectTransform.anchoredPosition = new Vector3(position.x, defaultY + monologOffsetY, 0);
					break;
				case SceneVO.TextBgType.Char:
				case SceneVO.TextBgType.Enemy:
					rectTransform.anchoredPosition = new Vector3(position.x, defaultY);
					break;
				// Other types keep the current position.
				default:
					break;
			}
		}

		/// <summary>
		/// 話者状態初期化(キャラの場合のみ)
		/// </summary>
		public static void PrepareTextSpeaker(List<GameObject> prefabs, SceneVO sceneVO)
		{
			var illustration_path = sceneVO.illustration_path;
			for (int i = 0; i < prefabs.Count(); i++)
			{
				// Null entries and prefabs that are not characters are skipped.
				if (prefabs[i] == null || !IsChar(prefabs[i]))
				{
					continue;
				}

				var illuView = prefabs[i].GetComponent<IllustrationView>();
				// Every character is made fully opaque first.
				illuView.ChangeAlpha(1f);
				// An illustration for which IsBlack holds gets color 0 and stays so, even when it
				// is the speaker.
				if(illuView.IsBlack())
				{
					illuView.ChangeColor(0f);
					continue;
				}

				// The speaker is the prefab named exactly illustration_path: full color, the
				// scene's emotion face, and moved to the last sibling.
				if(prefabs[i].name == illustration_path)
				{
					illuView.ChangeColor(1f);
					illuView.ChangeFace(sceneVO.emotion_type);
					prefabs[i].transform.SetAsLastSibling();
					continue;
				}

				// Every other character is dimmed to 0.38.
				illuView.ChangeColor(0.38f);
			}
		}

		public static void PrepareSpeakerSibling(List<GameObject> prefabs)
		{
			int? maxIndex = null;
			for (int i = 0; i < prefabs.Count(); i++)
			{
				if (prefabs[i] == null || !IsChar(prefabs[i]))
				{
					continue;
				}
			}

			if (maxIndex != null)
			{
				prefabs[maxIndex.Value].transform.SetAsLastSibling();
			}
		}

		public static float GetTextSpeed(SceneVO sceneVO)
		{
			// With base 1/60, Normal gives 2/60 and TooQuick gives 0.02/60.
			return GetSpeed(sceneVO, 1f/60);
		}

		public static float GetBgSpeed(SceneVO sceneVO)
		{
			return GetSpeed(sceneVO, 1);
		}

		public static float GetCharSpeed(SceneVO sceneVO)
		{
			return GetSpeed(sceneVO, 1);
		}

		/// <summary>
		/// Scales the base by speed_type: SoSlow 4, Slow 3, Normal 2, Quick 1, SoQuick 0.5,
		/// TooQuick 0.02, and any other value is treated like Normal.
		/// </summary>
		public static float GetSpeed(SceneVO sceneVO, float msec)
		{
			switch (sceneVO.speed_type)
			{
				case SceneVO.SpeedType.SoSlow:
					return msec * 4;
				case SceneVO.SpeedType.Slow:
					return msec * 3;
				case SceneVO.SpeedType.Normal:
					return msec * 2;
				case SceneVO.SpeedType.Quick:
					return msec * 1;
				case SceneVO.SpeedType.SoQuick:
					return msec * 0.5f;
				case SceneVO.SpeedType.TooQuick:
					return msec * 0.02f;
				default:
					return msec * 2;
			}
		}

		public static float GetCharSlideX(SceneVO vo, float originalX)
		{
			// All left positions move 20 to the left and right positions 20 to the right;
			// originalX 100 gives 80 for Left2 and 120 for Right1.
			switch (vo.char_position_type)
			{
				case SceneVO.CharPositionType.Left1:
				case SceneVO.CharPositionType.Left2:
				case SceneVO.CharPositionType.Left3:
					return originalX - 20f;
				case SceneVO.CharPositionType.Center:
					return originalX;
				case SceneVO.CharPositionType.Right3:
				case SceneVO.CharPositionType.Right2:
				case SceneVO.CharPositionType.Right1:
					return originalX + 20f;
				default:
					return originalX;
			}
		}

		public static float GetCharSlideDist(SceneVO vo)
		{
			// Returns just the offset used by GetCharSlideX: -20, 0 or 20.
			switch (vo.char_position_type)
			{
				case SceneVO.CharPositionType.Left1:
				case SceneVO.CharPositionType.Left2:
				case SceneVO.CharPositionType.Left3:
					return -20f;
				case SceneVO.CharPositionType.Center:
					return 0;
				case SceneVO.CharPositionType.Right3:
				case SceneVO.CharPositionType.Right2:
				case SceneVO.CharPositionType.Right1:
					return 20f;
				default:
					return 0;
			}
		}

		public static bool IsChar(GameObject charPrefab)
		{
			// A substring match anywhere in the name, not only at its start.
			return charPrefab.name.IndexOf(Paths.illustration) != -1;
		}

		public static bool IsBg(GameObject bgPrefab)
		{
			return bgPrefab.name.IndexOf(Paths.story_bg) != -1;
		}

		public static GameObject GetBgPrefab(GameObject bgBase)
		{
			GameObject bg = null;
			// Walks bgBase itself and its active descendants in hierarchy order and keeps the
			// first background match, or null if there is none.
			foreach (Transform child in bgBase.GetComponentsInChildren<Transform>())
			{
				var childObj = child.gameObject;
				if (IsBg(childObj))
				{
					bg = childObj;
					break;
				}
			}

			return bg;
		}

		public static void AddCharBase(GameObject bgPrefab)
		{
			// CharBase goes under the prefab's "Bg" object, where GetCharBase looks it up by the
			// same two names.
			var bgObject = bgPrefab.FindDeep("Bg");
			GameObject charObj = new GameObject("CharBase");
			// Placed on the UI layer, centred on its parent at the local origin with unit scale
			// and a size of 1280 by 720.
			charObj.layer = LayerMask.NameToLayer("UI");
			RectTransform charBase = charObj.AddComponent<RectTransform>();
			charBase.transform.SetParent(bgObject.transform);
			charBase.transform.localPosition = new Vector3(0f, 0f, 0f);
			charBase.anchorMin = new Vector2(0.5f, 0.5f);
			charBase.anchorMax = new Vector2(0.5f, 0.5f);
			charBase.sizeDelta = new Vector2(1280f, 720f);
			charBase.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		public static GameObject GetCharBase(GameObject bgPrefab)
		{
			return bgPrefab.FindDeep("Bg").FindDeep("CharBase");
		}
	}
}
