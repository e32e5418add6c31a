/*
 * Base component that owns one CriAtomSource, gets its cue sheet loaded, and forwards play, stop
 * and pause to it. GetSource creates the source lazily, either on this object or, when
 * _playBetweenScene is set, under the manager's shared parent so it can outlive the scene.
 * LoadCueSheet tries an embedded file, then a downloaded one, and otherwise starts a download
 * coroutine that calls LoadCueSheet again. The _ready flag records success and gates Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Jalriren.Cri
{
	public class CriHandlerBase : MonoBehaviour
	{
		[SerializeField]
		protected bool _playBetweenScene;

		bool AutoInstallCueSheet;

		private CriAtomSource _source;

		protected bool _ready = false;

		/// <summary>
		/// Incremented after each loader run that leaves the sheet uninstalled. LoadCueSheet stops
		/// and resets it once it reaches 3.
		/// </summary>
		protected int loadFailedCount = 0;

		protected CriAtomSource GetSource()
		{
			if (_source != null)
			{
				return _source;
			}
			// Sources made through the manager live on its AtomSources object. That is why
			// OnDestroy and Unload hand them to RemoveSource instead of destroying them directly.
			_source = _playBetweenScene
				? CriJalrirenManager.Instance.AddSource()
				: gameObject.AddComponent<CriAtomSource>();
			
			return _source;
		}

		protected virtual void Awake()
		{
			AutoInstallCueSheet = true;
			GetSource();
		}

		protected virtual void OnDestroy()
		{
			if (_source != null && _source.gameObject != null)
			{
				if (_playBetweenScene)
				{
					CriJalrirenManager.Instance.RemoveSource(_source);
				}
				else
				{
					Destroy(_source);
				}
			}
		}

		UnityEngine.Coroutine installCo = null;

		public virtual void LoadCueSheet(string cuesheet)
		{
			if (string.IsNullOrEmpty(cuesheet))
			{
				return;
			}
            _ready = false;
            
            // 失敗したらストップして失敗のカウントをゼロにしてしまう
            if (loadFailedCount >= 3)
            {
	            Stop();
	            Debug.Log($"CueSheet Name : {cuesheet} could not install...Count{loadFailedCount}, Ready : {_ready}");
	            loadFailedCount = 0;
	            return;
            }

			// ビルド時に組み込んだファイルがあれば、それを使用する
			if (CriJalrirenManager.Instance.IsEmbedInstalled(cuesheet))
			{
				var crCueSheet = CriJalrirenManager.Instance.AddCueSheet(cuesheet);
				if (crCueSheet != null)
				{
					GetSource().cueSheet = cuesheet;
					_ready = true;
				}
				else
				{
					Debug.LogError("CriHandlerBase.LoadCueSheet, cuesheet == null, name:" + cuesheet);
				}
				
				return;
			}
			
			// ダウンロードしたファイルがあれば、それを使用する
			if (CriJalrirenManager.Instance.IsCueInstalled(cuesheet))
			{
				var crCueSheet = CriJalrirenManager.Instance.AddCueSheet(cuesheet);
				if (crCueSheet != null)
				{
					GetSource().cueSheet = cuesheet;
					_ready = true;
				}
				else
				{
					Debug.LogError("CriHandlerBase.LoadCueSheet, cuesheet == null, name:" + cuesheet);
				}
			}
			else if (AutoInstallCueSheet)
			{
				// Only one install coroutine runs per handler, so a newer request stops the
				// earlier one.
				if (installCo != null)
				{
					StopCoroutine(installCo);
				}
				
				installCo = StartCoroutine(InstallCueSheet(cuesheet));
			}
			else
			{
				Debug.LogError($"[CriHandler] CueSheet is not loaded. cuesheet={cuesheet}");
			}
		}

		IEnumerator AddCueSheet(string cuesheet)
		{
			var crCueSheet = CriJalrirenManager.Instance.AddCueSheet(cuesheet);
			if (crCueSheet == null)
			{
				yield break;
			}
			
			while (crCueSheet.IsLoading)
			{
				yield return null;
			}

			GetSource().cueSheet = cuesheet;
			_ready = true;
		}

		IEnumerator InstallCueSheet(string cuesheet)
		{
			yield return CriJalrirenManager.Instance.WaitForIdle();
			CriJalrirenManager.Instance.RegisterCueToLoader(cuesheet);
			yield return CriJalrirenManager.Instance.StartLoader(() =>
			{
				CountUpFailedToLoad(cuesheet);
			});
			// Retries through LoadCueSheet, which either finds the downloaded files or installs
			// again. Example: three failed runs raise loadFailedCount to 3, and the next call
			// stops the source and resets the count to 0.
			LoadCueSheet(cuesheet);
		}

		private void CountUpFailedToLoad(string cueSheet)
		{
			if (!CriJalrirenManager.Instance.IsCueInstalled(cueSheet))
			{
				loadFailedCount++;
			}
		}

		public virtual void Unload()
		{
			CriJalrirenManager.Instance.UnloadCueSheet(_source.cueSheet);
			if (_playBetweenScene)
			{
				CriJalrirenManager.Instance.RemoveSource(_source);
			}
			else
			{
				Destroy(_source);
			}
			_source = null;
		}

		public bool CheckReady()
		{
            // Readiness also drops when the manager no longer holds the sheet, and it stays false
            // until a later LoadCueSheet succeeds.
            _ready &= CriJalrirenManager.Instance.IsCueSheetLoaded(_source.cueSheet);
			return _ready;
		}

		public void Play(int cueId = 0)
		{
			if (CheckReady())
			{
				_source.Play(cueId);
			}
			else
			{
				Stop();
			}
		}

		public void Play(string cueName)
		{
			if (CheckReady())
			{
				_source.Play(cueName);
			}
			else
			{
				Stop();
			}
		}

		public void PlayAsync(int cueId)
		{
			StartCoroutine(WaitReady(() =>
			{
				Play(cueId);
			}));
		}

		public void PlayAsync(string cueName)
		{
			StartCoroutine(WaitReady(() =>
			{
				Play(cueName);
			}));
		}

		bool _stopped = false;

		/// <summary>
		/// Polls every frame until _ready is true. A Stop in the meantime sets _stopped, and the
		/// coroutine exits without playing. The flag is cleared at the start, so a Stop issued
		/// before PlayAsync does not cancel it.
		/// </summary>
		IEnumerator WaitReady(Action onReady)
		{
			_stopped = false;
			while (!_ready)
			{
				yield return null;
				if (_stopped)
				{
					_stopped = false;
					yield break;
				}
			}
			onReady();
		}

		public void Stop()
		{
			_stopped = true;
			if (_source != null)
			{
				_source.Stop();
			}
		}

		public void Pause(bool sw)
		{
			if (_source != null)
			{
				_source.Pause(sw);
			}
		}

		public bool IsPlaying
		{
			get
			{
				return _source.status == CriAtomSource.Status.Playing;
			}
		}
		
		public bool IsPlayEnd
		{
			get
			{
				return _source.status == CriAtomSource.Status.PlayEnd;
			}
		}
	}
}
