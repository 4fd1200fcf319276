/*
 * Picks materials out of Unity renderers: one method scans renderers for the first usable opaque
 * material, and the other looks up a material by exact name in an array.
 */
using System;
using System.Linq;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        /// <summary>
        /// Checks renderers in array order and each renderer's shared materials in slot order,
        /// returning the first one that passes every filter.
        /// </summary>
        private static Material FindOpaqueMaterial(Renderer[] renderers)
        {
            if (renderers == null)
                return null;

            foreach (Renderer renderer in renderers)
            {
                if (renderer == null)
                    continue;

                foreach (Material material in renderer.sharedMaterials)
                {
                    // The shader name prefix match is case-sensitive.
                    if (material == null
                        || material.shader == null
                        || !material.shader.isSupported
                        || material.passCount == 0
                        || !material.shader.name.StartsWith("Rust/Standard", StringComparison.Ordinal))
                        continue;

                    // A null name becomes empty, so the Contains checks below cannot throw.
                    string name = material.name ?? string.Empty;

                    // For example, "GlassTRANSP" is skipped because "transp" matches in any case.
                    if (name.Contains("transp", StringComparison.OrdinalIgnoreCase)
                        || name.Contains("transparent", StringComparison.OrdinalIgnoreCase)
                        || name.StartsWith("VeilRackPreview", StringComparison.Ordinal))
                        continue;

                    return material;
                }
            }

            return null;
        }

        /// <summary>The first material of that exact name, or null.</summary>
        private static Material FindMaterial(Material[] materials, string name)
        {
            // A null array gives null, and null entries are passed over.
            return materials?.FirstOrDefault(material => material != null && material.name == name);
        }
    }
}
