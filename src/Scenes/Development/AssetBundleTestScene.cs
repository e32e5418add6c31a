/*
 * A development viewer for asset bundles fetched from a server URL. Once the loader is
 * initialised, it groups every bundle name by the text before its first slash. It lists those
 * groups in one dropdown and the bundles or assets of the chosen group in a second, then shows the
 * picked asset as a sprite or an instantiated prefab. Picking a kind rebuilds the asset dropdown
 * and its change listener, so the listener matches the list on screen. Text filters narrow either
 * dropdown, enemy_chip and char_chip prefabs get a motion picker, and keys or buttons step through
 * assets.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Development
{
    public class AssetBundleTestScene : BaseScene
    {
        [SerializeField]
        Dropdown
            kindDropdown;
        [SerializeField]
        Dropdown
            assetDropdown;
        [SerializeField]
        InputField
            kindFilter;
        [SerializeField]
        InputField
            assetFilter;
        [SerializeField]
        Button
            filterButton;
        [SerializeField]
        Dropdown
            motionDropdown;
        [SerializeField]
        Button
            prevButton;
        [SerializeField]
        Button
            nextButton;
        [SerializeField]
        GameObject
            filterDialog;
        [SerializeField]
        Image
            image;
        [SerializeField]
        Transform
            prefabArea;
        [SerializeField]
        RectTransform
            uGUIPrefabArea;

        /// <summary>
        /// Animator state names offered in the motion picker for enemy_chip prefabs; the picker's
        /// index maps straight into this list.
        /// </summary>
        List<string> enemy_motions = new List<string> { "astay_f", "attack_f" };

        /// <summary>
        /// Names backing the asset dropdown: bundle names for a multi-bundle group, or asset names
        /// inside a single bundle. The asset filter reads this field, so it filters whichever list
        /// was set last.
        /// </summary>
        private List<string> assetDropdownList;
        /// <summary>
        /// Group keys for the kind dropdown before any filtering; the kind filter always matches
        /// against this full list.
        /// </summary>
        private List<string> kindDropdownList;

        private Shared.AssetLoader _assetLoader;
        /// <summary>
        /// Fetched from this GameObject on first use and cached; Dispose clears the cached field.
        /// </summary>
        public Shared.AssetLoader assetLoader
        {
            get
            {
                if (_assetLoader == null)
                {
                    _assetLoader = GetComponent<Shared.AssetLoader>();
                }
                return _assetLoader;
            }
        }

        /// <summary>
        /// Opens the AssetBundleTest scene in place of all loaded scenes, then starts Init with the
        /// given server base URL once the scene object is ready.
        /// </summary>
        public static void Load(string url)
        {
            BaseScene.LoadScene("AssetBundleTest"
                , (baseScene) =>
                {
                    var scene = baseScene as AssetBundleTestScene;
                    scene.StartCoroutine(scene.Init(url));
                }
                , SceneMode.RemoveAllScenes
            );
        }

        public IEnumerator Init(string url)
        {
            Core.App.Instance.FindDeep("FPS").SetActive(false);

            FitSizeCamera();

            // Bundles are looked up under the server's asset_bundles path, so the base URL must
            // not already end in a slash to avoid a doubled one.
            yield return assetLoader.Init(url + "/asset_bundles/");

            Core.App.layer.modal.HideLoading();
            Core.App.layer.modal.HideBlankModal();

            var allAssetBundles = assetLoader.GetAllAssetBundleName();

            // Groups by the text before the first slash: "char_chip/a" and "char_chip/b" share the
            // key char_chip, while a name with no slash forms its own group of one.
            var assetGroups = allAssetBundles.GroupBy(a => a.Contains("/") ? a.Split('/').First() : a).ToList();
            kindDropdownList = assetGroups.Select(a => a.Key).ToList();

            kindDropdown.AddOptions(kindDropdownList);
            // Clearing old listeners before attaching this one means each kind change runs exactly
            // one rebuild of the asset dropdown.
            kindDropdown.onValueChanged.RemoveAllListeners();
            kindDropdown.onValueChanged.AddListener(
                i =>
                {
                    UpdateAssetDropdown(i, assetGroups);
                }
            );
            kindDropdown.Select();
            // The first kind is loaded directly, because the dropdown already sits at 0 and raises
            // no change event for it.
            UpdateAssetDropdown(0, assetGroups);

            // Filters run on every keystroke and again when editing ends, each time rebuilding the
            // options from the unfiltered list.
            kindFilter.onValueChanged.AddListener(s => FilterDropdown(kindDropdown, kindDropdownList, s));
            kindFilter.onEndEdit.AddListener(s => FilterDropdown(kindDropdown, kindDropdownList, s));
            assetFilter.onValueChanged.AddListener(s => FilterDropdown(assetDropdown, assetDropdownList, s));
            assetFilter.onEndEdit.AddListener(s => FilterDropdown(assetDropdown, assetDropdownList, s));

            prevButton.SetListener(PrevAsset);
            nextButton.SetListener(NextAsset);

        }

        public override void Dispose()
        {
            ClearAllAssets();
            _assetLoader = null;
            if (assetDropdownList != null)
            {
                assetDropdownList.Clear();
            }
            assetDropdownList = null;
            if (kindDropdownList != null)
            {
                kindDropdownList.Clear();
            }
            kindDropdownList = null;
            if (image != null)
            {
                image.sprite = null;
            }
            base.Dispose();
        }


        /// <summary>
        /// Steps back one option and wraps: with 5 options, index 0 moves to 4. Assigning a
        /// different value raises the dropdown's change event, which loads the new entry.
        /// </summary>
        private void PrevAsset()
        {
            var count = assetDropdown.options.Count();
            var index = assetDropdown.value;
            if (index == 0)
            {
                assetDropdown.value = count - 1;
            }
            else
            {
                assetDropdown.value = index - 1;
            }
        }

        /// <summary>
        /// Steps forward and wraps: with 5 options, index 4 moves to 0.
        /// </summary>
        private void NextAsset()
        {
            var count = assetDropdown.options.Count();
            var index = assetDropdown.value;
            if (index == (count - 1))
            {
                assetDropdown.value = 0;
            }
            else
            {
                assetDropdown.value = index + 1;
            }
        }

        /// <summary>
        /// Keeps only entries containing str, using a case-sensitive match, so an empty string
        /// keeps all of them. Setting value to 0 raises a change only when the value differs, so if
        /// it was already 0 the handler is invoked by hand to load the new first entry. With no
        /// matches, nothing is loaded.
        /// </summary>
        private void FilterDropdown(Dropdown dropdown, List<string> list, string str)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(list.Where(k => k.Contains(str)).ToList());
            var alreadyFirst = dropdown.value == 0;
            dropdown.value = 0;
            if (alreadyFirst && dropdown.options.Count > 0)
            {
                dropdown.onValueChanged.Invoke(0);
            }
        }

        /// <summary>
        /// Reads the key from the option text rather than from kindDropdownList by index, because
        /// filtering may have removed earlier kinds. A group of several bundles lists the bundles
        /// and previews the first asset of the chosen one; a group of one bundle lists the assets
        /// inside it instead.
        /// </summary>
        private void UpdateAssetDropdown(int i, List<IGrouping<string, string>> assetGroups)
        {
            var key = kindDropdown.options[i].text;
            assetDropdownList
               = assetGroups.FirstOrDefault(a => a.Key == key).ToList();
            if (assetDropdownList.Count() > 1)
            {
                // Listeners are removed first, so rebuilding the options and clearing the filter
                // text (which fires the filter's own handler) cannot start a load through the
                // previous listener.
                assetDropdown.onValueChanged.RemoveAllListeners();
                assetFilter.text = string.Empty;
                assetDropdown.ClearOptions();
                assetDropdown.AddOptions(assetDropdownList);
                assetDropdown.onValueChanged.AddListener(
                    j =>
                    {
                        StartCoroutine(LoadSingleType(assetDropdown.options[j].text));
                    }
                );
                // Setting 0 loads nothing if the dropdown already sat at 0, hence the explicit
                // load of the first bundle.
                assetDropdown.value = 0;
                StartCoroutine(LoadSingleType(assetDropdownList.First()));
            }
            else
            {
                StartCoroutine(LoadBundleType(assetDropdownList.First()));
            }
        }

        /// <summary>
        /// Waits for the bundle to load, then shows only the first asset name it holds, so each
        /// bundle of a multi-bundle group previews one asset.
        /// </summary>
        IEnumerator LoadSingleType(string assetBundleName)
        {
            yield return assetLoader.LoadAssetBundle(assetBundleName);

            string assetName = assetLoader.GetAllAssetNames(assetBundleName).First();

            ShowAsset(assetName);
        }

        /// <summary>
        /// Replaces assetDropdownList with the asset names inside the loaded bundle, so from here
        /// the asset filter matches asset names rather than bundle names.
        /// </summary>
        IEnumerator LoadBundleType(string assetBundleName)
        {
            yield return assetLoader.LoadAssetBundle(assetBundleName);
            assetDropdownList = assetLoader.GetAllAssetNames(assetBundleName).ToList();

            // For the battle_effect bundle, only names containing ".prefab" are listed and shown.
            if (assetBundleName == "battle_effect")
            {
                assetDropdownList
                    = assetDropdownList.Where(s => s.Contains(".prefab")).ToList();
            }

            // The first asset is shown before the dropdown is rebuilt, because resetting the value
            // below may raise no change event.
            ShowAsset(assetDropdownList.First());

            assetDropdown.onValueChanged.RemoveAllListeners();
            assetFilter.text = string.Empty;
            assetDropdown.ClearOptions();
            assetDropdown.AddOptions(assetDropdownList);
            assetDropdown.onValueChanged.AddListener(
                i => ShowAsset(assetDropdown.options[i].text)
            );
            assetDropdown.value = 0;
        }

        public void ShowAsset(string assetName)
        {
            // Path.GetExtension keeps the dot and the case, so "icon.png" gives ".png" but
            // "icon.PNG" falls through to the unsupported branch.
            var ext = Path.GetExtension(assetName);
            Debug.Log("name:" + assetName + " ext:" + ext);

            // Whatever was shown before is removed first, so at most one asset is visible, even
            // when the extension turns out to be unsupported.
            ClearAllAssets();

            switch (ext)
            {
                case ".prefab":
                    ShowPrefab(assetName);
                    break;
                case ".png":
                case ".jpeg":
                case ".jpg":
                    ShowSprite(assetName);
                    break;
                default:
                    Debug.LogWarning("not supported ext:" + ext);
                    break;
            }
        }

        private void ShowPrefab(string assetName)
        {
            var original = assetLoader.GetAsset<GameObject>(assetName);
            GameObject go = Instantiate(original);
            // Objects with a RectTransform go under the UI area and others under the world area;
            // passing false to SetParent keeps the prefab's local position, rotation and scale
            // rather than its world pose.
            if (go.GetRectTransform() != null)
            {
                go.transform.SetParent(uGUIPrefabArea, false);
            }
            else
            {
                go.transform.SetParent(prefabArea, false);
                go.transform.localScale = Vector3.one;
            }

            go.SetActive(true);

            Debug.Log("itemText:" + kindDropdown.captionText.text);
            // The motion picker depends on the kind caption currently shown, not on the asset
            // itself.
            var itemText = kindDropdown.captionText.text;

            switch (itemText)
            {
                case "enemy_chip":
                    motionDropdown.SetActive(true);
                    motionDropdown.ClearOptions();
                    motionDropdown.AddOptions(enemy_motions);
                    motionDropdown.onValueChanged.RemoveAllListeners();
                    // The handler captures this instance, and old listeners are cleared first, so
                    // only the newest prefab reacts; index i picks a state from enemy_motions,
                    // played on layer 0.
                    motionDropdown.onValueChanged.AddListener(
                        (i) =>
                        {
                            var motion = enemy_motions[i];
                            go.GetComponentInChildren<Animator>().Play(motion, 0);
                        }
                    );
                    motionDropdown.value = 0;
                    break;
                case "char_chip":
                    motionDropdown.SetActive(true);
                    motionDropdown.ClearOptions();
                    // For char_chip, the motion names come from each prefab's SpriteStudio root
                    // animation data, so the list matches that prefab.
                    var root = go.GetComponentInChildren<Script_SpriteStudio_Root>();
                    var motionList = root.DataAnimation.ListDataAnimation.Select(a => a.Name).ToList();
                    motionDropdown.AddOptions(motionList);
                    motionDropdown.onValueChanged.RemoveAllListeners();
                    motionDropdown.onValueChanged.AddListener(
                        (i) =>
                        {
                            root.AnimationPlay(root.IndexGetAnimation(motionList[i]), 0, -1);
                        }
                    );
                    motionDropdown.value = 0;
                    break;
                default:
                    motionDropdown.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Tries the asset as a Sprite first, then as a Texture2D wrapped in a new sprite that
        /// spans the whole texture with its pivot at the bottom-left. SetNativeSize sizes the image
        /// to the sprite's pixels. If neither type loads, an error is logged and the image stays
        /// hidden.
        /// </summary>
        private void ShowSprite(string assetName)
        {
            var sprite = assetLoader.GetAsset<Sprite>(assetName);

            if (sprite != null)
            {
                image.sprite = sprite;
                image.SetNativeSize();
                image.SetActive(true);
            }
            else
            {
                var texture = assetLoader.GetAsset<Texture2D>(assetName);
                if (texture != null)
                {
                    image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    image.SetNativeSize();
                    image.SetActive(true);
                }
                else
                {
                    Debug.LogError("load error, name:" + assetName);
                }
            }
        }

        /// <summary>
        /// Hides the sprite image and empties both prefab areas, leaving the motion picker as it
        /// is.
        /// </summary>
        private void ClearAllAssets()
        {
            image.SetActive(false);
            prefabArea.gameObject.RemoveAll();
            uGUIPrefabArea.gameObject.RemoveAll();
        }

        private void ToggleOutsideCanvas()
        {
            var go = gameObject.FindDeep("OutsideCanvas");
            go.SetActive(!go.activeSelf);
        }

        /// <summary>
        /// Cycles the scene camera's clear mode: Skybox, Depth or Nothing become Color, and Color
        /// becomes Nothing, so repeated presses alternate between those two.
        /// </summary>
        private void ToggleClearFrameBuffer()
        {
            var camera = gameObject.FindDeep<Camera>("SceneCamera");
            switch (camera.clearFlags)
            {
                case CameraClearFlags.Skybox:
                case CameraClearFlags.Depth:
                case CameraClearFlags.Nothing:
                    camera.clearFlags = CameraClearFlags.Color;
                    break;
                case CameraClearFlags.Color:
                    camera.clearFlags = CameraClearFlags.Nothing;
                    break;
            }
        }

        /// <summary>
        /// Escape clears, F toggles OutsideCanvas, B toggles frame clearing, and N and P step
        /// assets. The else-if chain handles only the first matching key per frame, checking Escape
        /// first.
        /// </summary>
        protected override void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ClearAllAssets();
            }
            else if (Input.GetKeyDown(KeyCode.F))
            {
                ToggleOutsideCanvas();
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                ToggleClearFrameBuffer();
            }
            else if (Input.GetKeyDown(KeyCode.N))
            {
                NextAsset();
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                PrevAsset();
            }
        }
    }
}
