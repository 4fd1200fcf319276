using System;
using System.IO;
using UnityEngine;

namespace JalleLin;

// Placeholders for issue #3 (staged start, glass AK items, glass colour presets).
internal static partial class Glass
{
    private static bool TryLoadPackedBundles(Stream stream) => throw new NotImplementedException("issue #3");

    private static bool EnsureRuntimeAssets() => throw new NotImplementedException("issue #3");

    private static Material FindMaterial(Material[] materials, string name) => throw new NotImplementedException("issue #3");

    private static void LoadShaderBundleAssets() => throw new NotImplementedException("issue #3");

    internal static void TryInjectItems() => throw new NotImplementedException("issue #3");

    internal static void RefreshRuntimeState() => throw new NotImplementedException("issue #3");

    internal static void RefreshTunedViewRenderers() => throw new NotImplementedException("issue #3");
}

internal static partial class GlassColor
{
    internal static void Track(Material material, GlassVariant variant, object unused) => throw new NotImplementedException("issue #3");
}
