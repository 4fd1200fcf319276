/*
 * Walks the renderers and their shared materials in list order and returns the first material that
 * passes the pass-count and name checks, so the result depends on renderer and slot order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static Material FindViewOpaqueTemplate(List<SkinnedMeshRenderer> renderers)
        {
            foreach (var renderer in renderers)
            {
                if (renderer == null)
                    continue;

                foreach (var mat in renderer.sharedMaterials)
                {
                    // Null materials, materials without a shader and materials with more than two
                    // passes are skipped.
                    if (mat == null || mat.shader == null || mat.passCount > 2)
                        continue;

                    var materialName = mat.name ?? string.Empty;
                    // Names are matched without regard to case, so a material named "Body_TRANSP"
                    // counts as translucent and is passed over.
                    var translucentMaterial = materialName.Contains("transp", StringComparison.OrdinalIgnoreCase)
                        || materialName.Contains("transparent", StringComparison.OrdinalIgnoreCase);

                    if (!translucentMaterial)
                        return mat;
                }
            }

            // Reached on an empty list or when every material was filtered out.
            return null;
        }
    }
}
