using System;

namespace JalleLin;

/// <summary>
/// Reaches the game's own objects behind the references that the plug-in holds.
/// </summary>
internal static class Native
{
    /// <summary>The prefab that a reference names, through the game's prefab lookup.</summary>
    internal static UnityEngine.GameObject Get(GameObjectRef reference) => reference.Get();

    internal static ObjectPublicUI1SiBoIt1StBaItSiUnique GetItem(DroppedItem dropped) => throw new NotImplementedException("issue #5");
}
