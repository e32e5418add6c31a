/*
 * A development login screen. On WebGL it hides its controls, reads launch parameters and logs in
 * at once against the configured API host. On other platforms it wires buttons for login, cache
 * and PlayerPrefs clearing, the asset bundle and sound test scenes, and rate box tests. Login runs
 * DummyLogin, which points the API at the chosen server, initialises asset bundles and the player
 * through one shared promise, and then hands over to the download scene, which moves on to the
 * title or the tutorial.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Jalriren.Cri;
using Shared;
using Shared.Modal;
using Scenes.Title;
using Scenes.Tutorial;
using Core.VO;

namespace Scenes.Development
{
    public class DevLoginScene : BaseScene
    {
        [SerializeField]
        GameObject
            screenArea;
        [SerializeField]
        private InputField
            serverInputField;
        [SerializeField]
        Dropdown
            userNameField;
        [SerializeField]
        Button
            loginButton;
        [SerializeField]
        Button
            cacheClearButton;
        [SerializeField]
        private Button
            playerPrefsDeleteButton;
        [SerializeField]
        private Button
            assetBundleTestButton;
        [SerializeField]
        private Button
            soundTestButton;
        [SerializeField]
        private Button
            reviewTestButton;
        [SerializeField]
        private Button
            clearReviewCount;

        /// <summary>
        /// Replaces all loaded scenes with DevLogin and calls Init once the scene object exists.
        /// </summary>
        public static void Load()
        {
            BaseScene.LoadScene("DevLogin"
                , baseScene =>
                {
                    var scene = baseScene as DevLoginScene;
                    scene.Init();
                }
                , SceneMode.RemoveAllScenes
            );
        }

        public void Init()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                screenArea.SetActive(false);
                gameObject.AddComponent<Core.WebGLParams>().GetParam();
                // User id 0 is passed but goes unused, since DummyLogin skips the dummy login call
                // on WebGL.
                StartCoroutine(DummyLogin(ServerConfig.Instance.apiHost, 0));
            }
            else
            {
                screenArea.SetActive(true);
                loginButton.SetListener(
                    () =>
                    {
                        // The button stays disabled during login; only the promise's error handler
                        // enables it again.
                        loginButton.SetInteractable(false);
                        var url = serverInputField.text;
                        // Dropdown indices start at 0 and user ids at 1, so the first entry logs
                        // in as user 1.
                        var userId = userNameField.value + 1;

                        // A server URL not yet in URLList is added and saved, so it is remembered.
                        if (!URLList.Instance.urls.Contains(url))
                        {
                            URLList.Instance.urls.Add(url);
                            URLList.Instance.Save();
                        }

                        StartCoroutine(DummyLogin(url, userId));
                    }
                );

                cacheClearButton.SetListener(
                    () =>
                    {
                        // Clears both Unity's cache and AssetBundleManager's cache before showing
                        // the confirmation window.
                        Caching.ClearCache();
                        AssetBundles.AssetBundleManager.DeleteAllCache();

                        Core.App.layer.modal.OpenConfirmWindow("確認", "キャッシュクリアしました。", w => w.Close());
                    }
                );

                playerPrefsDeleteButton.SetListener(
                    () =>
                    {
                        Core.App.layer.modal.OpenYesNoWindow("確認", "UUIDを削除します。よろしいですか？",
                            w =>
                            {
                                // Only the yes handler deletes, and DeleteAll removes every
                                // PlayerPrefs key.
                                PlayerPrefs.DeleteAll();
                                w.Close();
                            }
                            , w => w.Close());
                    }
                );

                assetBundleTestButton.SetListener(
                    () =>
                    {
                        // Both test scenes use the server URL typed in the field, not an entry
                        // saved in URLList.
                        AssetBundleTestScene.Load(serverInputField.text);
                    }
                );

                soundTestButton.SetListener(
                    () =>
                    {
                        StartCoroutine(LoadSoundTestScene(serverInputField.text));
                    }
                );

                reviewTestButton.SetListener(
                    () =>
                    {
                        Core.RateBoxManager.Instance.ShowRateBox(true);
                    }
                );

                clearReviewCount.SetListener(
                    () =>
                    {
                        Core.RateBoxManager.Instance.ClearStatistics();
                        Core.RateBoxManager.Instance.InitializeCustomCounter();
                    }
                );

                Core.App.layer.modal.HideLoading();
                Core.App.layer.modal.HideBlankModal();
            }

        }

        IEnumerator DummyLogin(string url, int userId)
        {
            // One promise is shared by the dummy login and the player init; its Catch shows the
            // error and re-enables the login button.
            SPromise promise = new SPromise();
            promise.Catch((e) =>
            {
                BaseScene.ShowError(e);
                loginButton.SetInteractable(true);
            });

            // The API host is set before any request, so every call below goes to the chosen
            // server.
            ServerConfig.Instance.SetApiHost(url);


            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                yield return App.proxy.development.DummyLogin(userId, promise);
            }

            yield return App.Instance.InitAssetBundle();

            yield return App.proxy.player.Init(promise);

            // Stops before any scene change if a step rejected the promise.
            if (promise.isRejected) yield break;

            // The tutorial flag is read only when the download scene finishes, choosing between
            // the title scene and the tutorial.
            System.Action onFinish = () =>
            {
                if (App.core.player.IsTutorialFinished)
                {
                    TitleScene.GoNextScene();
                }
                else
                {
                    TutorialScene.Load();
                }
            };
            DownloadScene.Load(onFinish);
        }

        /// <summary>
        /// The sound manager is initialised from the server's asset_bundles path before the sound
        /// test scene opens.
        /// </summary>
        IEnumerator LoadSoundTestScene(string url)
        {
            yield return Jalriren.Cri.CriJalrirenManager.Instance.Initialize(url + "/asset_bundles/");

            SoundTestScene.Load();
        }

        public override IEnumerator FadeIn()
        {
            yield return fader.FadeIn();
        }

        public override IEnumerator FadeOut()
        {
            yield return fader.FadeOut(true);
        }
    }
}
