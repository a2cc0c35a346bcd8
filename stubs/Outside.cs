// Stand-ins for the outside code that src/ calls, not that code itself: Unity's networking (UNET) as plain
// markers and flags, since one process plays the whole match and an Rpc runs in place; Unity's Standard
// Assets SmoothFollow; the SocialNetworks share plug-in; and ads_code, the ad service, which logs and
// counts each ad.
using System;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get; internal set; }
    }

    public static class NetworkServer { public static bool active { get; internal set; } }

    public class SyncVarAttribute : Attribute { public string hook; }
    public class ServerCallbackAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { }
}

namespace UnityStandardAssets.Utility
{
    // Keeps its camera at a fixed offset behind and above the target.
    public class SmoothFollow : MonoBehaviour
    {
        public Transform target;
        void Update() { if (target) transform.position = target.position + new Vector3(0, 5, -10); }
    }
}

public static class SocialNetworks
{
    public static void ShareURL(string title, string url) => Debug.Log("share sheet: " + title + " " + url);
}

public class ads_code
{
    public static ads_code instance = new ads_code();
    internal int shown;
    public void AdMob_Unity() => Debug.Log("ad " + ++shown);
}
