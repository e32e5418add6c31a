/*
 * Loads the assets the catalog screens need and records which paths it has already requested, so
 * later loads skip them. Each public coroutine clears loadedAssets, yields its build steps in
 * order, invokes the callback with the response VO, and only then sets loadedAssets to true. The
 * build steps use BuildUnloadAssetNames to filter out known paths. The illustration, summon name
 * and chip lists are also trimmed to a few recent entries, while the face and region lists only
 * grow until Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

namespace Scenes.Catalog
{
    public class CatalogSceneAssetsManager : BaseScript
    {
        /// <summary>
        /// False while a load coroutine is running; it becomes true only after the callback has
        /// returned.
        /// </summary>
        public bool loadedAssets { get; private set; }

        private SceneAssets sceneAssets { get { return GetComponent<CatalogScene>().sceneAssets; } }

        private List<string> loadedUnitFacePaths = new List<string>();
        private List<string> loadedUnitIllustrationPaths = new List<string>();
        private List<string> loadedUnitCatalogNamePaths = new List<string>();
        private List<string> loadedUnitChipPaths = new List<string>();
        private List<string> loadedRegionImagePaths = new List<string>();

        /// <summary>
        /// Only the tracking lists are replaced, so the next loads request every path again. Assets
        /// already held by the scene assets are not unloaded here.
        /// </summary>
        public override void Dispose()
        {
            loadedAssets = false;

            loadedUnitFacePaths = new List<string>();
            loadedUnitIllustrationPaths = new List<string>();
            loadedUnitCatalogNamePaths = new List<string>();
            loadedUnitChipPaths = new List<string>();
            loadedRegionImagePaths = new List<string>();
        }

        public IEnumerator LoadUnitAssetsInternal(UnitCatalogVO vo, UnityAction<UnitCatalogVO> callback)
        {
            loadedAssets = false;

            yield return BuildUnitFaceSpriteAssets(vo.units);

            callback(vo);
            loadedAssets = true;
        }

        public IEnumerator LoadUnitDetailAssetsInternal(CatalogUnitResVO vo, UnityAction<CatalogUnitResVO> callback)
        {
            loadedAssets = false;

            // Detail loads wrap single paths and units in one-item lists, so they go through the
            // same filtering as bulk loads.
            var illustrationPaths = new List<string>() { vo.unit.illustration_path };
            yield return BuildUnitIllustrationAssets(illustrationPaths);

            var units = new List<UnitVO>() { vo.unit };
            yield return BuildUnitCatalogNameSpriteAssets(units);
            yield return BuildUnitChipSpriteAssets(units);

            callback(vo);
            loadedAssets = true;
        }

        public IEnumerator LoadStoryAssetsInternal(CatalogStoryResVO vo, UnityAction<CatalogStoryResVO> callback)
        {
            loadedAssets = false;

            yield return BuildRegionImageNames(vo.regions);

            callback(vo);
            loadedAssets = true;
        }

        public IEnumerator LoadEnemyAssetsInternal(EnemyCatalogVO vo, UnityAction<EnemyCatalogVO> callback)
        {
            loadedAssets = false;

            yield return BuildEnemyFaceSpriteAssets(vo.catalogs);

            callback(vo);
            loadedAssets = true;
        }

        public IEnumerator LoadEnemyDetailAssetsInternal(CatalogEnemyResVO vo, UnityAction<CatalogEnemyResVO> callback)
        {
            loadedAssets = false;

            var illustrationPaths = new List<string>() { vo.catalog.illustration_path };
            yield return BuildUnitIllustrationAssets(illustrationPaths);

            yield return RewardVO.LoadAssets(sceneAssets, vo.catalog.drop_rewards);

            callback(vo);
            loadedAssets = true;
        }

        private IEnumerator BuildUnitFaceSpriteAssets(List<UnitVO> unitVOs)
        {
            // Distinct collapses units that share a face icon, so each path is requested at most
            // once.
            var faceIconPaths = unitVOs.Select(unitVO => unitVO.face_icon_path).Distinct().ToList();
            // Shares loadedUnitFacePaths with BuildEnemyFaceSpriteAssets, so a path recorded by
            // either one is skipped by the other.
            var buildSpriteFacePaths = BuildUnloadAssetNames(faceIconPaths, loadedUnitFacePaths);
            // With nothing new to load, the coroutine ends without calling the scene assets.
            if (buildSpriteFacePaths.Count <= 0) { yield break; }
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, buildSpriteFacePaths, typeof(Sprite));
        }

        private IEnumerator BuildUnitIllustrationAssets(List<string> illustrationPaths)
        {
            var buildIllustrationPaths = BuildUnloadAssetNames(illustrationPaths, loadedUnitIllustrationPaths);
            if (buildIllustrationPaths.Count <= 0) { yield break; }
            yield return sceneAssets.Load(buildIllustrationPaths, typeof(GameObject));
            // Trimming runs after the load, so the list briefly holds the new path plus the older
            // ones before the oldest is dropped.
            UnloadLoadedListFirst(loadedUnitIllustrationPaths);
        }

        private IEnumerator BuildUnitCatalogNameSpriteAssets(List<UnitVO> unitVOs)
        {
            var catalogNamePaths = unitVOs.Select(unitVO => unitVO.summon_name_path).Distinct().ToList();
            var buildCatalogNamePaths = BuildUnloadAssetNames(catalogNamePaths, loadedUnitCatalogNamePaths);
            if (buildCatalogNamePaths.Count <= 0) { yield break; }
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_summon_name, buildCatalogNamePaths, typeof(Sprite));
            UnloadLoadedListFirst(loadedUnitCatalogNamePaths);
        }

        private IEnumerator BuildUnitChipSpriteAssets(List<UnitVO> unitVOs)
        {
            var unitChipPaths = unitVOs.Select(unitVO => unitVO.chip_path).Distinct().ToList();
            var buildUnitChipPaths = BuildUnloadAssetNames(unitChipPaths, loadedUnitChipPaths);
            if (buildUnitChipPaths.Count <= 0) { yield break; }
            yield return sceneAssets.Load(buildUnitChipPaths, typeof(GameObject));
            UnloadLoadedListFirst(loadedUnitChipPaths);
        }

        private IEnumerator BuildEnemyFaceSpriteAssets(List<EnemyCatalogDetailVO> EnemyCatalogDetailVOs)
        {
            var faceIconPaths = EnemyCatalogDetailVOs.Select(enemyCatalog => enemyCatalog.face_icon_path).Distinct().ToList();
            var buildSpriteFacePaths = BuildUnloadAssetNames(faceIconPaths, loadedUnitFacePaths);
            if (buildSpriteFacePaths.Count <= 0) { yield break; }
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.enemy_face_icon, buildSpriteFacePaths, typeof(Sprite));
        }

        private IEnumerator BuildRegionImageNames(List<RegionVO> regions)
        {
            // Thumbnail and full image paths of every region are merged into one deduplicated list
            // and loaded as sprites.
            var regionImagePaths = regions.Select(region => region.thumb_path).Concat(regions.Select(region => region.image_path)).Distinct().ToList();
            var buildregionImagePaths = BuildUnloadAssetNames(regionImagePaths, loadedRegionImagePaths);

            if (buildregionImagePaths.Count <= 0) { yield break; }
            yield return sceneAssets.Load(buildregionImagePaths, typeof(Sprite));
        }

        /// <summary>
        /// Returns the paths in pathList that are not yet in loadedList, and records each one in
        /// loadedList right away, before any load has run. Example: pathList [a, b, a] with
        /// loadedList [b] returns [a] and leaves loadedList as [b, a], because the second a is then
        /// already found.
        /// </summary>
        private List<string> BuildUnloadAssetNames(List<string> pathList, List<string> loadedList)
        {
            var pathLists = new List<string>();

            foreach (var path in pathList)
            {
                var exist = loadedList.Any(name => name == path);
                if (!exist)
                {
                    pathLists.Add(path);
                    loadedList.Add(path);
                }
            }

            return pathLists.Distinct().ToList();
        }

        /// <summary>
        /// Keeps a list near three entries by dropping its oldest path. With four entries, the
        /// first one is removed and unloaded, leaving three. Only one entry is removed per call, so
        /// adding two paths to a list of three and then calling this once leaves four.
        /// </summary>
        private void UnloadLoadedListFirst(List<string> loadedList)
        {
            if (loadedList.Count > 3)
            {
                var removeCode = loadedList[0];
                loadedList.Remove(removeCode);
                sceneAssets.UnloadAssets(new List<string>() { removeCode });
                Debug.Log("UnloadAssetName : " + removeCode);
                // Resources.UnloadUnusedAssets asks Unity to free loaded objects that are no
                // longer referenced, including the asset just dropped if nothing else uses it.
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
