/*
 * Mounts a replacement static model on held weapons and dropped items whose item maps to a known
 * variant, then sets its materials. Held reuses a child named MarkerName if one exists; otherwise
 * it mounts a new one beside the first rendering child. It then registers the model with Hands,
 * sets up its animator and applies materials. ApplyDropped keeps per-drop state in DroppedItems,
 * fits the model to the native renderers' bounds and rests it on its bottom. ApplyStaticMaterials
 * caches each renderer's first materials in StaticBaseMaterials, keyed by instance ID.
 */
using System;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    internal static void Held(HeldEntity held)
    {
        if (held == null || _worldStaticPrefab == null || !TryGetVariant(held, out var variant)) return;
        var root = held.transform;
        // A found marker means the model is already mounted, so only registration, animator and
        // materials are redone.
        var anchor = FindDeep(root, MarkerName);
        Material opaque = null;
        if (anchor == null)
        {
            var native = FindNativeModelAnchor(root, null); if (native == null) return;
            opaque = FindOpaqueMaterial(native.GetComponentsInChildren<Renderer>(true));
            // The bundle's rig prefab is preferred, with _worldStaticPrefab as the fallback; any
            // limb mode other than Off passes ported as true.
            anchor = MountStaticModel(root, _bundle?.LoadAsset<GameObject>("assets/glassak/model/w_ar_glass_rig.prefab") ?? _worldStaticPrefab, native, variant.Mode != LimbMode.Off);
            if (anchor == null) return;
            anchor.SetParent(root, false);
            anchor.localPosition = Vector3.zero;
            anchor.localRotation = Quaternion.identity;
            anchor.localScale = Vector3.one;
        }
        Hands.Register(held, anchor.gameObject);
        // The animator runs only in Advanced mode, and AlwaysAnimate keeps it updating while off
        // screen.
        var animator = anchor.GetComponentInChildren<Animator>(); if (animator != null) { animator.runtimeAnimatorController = _bundle?.LoadAsset<RuntimeAnimatorController>("assets/glassak/controller/glass_ak_worldmodel.controller"); animator.cullingMode = AnimatorCullingMode.AlwaysAnimate; animator.enabled = variant.Mode == LimbMode.Advanced; }
        ApplyStaticMaterials(anchor, WorldMaterials.TryGetValue(variant.Shortname, out var material) ? material : null, null, opaque);
    }

    private static Transform FindDeep(Transform root, string name)
    {
        // Depth-first: a child's own name is checked before its subtree, so the first match in
        // child order wins.
        foreach (Transform child in root)
            if ((child.name == name ? child : FindDeep(child, name)) is { } found) return found;
        return null;
    }

    private static Transform FindNativeModelAnchor(Transform root, Transform marker)
    {
        foreach (Transform child in root)
            if (child != marker && child.GetComponentInChildren<Renderer>(true) != null) return child;
        return null;
    }

    private static Transform MountStaticModel(Transform root, GameObject prefab, Transform anchor, bool ported)
    {
        if (prefab == null) return null;
        var model = UnityEngine.Object.Instantiate(prefab, root, false).transform;
        // This name is what lets Held find the model again through FindDeep.
        model.name = MarkerName;
        AlignStaticToNativeBounds(root, model, anchor, ported);
        return model;
    }

    /// <summary>
    /// Slots are chosen from the renderer's own materials, kept the first time, so a later call sees
    /// the model's slots rather than the materials given before.
    /// </summary>
    private static void ApplyStaticMaterials(Transform model, Material glass, Material preview, Material opaque)
    {
        foreach (var renderer in model.GetComponentsInChildren<Renderer>(true))
        {
            if (!StaticBaseMaterials.TryGetValue(renderer.GetInstanceID(), out var own))
                StaticBaseMaterials[renderer.GetInstanceID()] = own = renderer.sharedMaterials;
            var slots = new Material[own.Length];
            for (var i = 0; i < own.Length; i++)
                slots[i] = preview ?? (own[i] != null && own[i].name.Contains("transp", StringComparison.OrdinalIgnoreCase) ? glass ?? own[i] : opaque ??= PortedTemplate());
            renderer.sharedMaterials = slots;
        }
    }

    internal static void ApplyDropped(DroppedItem dropped, ObjectPublicUI1SiBoIt1StBaItSiUnique item)
    {
        if (dropped == null || item?.info == null || _worldStaticPrefab == null || !ByItemId.TryGetValue(item.info.itemid, out var variant)) return;
        if (!DroppedItems.TryGetValue(dropped.GetInstanceID(), out var state)) DroppedItems[dropped.GetInstanceID()] = state = new DroppedItemState(dropped, item);
        // Mounted is set only at the end, so a call that returned early leaves the drop to be
        // retried.
        if (state.Mounted != null) return;
        var root = dropped.transform;
        var native = FindNativeModelAnchor(root, null); if (native == null) return;
        var renderers = native.GetComponentsInChildren<Renderer>(true);
        var opaque = FindOpaqueMaterial(renderers);
        // Bounds are read before mounting, so the new model's renderers are not included in the
        // target.
        var target = DropShape.BoundsOf(renderers, root);
        var model = MountStaticModel(root, _worldStaticPrefab, native, true);
        DropShape.Fit(model, root, target);
        AlignDroppedBottom(root, model);
        ApplyStaticMaterials(model, WorldMaterials.TryGetValue(variant.Shortname, out var material) ? material : null, null, opaque);
        state.Mounted = model;
    }
}
