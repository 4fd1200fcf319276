using System;
using System.IO;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static bool TryLoadPackedBundles(byte[] packedBytes)
    {
        try
        {
            // The stream wraps the caller's array read-only and is disposed when the try block
            // exits, whether loading returns or throws.
            using var stream = new MemoryStream(packedBytes, writable: false);
            return TryLoadPackedBundles(stream);
        }
        catch (Exception)
        {
            // Any exception clears both bundle fields so a partial load never leaves one set
            // without the other.
            ResetPackedBundles();
            return false;
        }
    }

    private static void ResetPackedBundles()
    {
        _bundle = null;
        _shaderBundle = null;
    }

    internal static void PinAsset(UnityEngine.Object asset)
    {
        if (asset == null)
        {
            return;
        }

        try
        {
            // OR-ing keeps existing flags while keeping the asset from being unloaded when nothing
            // references it.
            asset.hideFlags |= HideFlags.DontUnloadUnusedAsset;
        }
        catch
        {
        }
    }
}
