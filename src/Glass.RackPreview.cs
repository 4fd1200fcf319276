/*
 * Builds one blue-tinted preview material, caches it, and reuses it on later calls; it also
 * reports as text whether a slot holds an item definition.
 */
using System;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static string SafeSlotUsed(ObjectPublicIt1PlGC1SiItInTrVeUnique slot)
    {
        // Yields "True" or "False", and any exception becomes "<error>".
        try { return slot == null ? "<null>" : (slot.field_Private_ItemDefinition_0 != null).ToString(); }
        catch { return "<error>"; }
    }

    internal static Material GetRackPreviewMaterial(Transform root)
    {
        // Once the material exists, later calls ignore root.
        if (_rackPreviewMaterial != null)
        {
            return _rackPreviewMaterial;
        }

        // Passing true includes inactive renderers in the search.
        Material found = FindOpaqueMaterial(root.GetComponentsInChildren<Renderer>(true));

        try
        {
            if (found != null)
            {
                _rackPreviewMaterial = new Material(found);
            }
            else
            {
                // If neither shader exists, nothing is cached, so the next call tries again.
                Shader shader = Shader.Find("Rust/Standard") ?? Shader.Find("Standard");
                if (shader == null)
                {
                    return null;
                }

                _rackPreviewMaterial = new Material(shader);
            }

            _rackPreviewMaterial.name = "VeilRackPreviewBlue";
            ApplyGlassTint(_rackPreviewMaterial, new Color(0.02f, 0.32f, 1f, 0.42f), true);
            PinAsset(_rackPreviewMaterial);
            _rackPreviewMaterial.hideFlags = HideFlags.HideAndDontSave;
        }
        catch (Exception)
        {
            return null;
        }

        return _rackPreviewMaterial;
    }

    /// <summary>The transparent queue (3000) is where Unity draws blended materials.</summary>
    private static void ApplyGlassTint(Material material, Color tint, bool transparent)
    {
        material.color = tint;
        // When transparent is false, the render queue is left as it was.
        if (transparent) material.renderQueue = 3000;
    }
}
