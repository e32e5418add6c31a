using System.Collections;
using System.Linq;
using UnityEngine;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Gacha {
  /// <summary>
  /// Loads the pictures of the summon list and of a draw result into the scene's SceneAssets.
  /// </summary>
  public class GachaAssetLoader : BaseScript {
    /// <summary>
    /// Resolves with the same sceneAssets once the slides, buttons, tabs and the icons of what
    /// each button consumes are loaded.
    /// </summary>
    public IPromise<SceneAssets> Load(AvailableGachaResVO vo, SceneAssets sceneAssets) {
      var promise = new Promise<SceneAssets>();
      StartCoroutine(LoadInternal(vo, sceneAssets, promise));
      return promise;
    }

    IEnumerator LoadInternal(
        AvailableGachaResVO vo,
        SceneAssets sceneAssets,
        Promise<SceneAssets> promise) {
      yield return sceneAssets.Load(vo.SlideImagePaths(), typeof(Sprite));
      yield return sceneAssets.Load(vo.ButtonImagePaths(), typeof(Sprite));
      yield return sceneAssets.LoadAssetsFromBundleIfNotExisted(
          AssetBundles.Paths.gacha_tab, vo.TabPaths(), typeof(Sprite));
      yield return RewardVO.LoadAssets(sceneAssets, vo.GetRewardVOs());
      promise.Resolve(sceneAssets);
    }

    /// <summary>
    /// Loads what the cut-ins show: unit illustrations and summon names, and every reward's icon.
    /// </summary>
    public IEnumerator LoadForDrawResult(GachaDrawResVO vo, SceneAssets sceneAssets) {
      yield return sceneAssets.Load(vo.GetCharIllustrationAssetNames(), typeof(GameObject));
      yield return sceneAssets.LoadAssetsFromBundleIfNotExisted(
          AssetBundles.Paths.char_summon_name, vo.GetCharNameAssetNames(), typeof(Sprite));
      yield return RewardVO.LoadAssets(
          sceneAssets, vo.results.Select(r => r.GetRewardForView()).ToList());
    }
  }
}
