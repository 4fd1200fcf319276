/*
 * Routes every renderer under a leased view model through a ViewModelRenderer's draw events and
 * then reinitializes the view's Poolable. Refresh acts only on views that are the Instance of some
 * entry in the shared leases map. ClothingChanged redraws each lease whose held planner belongs to
 * the given player. Register throws when an active renderer ends up with no draw events.
 */
using System;
using System.Linq;
using UnityEngine;

namespace JalleLin;

static partial class Plan {
    internal static void Refresh(BaseViewModel view) {
        if (!leases.Values.Any(lease => lease.Instance == view)) return;
        Draw(view);
        Cache(view);
    }

    static bool Owns(ViewModel vm) => leases.Values.Any(lease => lease.View == vm);

    static void Draw(BaseViewModel view) {
        // Passing true includes inactive children, so disabled renderers are registered as well.
        foreach (var renderer in view.GetComponentsInChildren<Renderer>(true)) Register(renderer);
    }

    internal static void ClothingChanged(BasePlayer player) {
        foreach (var lease in leases.Values) {
            if (lease.Instance != null && lease.Held != null && lease.Held.GetComponentInParent<BasePlayer>() == player) Draw(lease.Instance);
        }
    }

    static void Register(Renderer renderer) {
        var owner = renderer.GetComponent<ViewModelRenderer>() ?? renderer.gameObject.AddComponent<ViewModelRenderer>();
        // Disabling before clearing events and swapping the renderer, then re-enabling after
        // CacheReferences, has the component rebuild its events from the new reference.
        owner.enabled = false;
        owner.RemoveDrawEvents();
        renderer.enabled = true;
        // The renderer stays enabled, but forceRenderingOff makes Unity's normal pass skip it.
        renderer.forceRenderingOff = true;
        owner.field_Private_Renderer_0 = renderer;
        owner.CacheReferences();
        owner.enabled = true;
        // Inactive objects are exempt from this check.
        var missing = renderer.gameObject.activeInHierarchy &&
            owner.opaqueEvents.Count + owner.transparentEvents.Count == 0;
        if (!missing) return;
        throw new InvalidOperationException($"Planner mesh has no view camera draw events: {renderer.name}");
    }

    static void Cache(BaseViewModel view) {
        var poolable = view.GetComponent<Poolable>();
        // Unity object truthiness skips a missing or destroyed Poolable.
        if (poolable) poolable.Initialize(poolable.prefabID);
    }

    sealed class Lease {
        internal Planner Held = null;
        internal ViewModel View = null;
        internal BaseViewModel Instance;
        internal ViewModel Original;
        internal GameObjectRef Prefab;
        internal BasePlayer.CameraMode Camera;
        internal Construction Selection;
        internal Renderer[] World = [];
        internal bool[] Forced = [];
        internal int Frame;
        internal bool Traced;
    }
}
