/*
 * Adds a plague suit item to the game's item list by cloning the hazmat suit definition and
 * pointing its wearable at a prefab loaded from an asset bundle. The suit's wearable then gets any
 * empty LOD renderer slots filled, which only happens for wearables whose name begins with that
 * prefab path.
 */
using System;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace JalleLin
{
    internal static class Plague
    {
        internal const int ItemId = -2026101205;
        internal const string Shortname = "hazmatsuit.plague";
        private const string WearablePath = "assets/sr/clothes/plague/wearable.prefab";
        internal const string Author = "Melbetix";
        internal const string Stamp = "MelbetixKrutoiAbaldyi";

        /// <summary>
        /// registered marks success; attempted allows one try only, so if loading throws, later
        /// calls return early and never retry.
        /// </summary>
        private static bool registered;
        private static bool attempted;

        /// <summary>
        /// Registers the plague wearable in the game's prefab lookup and adds the plague suit, cloned
        /// from the hazmat suit, to the game's items. Waits while the game has no hazmat suit.
        /// </summary>
        internal static void TryInjectItems()
        {
            if (registered) return;
            var parent = ItemManager.FindItemDefinition("hazmatsuit");
            // Checking the parent before attempted means calls made before the hazmat suit exists
            // do not use up the single attempt.
            if (parent == null || attempted) return;
            attempted = true;
            var prefab = Assets.Load("SRbundle").LoadAsset<GameObject>(WearablePath) ?? throw new System.IO.InvalidDataException("Plague wearable missing");
            var wearable = Prefabs.Register(WearablePath, prefab);
            Glass.PinWeaponPrefab(prefab);
            var item = Prefabs.Clone(parent.gameObject).GetComponent<ItemDefinition>();
            item.shortname = Shortname;
            item.itemid = ItemId;
            // The clone keeps all other hazmat settings; only shortname, item id and wearable
            // prefab change.
            item.GetComponent<ItemModWearable>().entityPrefab = wearable;
            ItemManager.itemList.Add(item);
            registered = true;
            Plugin.Note("Plague suit item injected: " + Shortname);
        }

        /// <summary>
        /// Fills each empty slot from LOD1 to LOD4 with the nearest lower non-empty level. For
        /// example, LOD0 set, LOD1 empty, LOD2 set and LOD3/LOD4 empty gives LOD1 = LOD0, and LOD3
        /// = LOD4 = LOD2.
        /// </summary>
        internal static void CompleteLods(Wearable wearable)
        {
            if (wearable == null) return;
            if (!wearable.name.StartsWith(WearablePath, StringComparison.OrdinalIgnoreCase)) return;

            Il2CppReferenceArray<Renderer> lods = wearable.RenderersLod0;
            // Without LOD0 there is nothing to copy forward, so this fails loudly.
            if (lods == null || lods.Length == 0) throw new InvalidOperationException("Plague LOD0 is missing");

            if (wearable.RenderersLod1 == null || wearable.RenderersLod1.Length == 0)
                wearable.RenderersLod1 = lods;
            else
                lods = wearable.RenderersLod1;

            if (wearable.RenderersLod2 == null || wearable.RenderersLod2.Length == 0)
                wearable.RenderersLod2 = lods;
            else
                lods = wearable.RenderersLod2;

            if (wearable.RenderersLod3 == null || wearable.RenderersLod3.Length == 0)
                wearable.RenderersLod3 = lods;
            else
                lods = wearable.RenderersLod3;

            if (wearable.RenderersLod4 == null || wearable.RenderersLod4.Length == 0)
                wearable.RenderersLod4 = lods;
        }
    }
}
