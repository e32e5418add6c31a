using System.Collections;
using Jalriren.Cri;
using Core.VO;
using Scenes;
using Shared;
using UnityEngine;

namespace Core
{
    public class App : BaseScript
    {
        public App() {}

        private static App _app;

        private static AppCore _appCore;
        private static AppProxy _appProxy;
        private static AppLayer _appLayer;
        private static AppLoader _appLoader;
        private static CriJalrirenManager _criManager;

        [SerializeField] private string ApUrl = "https://ap.game.example/access_point.json";

        protected override void Awake()
        {
            // ログ出力をコントロール
            if (IsDevelopmentBuild)
            {
                Debug.unityLogger.filterLogType = LogType.Log;
            }
            else
            {
                Debug.unityLogger.filterLogType = LogType.Error;
            }
            _app = this;
        }

        protected override void Start()
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(Init());
        }

        public static App Instance
        {
            get
            {
                return _app;
            }
        }

        public static AppCore core
        {
            get
            {
                return _appCore ?? (_appCore = _app.GetComponent<AppCore>());
            }
        }

        public static AppProxy proxy
        {
            get
            {
                return _appProxy ?? (_appProxy = _app.GetComponent<AppProxy>());
            }
        }

        public static AppLayer layer
        {
            get
            {
                return _appLayer ?? (_appLayer = _app.GetComponent<AppLayer>());
            }
        }

        public static AppLoader loader
        {
            get
            {
                return _appLoader ?? (_appLoader = _app.GetComponent<AppLoader>());
            }
        }

        public static CriJalrirenManager cri
        {
            get
            {
                return _criManager ?? (_criManager = CriJalrirenManager.Instance);
            }
        }
        
        public IEnumerator Init()
        {
            InitAppsFlyer();
            RateBoxManager.Instance.Initialize();
            // シーン読み込み中に入力できないようにする
            layer.modal.ShowBlankModal(null); 
            layer.modal.ShowLoading(1.4f);
            Application.targetFrameRate = 60;
            layer.outSideArea.HideUpperAndLowerArea();

            yield return BaseScene.UnloadAllScene(SceneName.Start);

            // Start
            var scene = BaseScene.GetBaseScene(SceneName.Start) as StartScene;
            FitCameraSize();
            scene.Init();
            
        }

        //AppsFlyerの初期化
        private void InitAppsFlyer()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            #if UNITY_IOS
            AppsFlyer.setAppID("appid");
            #else
            AppsFlyer.setAppID("com.jalriren.twenty");
            #endif

            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
        }

        public void FitCameraSize()
        {
            // スマートフォンでは縦画面で横幅固定するためカメラサイズを調整する
            var canvas = GetComponentInChildren<Canvas>();
            Vector2 size = canvas.GetComponent<RectTransform>().sizeDelta;
            float orthG = size.y / 200f;

            GetComponent<Camera>().orthographicSize = orthG;
            layer.foregroundCamera.orthographicSize = orthG;
        }

        public IEnumerator SetHost(SPromise promise)
        {

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                gameObject.AddComponent<WebGLParams>().GetParam();
            }
            else
            {
                VersionChecker checker = GetComponent<VersionChecker>();
                Debug.Log("fullVersion:" + checker.GetFullVersion());
                yield return proxy.accessPoint.SetHost(ApUrl,
                    checker.GetVersion(), checker.GetBuildNumber(), promise);
                if (promise.isRejected)
                {
                    yield break;
                }
            }
            
        }

        public IEnumerator InitAssetBundle()
        {
            yield return CriJalrirenManager.Instance.Initialize(ServerConfig.Instance.assetBundleHost);
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(ServerConfig.Instance.assetBundleHost);
            AssetBundles.AssetBundleManager.SetAssetsVersion(ServerConfig.Instance.assetsVersion);
            yield return AssetBundles.AssetBundleManager.Initialize();
        }

        public IEnumerator CreateUser(SPromise promise)
        {

            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                //ユーザ不在チェック

                var uuid = SavableSingleton<Uuid>.Instance;
                if (string.IsNullOrEmpty(uuid.uuid)) //初期化していない
                {
                    yield return proxy.user.Create(promise);
                    if (promise.isRejected)
                    {
                        yield break;
                    }
                }
            }
        }

        // ユーザーログイン
        public IEnumerator LoginUser(SPromise promise)
        {

            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                //ユーザ不在チェック

                Uuid uuid = SavableSingleton<Uuid>.Instance;
                if (!string.IsNullOrEmpty(uuid.uuid))
                {
                    yield return proxy.user.Login(uuid.uuid, promise);
                }
                if (promise.isRejected)
                {
                    yield break;
                }

                AppsFlyerManager.trackLogin();
            }
        }

        public bool NeedToDownload(string assetsVersion)
        {
            // AssetBundleはアッセットバージョンが違うときにDL
            // クライアントバージョンで判定しない
            // 新規のときは、チュートリアルを終えているかで判定する

            if (!core.player.IsTutorialFinished)
            {
                return false;
            }

            if (ServerConfig.Instance.environment == Environment.Qa)
            {
                return false;
            }

            AssetsVersion savedVersion = SavableSingleton<AssetsVersion>.Instance;
            if (string.IsNullOrEmpty(savedVersion.assetsVersion))
            {
                return true;
            }

            if (assetsVersion != savedVersion.assetsVersion)
            {
                return true;
            }

            return false;
        }

        public void SaveAssetsVersion(string assetsVersion)
        {
            var savedVersion = SavableSingleton<AssetsVersion>.Instance;
            savedVersion.assetsVersion = assetsVersion;
            savedVersion.Save();
        }

        public void ShowStoreLink()
        {
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                string storeUrl = string.Empty;

#if UNITY_ANDROID
                storeUrl = "https://play.google.com/store/apps/details?id=com.jalriren.twenty";
#else
                storeUrl = "https://apps.apple.com/jp/app/%E5%9C%9F%E9%88%B4%E8%A8%98-%E7%AC%AC%E4%BA%8C%E5%BC%B9/id1480326999";
#endif
                Application.OpenURL(storeUrl);
            }
        }
        public static void OpenURL(string url)
        {
            var sommonView = Instance.transform.Find("AppWebView").GetComponent<AppWebView>();
            sommonView.Load(url);
        }

        public static bool IsDevelopmentBuild
        {
            get
            {
                return Debug.isDebugBuild;
            }
        }

        public string GetVersion()
        {
            return GetComponent<VersionChecker>().GetFullVersion();
        }
    }
}
