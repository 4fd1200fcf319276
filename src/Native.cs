namespace JalleLin;

/// <summary>
/// Reaches the game's own objects behind the references that the plug-in holds.
/// </summary>
internal static class Native
{
    /// <summary>The prefab that a reference names, through the game's prefab lookup.</summary>
    internal static UnityEngine.GameObject Get(GameObjectRef reference) => reference.Get();

    /// <summary>The item that a dropped item holds.</summary>
    internal static ObjectPublicUI1SiBoIt1StBaItSiUnique GetItem(DroppedItem dropped) => dropped.item;
}
