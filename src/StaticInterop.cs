/*
 * Android-only helpers that call into Java through Unity's AndroidJavaClass and AndroidJavaObject
 * to open an app page or a store page by URL.
 */
using UnityEngine;

public class StaticInterop
{
    /// <summary>
    /// Callback
    /// </summary>
    public delegate void CallbackArg0();

    /// <summary>
    /// Walks the installed packages from the current activity's PackageManager; if one matches the
    /// expected package name, its app URL scheme is opened, otherwise a web link is opened instead.
    /// </summary>
    public static void CallOpenFacebookProfile()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject packages = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);

        int numPackages = packages.Call<int>("size");

        for (int i = 0; i < numPackages; i++)
        {
            AndroidJavaObject pk = packages.Call<AndroidJavaObject>("get", i);
            string pn = pk.Get<string>("packageName");

            if (pn.CompareTo("com.facebook.katana") == 0)
            {
                Application.OpenURL("fb://page/PAGE_ID");
                return;
            }
        }

        Application.OpenURL("http://fb.me/AmbulanceSim");
    }
    public static void CallShowDetailStorePage()
    {
        // Globals.GooglePlay picks which of two store URL schemes receives the same package id.
        if (Globals.GooglePlay)
        {
            Application.OpenURL("market://details?id=com.jallerel.eas");
        }
        else
        {
            Application.OpenURL("amzn://apps/android?p=com.jallerel.eas");
        }
    }
}
