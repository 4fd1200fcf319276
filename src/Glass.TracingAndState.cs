/*
 * Holds diagnostic hooks and plain state records for dropped items and first-person view swaps.
 * The tracing and reporting methods have empty bodies and are marked conditional on
 * VEIL_GLASSAK_SOURCE_LOGGING, so in builds without that symbol the compiler removes every call to
 * them, argument expressions included. The state classes carry only fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void TraceOnce(string key, string message)
    {
    }

    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void TraceItem(string stage, HeldEntity held) =>
        TraceOnce(stage + held?.GetInstanceID(), $"{stage}: {held?.GetItem()?.info?.shortname ?? "<none>"} skin {held?.skinID}");

    /// <summary>
    /// Relies on Unity's overloaded null check, so a destroyed asset also reports &lt;missing&gt;
    /// instead of throwing when name is read.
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
        internal readonly ObjectPublicUI1SiBoIt1StBaItSiUnique Item;
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        internal Transform Mounted;

        internal DroppedItemState(WorldItem world, ObjectPublicUI1SiBoIt1StBaItSiUnique item)
        {
            World = world;
            Item = item;
        }
    }

    /// <summary>
    /// What a first-person swap changed on one view model, kept so that RestoreViewSwap can put it back.
    /// </summary>
    private sealed class ViewSwapState
    {
        internal readonly List<SavedRenderer> Renderers = new();
        internal readonly List<GameObject> CreatedObjects = new();
        internal HeldEntity Held;
        internal BaseViewModel View;
        internal BaseProjectile Projectile;
        internal GlassVariant Variant;
        internal Aim Aim;
        internal Animator Animator;
        internal RuntimeAnimatorController Controller;
        internal Vector3 AnimatorLocalPosition;
        internal Transform Muzzle;
        internal Vector3 MuzzleLocalPosition;
        internal Transform ScopeMount;
        internal Vector3 ScopePosition;
        internal MeshFilter AmmoMeshFilter;
        internal Renderer AmmoRenderer;
        internal Renderer MagazineRenderer;
        internal GameObject FeedSource;
        internal int LastAmmo = -1;
    }

    /// <summary>One native skinned renderer as it was before the swap.</summary>
    private sealed class SavedRenderer
    {
        internal SkinnedMeshRenderer Renderer;
        internal Mesh Mesh;
        internal Transform[] Bones;
        internal Transform RootBone;
        internal Material[] Materials;
        internal bool Enabled;
    }
}
