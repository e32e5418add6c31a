// Stand-in for Unity's UnityEngine.Networking download and upload handlers: they hold the bytes; textures and bundles are plain holders.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D texture;

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerTexture)www.downloadHandler;
            // The bytes are not decoded, so the texture keeps its 2x2 size, unlike Unity, which
            // loads the downloaded image into it.
            if (handler.texture == null && handler.data != null)
            {
                handler.texture = new Texture2D(2, 2);
            }
            return handler.texture;
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle bundle;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && data != null)
                {
                    bundle = new AssetBundle { data = data };
                }
                return bundle;
            }
        }
    }

    public class UploadHandler
    {
        internal byte[] data { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
