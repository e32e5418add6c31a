/*
 * Switches the loaded cue sheet and plays its cues. SetCueSheet stops playback, unloads the
 * previously tracked sheet, loads the new one and waits for readiness. It then logs an enum
 * listing of the cues, plays the first cue and builds one button per cue. The cueContentsView
 * field must be set before use, as SoundTestScene does.
 */
using Jalriren.Cri;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using Core;
using System.Text;

namespace Scenes.Development
{
	public class SoundTestHandler: CriHandlerBase
	{
		public CueContentsView cueContentsView;

		public IEnumerator SetCueSheet(string cueSheetName)
		{
			CriAtomSource source = GetSource();
			if(source == null)
			{
				Debug.LogError("SetCueSheet, source == null");
				yield break;
			}

			// Selecting the sheet already on the source changes nothing.
			if(source.cueSheet == cueSheetName)
				yield break;

			source.loop = false;
			Stop();
			UnloadCueSheet();
			// The sheet being left is recorded here so that the next switch can unload it.
			_lastCueSheet = source.cueSheet;
			LoadCueSheet(cueSheetName);

			cueContentsView.cueListView.RemoveAll();

			yield return new WaitUntil(() => CheckReady());

			CriAtomExAcb acb = CriAtom.GetAcb(cueSheetName);
			if(acb == null)
			{
				Debug.LogError("CriUtil.GetCueSheetInfo, acb == null, cueSheetName:" + cueSheetName);
				yield break;
			}

			CriAtomEx.CueInfo[] infoList = acb.GetCueInfoList();

			OutputSource(cueSheetName, infoList);

			Play(infoList[0]);
			// The first cue's first category is what labels the sheet in the view.
			cueContentsView.SetCueSheetInfoText(infoList[0].categories[0], cueSheetName);

			CreateCueButtons(infoList);
		}

		string _lastCueSheet;

		/// <summary>
		/// When the recorded sheet is still the source's current sheet, it is only forgotten, not
		/// unloaded.
		/// </summary>
		void UnloadCueSheet()
		{
			if(_lastCueSheet == GetSource().cueSheet)
			{
				_lastCueSheet = null;
				return;
			}

			if(!string.IsNullOrEmpty(_lastCueSheet))
			{
				CriJalrirenManager.Instance.UnloadCueSheet(_lastCueSheet);
				_lastCueSheet = null;
			}
		}

		void CreateCueButtons(CriAtomEx.CueInfo[] cueInfoList)
		{
			Transform trans = cueContentsView.cueListView.transform;
			foreach(CriAtomEx.CueInfo cueInfo in cueInfoList)
			{
				UnityAction onClick = new UnityAction(() =>
				{
					// Each iteration captures its own cueInfo, so each button plays its own cue.
					Play(cueInfo);
				});
				string buttonText = string.Format("{0}: {1}", cueInfo.id, cueInfo.name);
				cueContentsView.CreateButton(trans, buttonText, onClick);
			}
		}

		void Play(CriAtomEx.CueInfo cueInfo)
		{
			Stop();
			PlayAsync(cueInfo.id);
			cueContentsView.SetPlayingCueName(cueInfo.name);
		}

		void OutputSource(string cueSheetName, CriAtomEx.CueInfo[] infoList)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("public enum ");
			sb.Append(cueSheetName.SnakeToUpperCamel());
			sb.Append(" {\n");
			foreach(CriAtomEx.CueInfo cueInfo in infoList)
			{
				// Builds one enum member per cue, named from the cue name and valued by the cue
				// id.
				sb.AppendFormat("    {0} = {1},\n", cueInfo.name.SnakeToUpperCamel(), cueInfo.id);
			}
			sb.Append("}\n");

			Debug.Log(sb.ToString());
		}
	}
}
