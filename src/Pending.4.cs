using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;

// Placeholders for issue #4 (first-person glass AK).
internal static partial class Glass
{
    private static bool TryGetVariant(HeldEntity held, out GlassVariant variant) => throw new NotImplementedException("issue #4");

    private static void TraceItem(string stage, HeldEntity held) => throw new NotImplementedException("issue #4");

    internal static void NormalizeSkin(HeldEntity held) => throw new NotImplementedException("issue #4");

    private static bool ApplyViewModelInstance(BaseViewModel view, HeldEntity held, GlassVariant variant) => throw new NotImplementedException("issue #4");

    private static Material SelectViewMaterial(Material source, Material glass, Material opaqueTemplate) => throw new NotImplementedException("issue #4");

    private static void RefreshViewSwap(ViewSwapState state) => throw new NotImplementedException("issue #4");

    private static void SyncBulletFeed(ViewSwapState state) => throw new NotImplementedException("issue #4");

    internal static void RefreshBulletFeeds() => throw new NotImplementedException("issue #4");

    internal static void CleanupForHolster(HeldEntity held) => throw new NotImplementedException("issue #4");
}

internal sealed partial class Aim
{
    internal void Restore() => throw new NotImplementedException("issue #4");
}
