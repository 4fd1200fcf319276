/*
 * Maps each material slot for the view: names containing "transp" become glass; others take a
 * runtime opaque source, else the template, else themselves.
 */
using System;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static Material[] PrepareViewMaterials(Material[] sourceMaterials, Material glass, Material opaqueTemplate)
    {
        Material[] prepared;
        // A null array yields an empty one, so the result is never null.
        if (sourceMaterials == null)
        {
            prepared = Array.Empty<Material>();
        }
        else
        {
            prepared = new Material[sourceMaterials.Length];
            for (int i = 0; i < sourceMaterials.Length; i++)
            {
                prepared[i] = SelectViewMaterial(sourceMaterials[i], glass, opaqueTemplate);
            }
        }
        return prepared;
    }

    private static Material SelectViewMaterial(Material source, Material glass, Material opaqueTemplate)
    {
        // Case is ignored, so "Transparent" matches; a null glass skips to the opaque fallbacks.
        if (source != null && glass != null && source.name.Contains("transp", StringComparison.OrdinalIgnoreCase))
        {
            return glass;
        }
        return FindRuntimeOpaqueSource(source) ?? opaqueTemplate ?? source;
    }
}
