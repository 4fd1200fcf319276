/*
 * Loads materials from the shader bundle into name-keyed tables and builds each variant's view and
 * world glass materials. The first material whose shader is exactly the refraction glass shader
 * becomes the template for every variant; other materials with a working shader are kept as
 * runtime opaque sources.
 */
using System;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static bool IsUsableRuntimeMaterial(Material material)
        {
            // A material qualifies only if it exists, has at least one pass, and its shader is
            // present and is not Unity's error shader.
            return material != null && material.passCount > 0 && material.shader != null && !material.shader.name.Contains("InternalErrorShader", StringComparison.Ordinal);
        }

        private static void LoadFiveWayOriginalShaderTests()
        {
        }

        /// <summary>
        /// Sorts the shader bundle's materials into original glass and runtime opaque sources, by
        /// name; with original glass there, each variant's view and world glass is made from it.
        /// </summary>
        private static void LoadShaderBundleAssets()
        {
            // Without a bundle, every dictionary is left as it was.
            if (_shaderBundle == null) return;
            Material original = null;
            foreach (var material in _shaderBundle.LoadAllAssets<Material>())
            {
                if (IsUsableOriginalGlass(material))
                {
                    NativeGlassMaterials[material.name] = material;
                    // Only the first qualifying glass material is used as the template; later ones
                    // are still stored by name, and a repeated name overwrites the earlier entry.
                    original ??= material;
                }
                else if (IsUsableRuntimeMaterial(material)) RuntimeOpaqueSources[material.name] = material;
            }
            // If no glass was found, no variant materials are built, but the runtime opaque
            // sources are kept.
            if (original == null) return;
            foreach (var variant in Variants)
            {
                // The new material is stored first and then tuned in place; the final argument is
                // true for view materials and false for world ones.
                ApplyOriginalRustOptics(ViewMaterials[variant.Shortname] = MakeGlassMaterial(original, "VM_" + variant.Shortname, variant), variant, true);
                ApplyOriginalRustOptics(WorldMaterials[variant.Shortname] = MakeGlassMaterial(original, "WM_" + variant.Shortname, variant), variant, false);
            }
        }

        private static bool IsUsableOriginalGlass(Material material)
        {
            var usable = material != null
                && material.shader != null
                && material.passCount > 0;
            if (!usable)
            {
                return false;
            }

            var shaderName = material.shader.name ?? string.Empty;
            return shaderName.Equals("Custom/Standard Glass Refraction Glass AR", StringComparison.OrdinalIgnoreCase)
                && !shaderName.Contains("InternalErrorShader", StringComparison.Ordinal);
        }

        private static string DescribeOriginalMaterial(Material material)
        {
            // For example, a two-pass material named "Glass" with shader "S" gives
            // "Glass/S/passes=2".
            return material == null ? "<missing>" : material.name + "/" + (material.shader != null ? material.shader.name : "<missing>") + "/passes=" + material.passCount;
        }
    }
}
