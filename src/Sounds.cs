/*
 * Loads audio clips from asset bundles into one shared dictionary keyed by prefix plus clip name.
 * Each prefix loads once; asset paths are picked by whether the prefix contains "gesture".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JalleLin;

internal static class Sounds
{
    private sealed class PrefixFilter
    {
        public string prefix;

        public Func<string, bool> match;

        internal bool Matches(string name)
        {
            // Ordinal and case-sensitive, so only asset paths spelled exactly this way match.
            return name
                .StartsWith(prefix.Contains("gesture")
                    ? "assets/portaudio/gestures/"
                    : "assets/portaudio/planner/",
                    StringComparison.Ordinal);
        }
    }

    private static readonly Dictionary<string, AudioClip> clips;

    private static readonly HashSet<string> loaded;
    
    internal static void Load(AssetBundle bundle, string prefix)
    {
        PrefixFilter filter = new();
        // A repeated prefix returns at once, even when the bundle is different.
        if (!loaded.Add(filter.prefix = prefix)) return;
        foreach (string name in
                 bundle.GetAllAssetNames().Where(filter.match ??= filter.Matches))
        {
            AudioClip clip = bundle.LoadAsset<AudioClip>(name);
            if(clip != null)
            {
                Glass.PinAsset(clip);
                // A clip whose prefixed name already exists replaces the earlier one.
                clips[filter.prefix + clip.name] = clip;
            }
        }
    }

    static Sounds()
    {
        clips = new(StringComparer.Ordinal);
        loaded = new(StringComparer.Ordinal);
    }
}
