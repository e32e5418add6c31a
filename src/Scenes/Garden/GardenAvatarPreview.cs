/*
 * Shows one garden unit and its name in the UI, drawing it in one of two ways. Default avatars are
 * shown by cloning the unit's own SpriteStudio draw object as a separate object. Other avatars
 * re-skin the shared changer chip with body and clothing sprites. ApplyAvatarPreview switches
 * between the two and starts the wait motion on whichever is shown.
 */
using Core.VO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Garden {
	public class GardenAvatarPreview : Core.BaseScript {
		#region serialize field
		[SerializeField]
		private GardenAvatarChanger _changer;
		[SerializeField]
		private Text _name;
		[SerializeField]
		private int _previewUnitSortingOrder;
		#endregion

		#region private field
		/// <summary>
		/// Set by Show and used by every later load, so Show must run before ApplyAvatarPreview is
		/// called directly.
		/// </summary>
		private SceneAssets _sceneAssets;
		[SerializeField]
		private GameObject _defaultAvatarUnit;
		#endregion

		#region public function
		public void Show(GardenUnitVO vo, SceneAssets sceneAssets) {
			_sceneAssets = sceneAssets;
			_name.text = vo.name;
			StartCoroutine(ShowInternal(vo));
		}
		#endregion

		#region private function
		private IEnumerator ShowInternal(GardenUnitVO vo) {
			yield return ApplyAvatarPreview(vo, vo.avatar);
		}

		/// <summary>
		/// 保持されているフィールドの更新対象となる下記を変更する
		///_sceneAssets
		///_name
		///_defaultAvatarUnit
		///_defaultAssetsKeys
		/// </summary>
		public IEnumerator ApplyAvatarPreview(GardenUnitVO unitVO, GardenAvatarVO avatarVO) {
			// The old default unit is destroyed only after the new avatar is ready, so it stays
			// visible while loading. When the new avatar is also default, _defaultAvatarUnit
			// already points at the new clone by then.
			var beforeDefaultUnit = _defaultAvatarUnit;
			Script_SpriteStudio_Root spriteStudioRoot = null;
			if (avatarVO.default_flg) {
				yield return CreateDefaultUnit(unitVO);

				_changer.SetActive(false);
				spriteStudioRoot = _defaultAvatarUnit.GetComponentInChildren<Script_SpriteStudio_Root>();
			} else {
				yield return _changer.LoadAssets(unitVO, avatarVO, _sceneAssets);

				_changer.Change(unitVO, avatarVO, _sceneAssets);

				_changer.SetActive(true);
				spriteStudioRoot = _changer.chip;
			}
			Destroy(beforeDefaultUnit);

			//待機モーションをさせて更新する
			if (!spriteStudioRoot.AnimationCheckPlay()) {
				// Started only when nothing is playing, so a motion that is already running is
				// left as is.
				spriteStudioRoot.Play(Core.UnitMotion.wait_l, 0, false);
			}
		}

		private IEnumerator CreateDefaultUnit(GardenUnitVO unitVO) {
			yield return null;
			yield return _sceneAssets.LoadAsync(new List<string>() { unitVO.path }, typeof(GameObject));
			GameObject prefab = _sceneAssets.Find<GameObject>(unitVO.path);
			// The true argument finds the draw object even if it is inactive in the prefab. Only
			// that child is cloned, not the whole prefab.
			Script_SpriteStudio_ManagerDraw draw = prefab.GetComponentInChildren<Script_SpriteStudio_ManagerDraw>(true);
			GameObject go = AddPrefab(draw.gameObject);
			go.name = unitVO.avatar.code.ToString();
			// Placed on the GardenUI layer and the Garden sorting layer with the inspector order,
			// with rotation and scale reset.
			go.layer = LayerMask.NameToLayer("GardenUI");
			go.transform.rotation = Quaternion.Euler(0, 0, 0);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			var meshRenderer = go.GetComponent<MeshRenderer>();
			meshRenderer.sortingLayerName = "Garden";
			meshRenderer.sortingOrder = _previewUnitSortingOrder;
			_defaultAvatarUnit = go;
		}
		#endregion

		public void Hide()
		{
			_changer.SetActive(false);
			Destroy(_defaultAvatarUnit);
		}
	}
}
