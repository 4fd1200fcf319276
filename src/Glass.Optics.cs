/*
 * Writes glass-shader float settings onto a material, picking values from the variant's color and
 * from whether the material is for the view model. The color is taken from the variant suffix.
 * Each property is set only if the material's shader declares it, so one routine serves shaders
 * with different property sets, including both "_IOR" and "_Ior" spellings.
 */
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static void ApplyOriginalRustOptics(Material material, GlassVariant variant, bool viewModel)
        {
            // An empty suffix maps to "default"; otherwise leading underscores are trimmed and the
            // rest lowercased, so "_Pink" becomes "pink".
            string color = variant.Suffix.Length == 0
                ? "default"
                : variant.Suffix.TrimStart('_').ToLowerInvariant();

            // View-model lensing is 2.0 for default, 3.0 for pink and 2.7 for other colors; the
            // world model always uses 0.4.
            float lensing = viewModel
                ? color == "default" ? 2.0f : color == "pink" ? 3.0f : 2.7f
                : 0.4f;
            float absorption = viewModel
                ? color == "green" ? 3.0f : color == "pink" ? 1.0f : color == "red" ? 4.0f : 2.0f
                : 0.0f;
            // Example: blue gives 0.9 on the view model but 1.0 on the world model.
            float transparency = viewModel
                ? color == "default" ? 0.2f : color == "blue" ? 0.9f : color == "green" ? 0.805f : 0.5f
                : color == "default" ? 0.2f : 1.0f;

            SetFloatIfPresent(material, "_GlassThickness", viewModel ? 4.0f : 1.0f);
            SetFloatIfPresent(material, "_IOR", 1.52f);
            SetFloatIfPresent(material, "_Ior", 1.52f);
            SetFloatIfPresent(material, "_Lensing", lensing);
            SetFloatIfPresent(material, "_Transparency", transparency);
            SetFloatIfPresent(material, "_RefractionOpacity", 1.0f);
            SetFloatIfPresent(material, "_ChromaticAberration", 1.0f);
            SetFloatIfPresent(material, "_AbsorptionDensity", absorption);
            SetFloatIfPresent(material, "_AbsorptionFrost", viewModel ? 1.0f : 0.0f);
            SetFloatIfPresent(material, "_Frost", viewModel ? 0.1f : MuzzleForwardOffset);
            SetFloatIfPresent(material, "_FrostDetailPreserve", 0.6f);
            SetFloatIfPresent(material, "_FrostTintAmount", 1.0f);
            SetFloatIfPresent(material, "_FrostFloor", !viewModel && color == "red" ? 0.0f : 0.6f);
            SetFloatIfPresent(material, "_FresnelStrength", 1.0f);
            SetFloatIfPresent(material, "_FresnelPower", 5.0f);
            // Derived from lensing: a pink view model gets 0.0125 + 3.0 * 0.00625 = 0.03125, and
            // any world model gets 0.0125 + 0.4 * 0.00625 = 0.015.
            if (material.HasProperty("_RefractionIntensity"))
                material.SetFloat("_RefractionIntensity", 0.0125f + lensing * 0.00625f);
        }

        /// <summary>
        /// Properties the shader lacks are skipped without error.
        /// </summary>
        private static void SetFloatIfPresent(Material material, string property, float value)
        {
            if (material.HasProperty(property))
                material.SetFloat(property, value);
        }
    }
}
