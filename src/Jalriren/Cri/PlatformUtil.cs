/*
 * Maps the running platform to a label for CRI data. Desktop, mobile and the listed console
 * players share smartphone, WebGL gets its own label, and every other platform is unknown.
 */
using UnityEngine;

namespace Jalriren.Cri
{
    public class PlatformUtil
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string WebGL = "WebGL";
        
        public const string smartphone = "smartphone";
        public const string unknown = "unknown";
        
        // cri使用のプラットフォーム名称を取得する。
        public static string GetPlatformForCriAdx()
        {
            return GetPlatformForCriAdx(Application.platform);
        }

        private static string GetPlatformForCriAdx(RuntimePlatform platform)
        {
            // Editor platforms are not among these cases, so running inside the editor yields
            // unknown.
            switch (platform)
            {
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.PSP2:
                case RuntimePlatform.PS4:
                    return smartphone;
                case RuntimePlatform.WebGLPlayer:
                    return WebGL;
                default:
                    return unknown;
            }
        }
    }
}
