using System;

namespace JalleLin;

// Placeholders for issue #8 (modern gestures and gesture pie menu pages).
internal static partial class ModernGestures
{
    internal static void Ensure(GestureCollection collection) => throw new NotImplementedException("issue #8");

    internal static void World(PlayerModel model, GestureConfig config) => throw new NotImplementedException("issue #8");

    internal static void View(BasePlayer player) => throw new NotImplementedException("issue #8");

    internal static void RestoreModel(PlayerModel model) => throw new NotImplementedException("issue #8");

    internal static void RestoreView(BasePlayer player) => throw new NotImplementedException("issue #8");
}

internal static partial class GesturePages
{
    internal static void Open(PieMenu menu) => throw new NotImplementedException("issue #8");

    internal static void Close(PieMenu menu) => throw new NotImplementedException("issue #8");

    internal static void Refresh(PieMenu menu) => throw new NotImplementedException("issue #8");
}
