/*
 * Maps a material to a registered opaque counterpart by its name without the runtime instance
 * suffix, and tests bone names for exact, case-sensitive membership in a fixed list.
 */
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static Material FindRuntimeOpaqueSource(Material source)
    {
        if (source == null)
        {
            return null;
        }

        var name = source.name ?? string.Empty;
        const string instanceSuffix = " (Instance)";
        var instanceIndex = name.IndexOf(instanceSuffix, System.StringComparison.Ordinal);
        // Cutting at the first suffix turns "Glass (Instance)" into "Glass"; a name starting with
        // the suffix is kept whole.
        if (instanceIndex > 0)
        {
            name = name.Substring(0, instanceIndex);
        }

        if (RuntimeOpaqueSources.TryGetValue(name, out var opaqueSource))
        {
            return opaqueSource;
        }

        return null;
    }

    private static bool IsBulletFeedBone(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        for (var i = 0; i < BulletFeedBones.Length; i++)
        {
            if (string.Equals(name, BulletFeedBones[i], System.StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }
}
