/*
 * Creates per-variant glass materials by copying a source material, and picks each variant's
 * default tint from its suffix. New copies are handed to GlassColor.Track, and the refresh pass
 * tracks every stored view material again.
 */
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static Material MakeGlassMaterial(Material source, string name, GlassVariant variant)
        {
            // Works on a copy, so the shared source material keeps its own settings.
            Material material = new Material(source);
            material.name = "VeilGlass_" + name;
            material.hideFlags = HideFlags.None;
            GlassColor.Track(material, variant, null);
            // The logged alpha is read after Track has run on the copy.
            Plugin.Note("Glass material configured: " + name + " shader=" + material.shader.name + " alpha=" + material.GetColor("_Color").a.ToString());
            return material;
        }

        private static Color VariantTint(GlassVariant variant)
        {
            // Fallback tint for any suffix not matched below, such as "_yellow" or an empty
            // suffix.
            Color result = new Color(0.82f, 0.82f, 0.78f, 1f);
            // Lower-casing lets "_Blue" and "_BLUE" reach the same branch.
            string suffix = variant.Suffix.ToLowerInvariant();
            if (suffix == "_blue")
            {
                result = new Color(0.06f, 0.34f, 0.92f, 1f);
            }
            else if (suffix == "_green")
            {
                result = new Color(0.08f, 0.72f, 0.3f, 1f);
            }
            else if (suffix == "_pink")
            {
                result = new Color(0.72f, 0.08f, 0.58f, 1f);
            }
            else if (suffix == "_red")
            {
                result = new Color(0.78f, 0.05f, 0.035f, 1f);
            }
            return result;
        }

        internal static Color DefaultGlassTint(GlassVariant variant)
        {
            return VariantTint(variant);
        }

        /// <summary>Writes each variant's colour profile to its view glass again.</summary>
        internal static void RefreshTunedViewRenderers()
        {
            foreach (GlassVariant variant in Variants)
            {
                // Variants with no stored view material are skipped silently.
                if (ViewMaterials.TryGetValue(variant.Shortname, out Material material))
                {
                    GlassColor.Track(material, variant, null);
                }
            }
        }
    }
}
