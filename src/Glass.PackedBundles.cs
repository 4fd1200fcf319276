using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Packed format: the ASCII magic "SRPK", then the main bundle and the shader bundle, each an
    /// Int32 little-endian length followed by that many bytes. False when the magic is not there.
    /// </summary>
    private static bool TryLoadPackedBundles(Stream stream)
    {
        using var reader = new BinaryReader(stream);
        if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "SRPK") return false;
        _bundle = AssetBundle.LoadFromMemory(reader.ReadBytes(reader.ReadInt32()));
        _shaderBundle = AssetBundle.LoadFromMemory(reader.ReadBytes(reader.ReadInt32()));
        return true;
    }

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
