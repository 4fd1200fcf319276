using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppSystem.Reflection;
using Rust;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Mathf = UnityEngine.Mathf;
using Scene = UnityEngine.SceneManagement.Scene;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Conditional on an undefined symbol removes every call, arguments included, so building the
    /// message strings costs nothing in normal builds.
    /// </summary>
    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void TraceOnce(string key, string message)
    {
    }

    /// <summary>
    /// Unity's overloaded null check also catches destroyed assets, which then read as
    /// "&lt;missing&gt;" instead of throwing.
    /// </summary>
    private static string AssetName(UnityEngine.Object asset) => asset != null ? asset.name : "<missing>";

    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    internal static void ReportFailure(string stage, Exception ex)
    {
    }

    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void Info(string message)
    {
    }

    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void Warn(string message)
    {
    }

    private sealed partial class DroppedItemState
    {
        internal readonly WorldItem World;
        /// <summary>
        /// The item record stays fixed for the life of this state; only the mount can change.
        /// </summary>
        internal readonly ObjectPublicUI1SiBoIt1StBaItSiUnique Item;
        internal Transform Mounted;
    }
}
