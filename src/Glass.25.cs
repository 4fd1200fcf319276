using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Swaps the held weapon's model for the glass rig, reusing an existing mount if the marker is
    /// already present, so repeated calls do not stack copies.
    /// </summary>
    internal static void Held(HeldEntity held)
    {
        if (held == null || _worldStaticPrefab == null || !TryGetVariant(held, out var v)) return;
        var root = held.transform;
        var anchor = FindDeep(root, MarkerName);
        Material opaque = null;
        if (anchor == null)
        {
            // Without a native model to align against, nothing is mounted; the opaque material is
            // captured before the mount so it comes from the original renderers.
            var native = FindNativeModelAnchor(root, null); if (native == null) return;
            opaque = FindOpaqueMaterial(native.GetComponentsInChildren<Renderer>(true));
            anchor = MountStaticModel(root, _bundle?.LoadAsset<GameObject>("assets/glassak/model/w_ar_glass_rig.prefab") ?? _worldStaticPrefab, native, v.Mode != LimbMode.Off);
            if (anchor == null) return;
            // Reparented with identity transforms, so the mount itself sits exactly on the weapon
            // root.
            anchor.SetParent(root, false);
            anchor.localPosition = Vector3.zero;
            anchor.localRotation = Quaternion.identity;
            anchor.localScale = Vector3.one;
        }
        Hands.Register(held, anchor.gameObject);
        // AlwaysAnimate keeps the rig posing when culled; the animator only runs in Advanced mode.
        var a = anchor.GetComponentInChildren<Animator>(); if (a != null) { a.runtimeAnimatorController = _bundle?.LoadAsset<RuntimeAnimatorController>("assets/glassak/controller/glass_ak_worldmodel.controller"); a.cullingMode = AnimatorCullingMode.AlwaysAnimate; a.enabled = v.Mode == LimbMode.Advanced; }
        // Shortnames missing from the map get a null world material.
        ApplyStaticMaterials(anchor, WorldMaterials.TryGetValue(v.Shortname, out var m) ? m : null, null, opaque);
    }
}
