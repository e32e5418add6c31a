/*
 * Unity component that reports the app version as the player version string joined with the
 * Android package version code.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Core
{
	public class VersionChecker : MonoBehaviour
	{
		public string GetFullVersion ()
		{
			return GetVersion () + "." + GetBuildNumber ();
		}

		public string GetVersion()
		{
			return Application.version;
		}

		public string GetBuildNumber ()
		{
			return GetVersionCode().ToString();
		}

		/// <summary>
		/// Goes through the Android Java bridge from UnityPlayer's current activity to its
		/// PackageManager and reads versionCode from this package's PackageInfo, with flags 0. It
		/// therefore depends on running inside an Android player.
		/// </summary>
		public static int GetVersionCode()
		{
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject pManager = activity.Call<AndroidJavaObject>("getPackageManager");
			string packageName = activity.Call<string>("getPackageName");
			AndroidJavaObject packInfo = pManager.Call<AndroidJavaObject>("getPackageInfo",packageName, 0);
			return packInfo.Get<int>("versionCode");
		}

	}
}
