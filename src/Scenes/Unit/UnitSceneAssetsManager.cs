/*
 * Loads the sprites and illustration prefabs a unit screen needs before it is shown. It keeps a
 * per-category record of paths already requested, so a repeated screen only fetches what is new.
 * Each public Load*Internal coroutine clears loadedAssets, yields its category loaders one after
 * another, invokes the callback and only then sets loadedAssets back to true. Every category
 * loader filters its paths through BuildUnloadAssetNames. Illustrations, summon names and title
 * icons are then trimmed through UnloadLoadedListFirst, while face and item icons are only
 * forgotten by Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.VO;

using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Unit {

  public class UnitSceneAssetsManager : BaseScript {

    /// <summary>
    /// False while a Load*Internal coroutine is running; it turns true only after the callback
    /// returns, so code inside the callback still sees false.
    /// </summary>
    public bool loadedAssets { get; private set; }

    /// <summary>
    /// Looked up on every access, so a UnitScene component must be on the same GameObject whenever
    /// a loader runs.
    /// </summary>
    private SceneAssets sceneAssets => GetComponent<UnitScene>().sceneAssets;

    /// <summary>
    /// Each list records the paths already handed to sceneAssets, oldest first; the order matters
    /// because UnloadLoadedListFirst evicts index 0.
    /// </summary>
    private List<string> loadedUnitFacePaths = new List<string> { };
    private List<string> loadedUnitIllustrationPaths = new List<string> { };
    private List<string> loadedUnitSummonNamePaths = new List<string> { };
    private List<string> loadedUnitTitleIconPaths = new List<string> { };
    private List<string> loadedItemIconPaths = new List<string> { };

    /// <summary>
    /// Only forgets the recorded paths and unloads nothing, so the next request fetches every path
    /// again.
    /// </summary>
    public override void Dispose() {

      loadedAssets = false;
      loadedUnitFacePaths = new List<string> { };
      loadedUnitIllustrationPaths = new List<string> { };
      loadedUnitSummonNamePaths = new List<string> { };
      loadedUnitTitleIconPaths = new List<string> { };
      loadedItemIconPaths = new List<string> { };
    }
    
    public IEnumerator LoadAssetsInternal(UnitsResVO vo, UnityAction<UnitsResVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      yield return BuildUnitFaceSpriteAssets(vo.units);

      // The callback runs after every yield above, so the assets it looks up have been requested
      // and loaded.
      callback(vo);
      loadedAssets = true;
    }
    
    public IEnumerator LoadDetailAssetInternal(UnitVO unitVO, UnityAction<UnitVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      var illustrationPaths = new List<string> { unitVO.illustration_path };
      yield return BuildUnitIllustrationAssets(illustrationPaths);
      var unitVOs = new List<UnitVO> { unitVO };
      yield return BuildUnitFaceSpriteAssets(unitVOs);
      yield return BuildUnitCatalogNameSpriteAssets(unitVOs);

      callback(unitVO);
      loadedAssets = true;
    }

    public IEnumerator LoadEvolveAssetsInternal(UnitShowEvolveResVO vo, UnityAction<UnitShowEvolveResVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      var illustrationPaths = new List<string> { vo.unit.illustration_path };
      yield return BuildUnitIllustrationAssets(illustrationPaths);
      var unitVOs = new List<UnitVO> { vo.unit };
      yield return BuildUnitCatalogNameSpriteAssets(unitVOs);
      var itemVOs = vo.evolve_items;
      yield return BuildItemIconSpriteAssets(itemVOs);

      callback(vo);
      loadedAssets = true;
    }

    public IEnumerator LoadComposeInternal(UnitShowComposeResVO vo, UnityAction<UnitShowComposeResVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      var illustrationPaths = new List<string> { vo.unit.illustration_path };
      yield return BuildUnitIllustrationAssets(illustrationPaths);
      var unitVOs = new List<UnitVO> { vo.unit };
      yield return BuildUnitCatalogNameSpriteAssets(unitVOs);
      var itemVOs = vo.compose_items;
      yield return BuildItemIconSpriteAssets(itemVOs);

      callback(vo);
      loadedAssets = true;
    }

    public IEnumerator LoadSkinInternal(UnitShowSkinResVO vo, UnityAction<UnitShowSkinResVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      var avatarPaths = vo.unit.avatars.Select(avatarVO => UnitVO.IllustrationPath(avatarVO.code)).Distinct().ToList();
      // Paths are built from each avatar code rather than from the unit's own illustration_path,
      // and deduplicated so avatars sharing a code request one prefab.
      yield return BuildUnitIllustrationAssets(avatarPaths);
      var unitVOs = new List<UnitVO> { vo.unit };
      yield return BuildUnitCatalogNameSpriteAssets(unitVOs);

      callback(vo);
      loadedAssets = true;
    }

    public IEnumerator LoadCustomInternal(UnitShowCustomResVO vo, UnityAction<UnitShowCustomResVO> callback) {

      loadedAssets = false;

      // アセットを読み込み
      var illustrationPaths = new List<string> { vo.unit.illustration_path };
      yield return BuildUnitIllustrationAssets(illustrationPaths);
      // Items required by all customs are flattened into one list; repeated icon paths are dropped
      // again in BuildItemIconSpriteAssets.
      var itemVOs = vo.customs.SelectMany(c => c.require_items).Distinct().ToList();
      yield return BuildItemIconSpriteAssets(itemVOs);
      var unitVOs = new List<UnitVO> { vo.unit };
      yield return BuildUnitCatalogNameSpriteAssets(unitVOs);
      // 称号
      var unitTitleIconPaths = new List<string> { vo.unit.title.icon_path };
      yield return BuildUnitTitleIconSpriteAssets(unitTitleIconPaths);
      // Only customs whose avatar code is above zero contribute a title icon; a path equal to the
      // unit's own title, requested just before, is skipped by BuildUnloadAssetNames.
      var titlePaths = vo.customs.Where(c => c.avatar.code > 0).ToList().Select(c => c.title.icon_path).Distinct().ToList();
      yield return BuildUnitTitleIconSpriteAssets(titlePaths);

      callback(vo);
      loadedAssets = true;
    }

    // ユニットアイコンアセット
    private IEnumerator BuildUnitFaceSpriteAssets(List<UnitVO> unitVOs) {

      // Face icons are never evicted, so this record grows until Dispose.
      List<string> faceIconPaths = unitVOs.Select(unitVO => unitVO.face_icon_path).Distinct().ToList();
      List<string> buildSpriteFacePaths = BuildUnloadAssetNames(faceIconPaths, loadedUnitFacePaths);
      if (0 < buildSpriteFacePaths.Count) {
        yield return sceneAssets.LoadAssetsFromBundle(
          AssetBundles.Paths.char_face_icon, buildSpriteFacePaths, typeof(Sprite));
      }
    }

    // キャラクター立ち絵アセット
    private IEnumerator BuildUnitIllustrationAssets(List<string> illustrationPaths) {

      List<string> buildIllustrationPaths = BuildUnloadAssetNames(illustrationPaths, loadedUnitIllustrationPaths);
      if (0 < buildIllustrationPaths.Count) {
        // Illustrations are prefabs loaded through Load, not sprites taken from a named bundle.
        yield return sceneAssets.Load(buildIllustrationPaths, typeof(GameObject));
        // Eviction runs after the load and drops at most one path per call: a record of 3 that
        // gains 2 paths grows to 5 and falls to 4, and an empty record that gains 5 drops the
        // first path of this same batch.
        UnloadLoadedListFirst(loadedUnitIllustrationPaths);
      }
    }

    // 召喚名アセット
    private IEnumerator BuildUnitCatalogNameSpriteAssets(List<UnitVO> unitVOs) {

      List<string> SummonNamePaths = unitVOs.Select(unitVO => unitVO.summon_name_path).Distinct().ToList();
      List<string> buildSummonNamePaths = BuildUnloadAssetNames(SummonNamePaths, loadedUnitSummonNamePaths);
      if (0 < buildSummonNamePaths.Count) {
        yield return sceneAssets.LoadAssetsFromBundle(
          AssetBundles.Paths.char_summon_name, buildSummonNamePaths, typeof(Sprite));
        UnloadLoadedListFirst(loadedUnitSummonNamePaths);
      }
    }

    // 消費アイテムアセット
    private IEnumerator BuildItemIconSpriteAssets(List<ItemVO> itemVOs) {

      // Item icons, like face icons, stay recorded until Dispose.
      List<string> itemIconPaths = itemVOs.Select(itemVO => itemVO.icon_path).Distinct().ToList();
      List<string> buildItemIconPaths = BuildUnloadAssetNames(itemIconPaths, loadedItemIconPaths);
      if (0 < buildItemIconPaths.Count) {
        yield return sceneAssets.LoadAssetsFromBundle(
          AssetBundles.Paths.item_icon, buildItemIconPaths, typeof(Sprite));
      }
    }
    
    // 称号アイコンアセット
    private IEnumerator BuildUnitTitleIconSpriteAssets(List<string> titleIconPaths) {
      
      List<string> buildUnitTitleIconPaths = BuildUnloadAssetNames(titleIconPaths, loadedUnitTitleIconPaths);
      if (0 < buildUnitTitleIconPaths.Count) {
        yield return sceneAssets.LoadAssetsFromBundle(
          AssetBundles.Paths.title_icon, buildUnitTitleIconPaths, typeof(Sprite));
        // This passes loadedUnitTitleIconPaths, so the oldest recorded title icon is evicted once
        // more than three paths are recorded.
        UnloadLoadedListFirst(loadedUnitTitleIconPaths);
      }
    }

    /// <summary>
    /// Returns the paths not yet in loadedList and records them there at once, before any load
    /// starts. A path repeated in pathList is caught on its second occurrence because the first was
    /// already added. Example: pathList [a, b, a] with loadedList [b] returns [a] and leaves
    /// loadedList [b, a].
    /// </summary>
    private List<string> BuildUnloadAssetNames(List<string> pathList, List<string> loadedList) {

      var buildList = new List<string>();
      foreach (var path in pathList) {
        if (!loadedList.Any(name => name == path)) {
          buildList.Add(path);
          loadedList.Add(path);
        }
      }
      return buildList.Distinct().ToList();
    }

    /// <summary>
    /// Treats loadedList as a queue. When it holds more than three paths, the oldest one is removed
    /// and unloaded from sceneAssets, and Resources.UnloadUnusedAssets is started.
    /// </summary>
    private void UnloadLoadedListFirst(List<string> loadedList) {

      if (3 < loadedList.Count) {
        var unloadAssetName = loadedList[0];
        loadedList.Remove(unloadAssetName);
        sceneAssets.UnloadAssets(new List<string> { unloadAssetName });
        Debug.Log("UnloadAssetName : " + unloadAssetName);
        Resources.UnloadUnusedAssets();
      }
    }
  }
}
