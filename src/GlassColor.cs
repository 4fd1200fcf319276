/*
 * Binds per-variant glass material settings as BepInEx config entries and writes them onto
 * materials. Initialize must run first: it creates one Settings per Glass.Variants entry, seeded
 * from that shortname's saved default row. Track reads each key through Settings.Get and writes it
 * to the material as a float. For colour keys it also writes the variant colour with that value as
 * alpha. Tick asks Glass to refresh its tuned view renderers.
 */
using BepInEx.Configuration;
using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;

internal static class GlassColor
{
    private const string NativeShader = "Rust/Standard (Specular setup)";
    /// <summary>
    /// Order matters: each SavedDefaults row is read in parallel with this array, so position i of
    /// a row is the default for Keys[i].
    /// </summary>
    private static readonly string[] Keys =
    {
        "MainTint", "ReflectionColor", "BaseColor", "_BaseColor", "OpacityMultiplier",
        "FresnelBias", "FresnelScale", "EdgeTintAmount", "EdgeTintPower", "NormalStrength"
    };
    /// <summary>
    /// Each row needs at least Keys.Length values, or the Settings constructor fails with an index
    /// error.
    /// </summary>
    private static readonly Dictionary<string, float[]> SavedDefaults = new()
    {
        ["rifle.glassak"] = new[] { .28f, .34f, .11f, .46f, .82f, .20f, .48f, .50f, 1.60f, .42f },
        ["rifle.glassak.pale"] = new[] { .30f, .38f, .13f, .50f, .86f, .20f, .45f, .50f, 1.70f, .42f },
        ["rifle.glassak.jet"] = new[] { .24f, .30f, .10f, .42f, .80f, .15f, .55f, .55f, 1.80f, .35f }
    };
    private static readonly Dictionary<string, Settings> Profiles = new();
    private static Shader _shader;
    private static bool _initialized;
    private static bool _shaderChanged;

    static GlassColor()
    {
        // The last three variants reuse the first three rows, in the same order.
        SavedDefaults["rifle.glassak.desert"] = SavedDefaults["rifle.glassak"];
        // These assign the same array instances as their source rows, not copies.
        SavedDefaults["rifle.glassak.forest"] = SavedDefaults["rifle.glassak.pale"];
        SavedDefaults["rifle.glassak.sunset"] = SavedDefaults["rifle.glassak.jet"];
    }

    internal static void Initialize()
    {
        // Repeat calls return early, so config entries are bound only once.
        if (_initialized) { return; }
        foreach (var variant in Glass.Variants)
        {
            // A variant whose shortname has no SavedDefaults row throws KeyNotFoundException here,
            // before _initialized is set.
            Profiles[variant.Shortname] = new Settings(variant.Shortname, SavedDefaults[variant.Shortname]);
        }
        _initialized = true;
    }

    private sealed class Settings
    {
        internal readonly Dictionary<string, ConfigEntry<float>> Values = new();

        internal Settings(string shortname, float[] defaults)
        {
            // For example, shortname rifle.glassak binds its entries under the section
            // GlassAK.rifle.glassak.
            var section = string.Concat("GlassAK.", shortname);
            // The returned entry is not kept, and nothing shown reads this setting back.
            Plugin.Settings.Bind(section, "Shader", NativeShader, "Saved material preset shader; in-game tuning editor is archived.");
            for (var i = 0; i < Keys.Length; i++)
            {
                // Every key is clamped to 0..1 except NormalStrength, which allows up to 1.5, and
                // EdgeTintPower, which allows up to 2; Get relies on this range being an
                // AcceptableValueRange.
                Values[Keys[i]] = Plugin.Settings.Bind(section, Keys[i], defaults[i],
                    new ConfigDescription(Keys[i], new AcceptableValueRange<float>(0f, Keys[i] == "NormalStrength" ? 1.5f : Keys[i] == "EdgeTintPower" ? 2f : 1f)));
            }
        }

        internal float Get(string key)
        {
            var entry = Values[key];
            var range = (AcceptableValueRange<float>)entry.Description.AcceptableValues;
            // A NaN or infinite config value falls back to the bound default, such as 1.60 for
            // EdgeTintPower on rifle.glassak. A finite 2.5 for EdgeTintPower comes back as 2.
            var value = float.IsFinite(entry.Value) ? entry.Value : (float)entry.DefaultValue;
            return Mathf.Clamp(value, range.MinValue, range.MaxValue);
        }
    }

    internal static void Tick()
    {
        // While _shaderChanged is set, refreshing waits until the application has focus; otherwise
        // each call refreshes.
        if (_shaderChanged && !Application.isFocused) { return; }
        _shaderChanged = false;
        Glass.RefreshTunedViewRenderers();
    }

    /// <summary>
    /// Writes the variant's profile to the material: every key as a float, and the colour keys also
    /// as the variant's colours with the key's value as alpha. A renderer, when given, draws it.
    /// </summary>
    internal static void Track(Material material, GlassVariant variant, Renderer renderer)
    {
        var target = new MaterialTarget { material = material };
        // Throws KeyNotFoundException if Initialize has not run or the variant was not among
        // Glass.Variants at that time.
        var profile = Profiles[variant.Shortname];
        foreach (var key in Keys)
        {
            var value = profile.Get(key);
            SetFloatIfPresent(key, value, ref target);
            Color? color = key switch
            {
                "MainTint" => variant.Base,
                "BaseColor" or "_BaseColor" => variant.Secondary,
                "ReflectionColor" => variant.Accent,
                _ => null
            };
            // For example, MainTint at .28 writes variant.Base's RGB with alpha .28, beside the
            // float .28 written above.
            if (color is { } c) { SetColorIfPresent(key, new Color(c.r, c.g, c.b, value), ref target); }
        }
        if (renderer != null) { renderer.sharedMaterial = material; }
    }

    private struct MaterialTarget { public Material material; }

    /// <summary>
    /// Properties absent from the material are skipped, so a material lacking some keys still
    /// receives the rest.
    /// </summary>
    private static void SetFloatIfPresent(string property, float value, ref MaterialTarget target)
    {
        if (target.material.HasProperty(property)) { target.material.SetFloat(property, value); }
    }

    private static void SetColorIfPresent(string property, Color value, ref MaterialTarget target)
    {
        if (target.material.HasProperty(property)) { target.material.SetColor(property, value); }
    }
}
