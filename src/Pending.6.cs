using System;

namespace JalleLin;

// Placeholders for issue #6 (planner view model).
internal static partial class Plan
{
    private static bool Owns(ViewModel vm) => throw new NotImplementedException("issue #6");

    internal static void Prepare(Planner planner) => throw new NotImplementedException("issue #6");

    internal static void Show(Planner planner) => throw new NotImplementedException("issue #6");

    internal static void BeforeDeploy(ViewModel vm, BaseEntity entity) => throw new NotImplementedException("issue #6");

    internal static void Apply(ViewModel vm, BaseEntity entity) => throw new NotImplementedException("issue #6");

    private static void Draw(BaseViewModel view) => throw new NotImplementedException("issue #6");

    internal static void Tick() => throw new NotImplementedException("issue #6");

    internal static void Forget(Planner planner) => throw new NotImplementedException("issue #6");

    internal static void ClothingChanged(BasePlayer player) => throw new NotImplementedException("issue #6");

    internal static void Drop(DroppedItem dropped) => throw new NotImplementedException("issue #6");
}
