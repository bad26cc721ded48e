// Stand-ins for the maker's services and outside SDKs that can't be had here: ads, billing and its inventory,
// the platform, native calls, analytics (DWATT), Fabric and the phone's reminder alarm. They log what they are asked;
// ads are always there and a video is always watched to the end; billing always answers unpaid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

namespace PriveLio
{
    public static class Context
    {
        public static AdManager AdManager { get; } = new AdManager();
        public static BMPlatform BMPlatform { get; } = new BMPlatform();
    }

    public class BMPlatform
    {
        public string appID = "Merge City";
    }

    public class AdManager
    {
        internal bool running;

        public static float GetBannerHeightInPixel()
        {
            return Context.AdManager.running ? 100f : 0f;
        }

        public void Run(int appKey)
        {
            running = true;
            Debug.Log("[AdManager] Run " + appKey);
        }

        public void Stop()
        {
            running = false;
            Debug.Log("[AdManager] Stop");
        }

        public bool IsPossibleToShowVideo()
        {
            return true;
        }

        public void ShowVideo(string placement, Action<bool> onFinished, int reward)
        {
            Debug.Log("[AdManager] ShowVideo " + placement);
            onFinished(true);
        }

        public bool IsPossibleToShowInterstitial(string placement, bool assignnedOnly = false)
        {
            return running;
        }

        public void ShowInterstitial(string placement, bool assignnedOnly = false, Action<bool> onFinished = null)
        {
            Debug.Log("[AdManager] ShowInterstitial " + placement);
            onFinished?.Invoke(true);
        }
    }

    public static class Platform
    {
        public static void Init()
        {
            Debug.Log("[Platform] Init");
        }

        public static void SetRecoverPoint(string point)
        {
            Debug.Log("[Platform] SetRecoverPoint " + point);
        }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion()
        {
            return "1.0.0";
        }

        public static void ApplicationQuit()
        {
            Debug.Log("[NativeInterface] ApplicationQuit");
            Application.Quit();
        }
    }

    public static class Profile
    {
        public static string ADID { get { return "00000000-0000-0000-0000-000000000000"; } }
    }

    public class InventoryItem
    {
        public string id;
    }

    // the billing side's inventory: counts what it is given and calls back
    public static class Wallet
    {
        private static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        public static Action<InventoryItem, int> itemChangedCallback;

        public static void Gain(string id, int count)
        {
            counts[id] = (counts.TryGetValue(id, out int had) ? had : 0) + count;
            itemChangedCallback?.Invoke(new InventoryItem { id = id }, counts[id]);
        }
    }
}

namespace PriveLio.Store
{
    public static class UncleBill
    {
        // set by a test's own call only: nothing else can make a purchase paid
        internal static bool paid;

        public static void OpenStore(string url, bool review)
        {
            Debug.Log("[UncleBill] OpenStore");
        }

        public static void Purchase(string productId, Action<bool> onFinished)
        {
            Debug.Log("[UncleBill] Purchase " + productId + (paid ? ": paid" : ": unpaid"));
            onFinished(paid);
        }
    }
}

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("[Fabric] Initialize");
        }
    }
}

public static class DWATTHelper
{
    public static void logEvent(string name, object[] values)
    {
        Debug.Log("[DWATT] " + name + ": " + string.Join(",", values));
    }
}

public static class MergeCityAlarm
{
    public static void Register()
    {
        Debug.Log("[MergeCityAlarm] Register");
    }
}
