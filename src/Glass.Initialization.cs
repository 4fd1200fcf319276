/*
 * Loads the Glass asset bundle from in-memory bytes or a file path, trying the packed bundle
 * format first and falling back to a single AssetBundle. It then requires the view rig, world
 * model and controller before running the remaining asset loads and item injection, in that order.
 * State is shared through static fields, and _initialized makes the sequence run once.
 */
using System;
using System.IO;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static void CompleteInitialization(GameObject host, string path, byte[] packedBytes)
        {
            // Repeat calls return here, so only the first successful pass loads anything.
            if (_initialized)
            {
                return;
            }

            // Bytes take precedence over the path when both are given.
            if (packedBytes != null)
            {
                if (!TryLoadPackedBundles(packedBytes))
                {
                    _bundle = AssetBundle.LoadFromMemory(packedBytes);
                }
            }
            else if (path != null)
            {
                if (!TryLoadPackedBundles(path))
                {
                    _bundle = AssetBundle.LoadFromFile(path);
                }
            }

            // This is reached with a null bundle when neither input produced one, including when
            // both are null.
            if (_bundle == null)
            {
                throw new InvalidDataException("Glass AK bundle could not be loaded");
            }

            _initialized = true;
            if (!EnsureRuntimeAssets())
            {
                throw new InvalidDataException("Glass AK runtime assets incomplete");
            }

            LoadBundleAssets();
            LoadShaderBundleAssets();
            LoadFiveWayOriginalShaderTests();
            TryInjectItems();
        }

        /// <summary>
        /// Loads the view rig, the static world model and the view controller from the bundle once
        /// and pins them; true when all three are there.
        /// </summary>
        private static bool EnsureRuntimeAssets()
        {
            // A null view prefab marks the assets as not yet loaded, so the three loads run
            // together once.
            if (_viewPrefab == null && _bundle != null)
            {
                _viewPrefab = _bundle.LoadAsset<GameObject>(ViewPrefabPath);
                _worldStaticPrefab = _bundle.LoadAsset<GameObject>(WorldStaticPrefabPath);
                _viewController = _bundle.LoadAsset<RuntimeAnimatorController>(ViewControllerPath);
                PinWeaponPrefab(_viewPrefab);
                PinWeaponPrefab(_worldStaticPrefab);
                PinAsset(_viewController);
            }

            return _viewPrefab != null && _worldStaticPrefab != null && _viewController != null;
        }

        private static bool TryLoadPackedBundles(string path)
        {
            bool loaded = false;
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    loaded = TryLoadPackedBundles(stream);
                }
            }
            catch (Exception)
            {
                // Any open or read failure clears the packed state and returns false, letting the
                // caller fall back to LoadFromFile.
                ResetPackedBundles();
            }

            return loaded;
        }
    }
}
