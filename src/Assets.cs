/*
 * Loads one asset bundle from the game root's Bundles folder on the first call, caches it in a
 * static field and returns the same bundle afterwards, whatever argument is passed.
 */
using System.IO;
using BepInEx;
using UnityEngine;

namespace JalleLin;

internal static class Assets
{
    private static AssetBundle bundle;
    
    internal static AssetBundle Load(string unused)
    {
        if (bundle == null)
        {
            var path = Path.Combine(Paths.GameRootPath, "Bundles", "SRbundle");
            bundle = AssetBundle.LoadFromFile(path) ?? throw new InvalidDataException("Cannot load " + path);
            Glass.PinAsset(bundle);
        }
        return bundle;
    }
}
