using System;
using UnityEngine;

namespace JalleLin;

// Placeholders for issue #5 (glass AK in hands, on the back, dropped and on a weapon rack).
internal static partial class Glass
{
    internal static Transform FindDeep(Transform root, string name) => throw new NotImplementedException("issue #5");

    private static Transform FindNativeModelAnchor(Transform root, Transform marker) => throw new NotImplementedException("issue #5");

    private static Transform MountStaticModel(Transform root, GameObject prefab, Transform anchor, bool ported) => throw new NotImplementedException("issue #5");

    private static bool TryGetNativeRendererBounds(Transform root, Transform mounted, out Bounds bounds, bool ported) => throw new NotImplementedException("issue #5");

    private static int RendererVertexCount(Renderer renderer) => throw new NotImplementedException("issue #5");

    private static void ApplyStaticMaterials(Transform model, Material glass, Material preview, Material opaque) => throw new NotImplementedException("issue #5");

    private static void ApplyRackOrientation(Transform displayItem, Transform model) => throw new NotImplementedException("issue #5");

    private static void ApplyGlassTint(Material material, Color tint, bool transparent) => throw new NotImplementedException("issue #5");

    internal static void ApplyDropped(DroppedItem dropped, ObjectPublicUI1SiBoIt1StBaItSiUnique item) => throw new NotImplementedException("issue #5");
}

static partial class Hands
{
    internal static void Register(HeldEntity held, GameObject model) => throw new NotImplementedException("issue #5");

    internal static void Queue(HeldEntity held) => throw new NotImplementedException("issue #5");

    internal static void Tick() => throw new NotImplementedException("issue #5");

    internal static void Prepare(HeldEntity held) => throw new NotImplementedException("issue #5");

    static void Sync(State state) => throw new NotImplementedException("issue #5");
}
