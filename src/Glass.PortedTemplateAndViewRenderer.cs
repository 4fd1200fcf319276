/*
 * Supplies a shared template material and hooks a renderer into ViewModelRenderer draw events. The
 * template is cached in portedTemplate: it prefers an opaque material from the renderers under the
 * parent item's entity prefab, and otherwise builds one from a Rust standard shader.
 */
using System;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static Material PortedTemplate()
    {
        if (portedTemplate != null) return portedTemplate;

        var prefab = ItemManager.FindItemDefinition(ParentShortname)
            ?.GetComponent<ItemModEntity>()
            ?.entityPrefab;
        var parent = prefab == null ? null : Native.Get(prefab);

        if (parent != null)
        {
            portedTemplate = FindOpaqueMaterial(
                parent.GetComponentsInChildren<Renderer>(true));
        }
        else
        {
            portedTemplate = null;
        }

        if (portedTemplate != null) return portedTemplate;

        // The specular shader is preferred. A missing or unsupported shader throws instead of
        // caching an unusable material.
        Shader sh = Shader.Find("Rust/Standard (Specular setup)") ?? Shader.Find("Rust/Standard");
        if (sh == null || !sh.isSupported)
            throw new InvalidOperationException("Rust standard shader unavailable");
        portedTemplate = new Material(sh) { name = "SRPortedTemplate" };
        PinAsset(portedTemplate);
        return portedTemplate;
    }

    internal static void RegisterViewRenderer(Renderer renderer)
    {
        var viewObject = renderer.gameObject;
        var was = viewObject.activeSelf;
        // The object is made active while the component is added and wired, then set back to its
        // earlier state.
        viewObject.SetActive(true);
        var mb = viewObject.GetComponent<ViewModelRenderer>();
        if (mb == null)
            mb = viewObject.AddComponent<ViewModelRenderer>();

        try
        {
            // Clearing first keeps draw events from being registered twice on a reused component.
            // Any failure here is ignored.
            mb.RemoveDrawEvents();
        }
        catch
        {
        }

        mb.field_Private_Renderer_0 = renderer;

        mb.CacheReferences();

        mb.AddDrawEvents();

        mb.enabled = true;
        viewObject.SetActive(was);
    }
}
