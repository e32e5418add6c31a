/*
 * Spawns the cut-in prefab that matches an enhance outcome, shows it behind a cover object and
 * returns a promise for it. When the cut-in finishes, the promise is resolved first; then the
 * panel is hidden, the cut-in destroyed and the cover removed.
 */
using System.Collections.Generic;
using System.Dynamic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	public class EnhanceResultCutInController : BaseScript
	{
		[SerializeField] private List<GameObject> _successCutInPrefabs;
		[SerializeField] private List<GameObject> _failureCutInPrefabs;
		[SerializeField] private int _normalPrefabIndex;
		[SerializeField] private int _guardPrefabIndex;
		[SerializeField] private Button _finishButton;

		[SerializeField] private GameObject _cover;
		[SerializeField] private EnhanceBeforeAfterPanel _beforeAfterPanel;

		/// <summary>
		/// The cover stays active for the whole cut-in and is cleared only in OnCutInFinish.
		/// </summary>
		public Promise<EnhanceResultCutIn> ShowCutIn(WeaponVO vo, bool succeeded, bool guarded, SceneAssets sceneAssets)
		{
			var promise = new Promise<EnhanceResultCutIn>();
			_cover.SetActive(true);
			var cutIn = AddPrefab<EnhanceResultCutIn>(GetCutInPrefab(succeeded, guarded));
			cutIn.Show(vo, sceneAssets, _finishButton, _beforeAfterPanel, () =>
			{
				promise.Resolve(cutIn);
				OnCutInFinish(cutIn);
			});
			return promise;
		}

		void OnCutInFinish(EnhanceResultCutIn cutIn)
		{
			_beforeAfterPanel.Hide();
			Destroy(cutIn.gameObject);
			_cover.SetActive(false);
		}

		/// <summary>
		/// Success picks the list and guarded picks the index: a success without guard gives
		/// _successCutInPrefabs[_normalPrefabIndex].
		/// </summary>
		GameObject GetCutInPrefab(bool succeeded, bool guarded)
		{
			var prefabs = succeeded ? _successCutInPrefabs : _failureCutInPrefabs;
			return prefabs[guarded ? _guardPrefabIndex : _normalPrefabIndex];
		}
	}
}
