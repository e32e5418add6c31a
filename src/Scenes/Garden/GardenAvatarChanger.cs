/*
 * Re-skins a SpriteStudio character chip by swapping the textures in two material table slots, one
 * for the body and one for the clothing, chosen by the serialized IDs. LoadAssets loads whichever
 * of the two sprites the scene cache lacks. It must finish before Change, because ChangeBody and
 * ChangeClothing read the sprites with Find and use their textures directly. The clothing sprite
 * path comes from the avatar combined with the unit's shape_type.
 */
using UnityEngine;
using System.Collections;
using
System.Collections.Generic;
using Core.VO;

namespace Scenes.Garden {
	public class GardenAvatarChanger:Core.BaseScript {
		[SerializeField]
		private Script_SpriteStudio_Root _chip;

		[SerializeField]
		private int _bodyMaterialID;
		[SerializeField]
		private int _clothingMaterialID;

		#region public function
		public Script_SpriteStudio_Root chip {
			get {
				return _chip;
			}
		}

		public void Change(GardenUnitVO vo, GardenAvatarVO avatarVO, SceneAssets sceneAssets) {
			ChangeBody(vo, sceneAssets);
			ChangeClothing(vo, avatarVO, sceneAssets);
		}

		public IEnumerator LoadAssets(GardenUnitVO vo, GardenAvatarVO avatarVO, SceneAssets sceneAssets) {
			yield return LoadBodyIfNeeded(vo, sceneAssets);
			yield return LoadClothingIfNeeded(vo, avatarVO, sceneAssets);
		}

		public void ChangeBody(GardenUnitVO vo, SceneAssets sceneAssets) {
			Sprite sprite = sceneAssets.Find<Sprite>(vo.body_path);
			// A failed swap only logs the chip's material table count.
			if(!_chip.TextureChangeTableMaterial(_bodyMaterialID, sprite.texture)) {
				Debug.LogError("TextureChange Failure: Count:" + _chip.CountGetTextureTableMaterial());
			}
		}

		private IEnumerator LoadBodyIfNeeded(GardenUnitVO vo, SceneAssets sceneAssets) {
			// Returns at once when the body sprite is already cached, so repeated previews of the
			// same unit load nothing.
			if (sceneAssets.Find<Sprite>(vo.body_path) != null) {
				yield break;
			}
			var list = new List<string>() { vo.body_path };
			yield return sceneAssets.LoadAsync(list, typeof(Sprite));
		}

		public void ChangeClothing(GardenUnitVO vo, GardenAvatarVO avatarVO, SceneAssets sceneAssets) {
			Sprite sprite = sceneAssets.Find<Sprite>(avatarVO.Path(vo.shape_type));
			if(!_chip.TextureChangeTableMaterial(_clothingMaterialID, sprite.texture)) {
				Debug.LogError("TextureChange Failure: Count:" + _chip.CountGetTextureTableMaterial());
			}
		}

		private IEnumerator LoadClothingIfNeeded(GardenUnitVO vo, GardenAvatarVO avatarVO, SceneAssets sceneAssets) {
			// Checks the same shape-dependent path that ChangeClothing later reads.
			if (sceneAssets.Find<Sprite>(avatarVO.Path(vo.shape_type)) != null) {
				yield break;
			}
			var list = new List<string>() { avatarVO.Path(vo.shape_type) };
			yield return sceneAssets.LoadAsync(list, typeof(Sprite));
		}
		#endregion
	}
}
