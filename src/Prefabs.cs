using System;
using UnityEngine;

namespace JalleLin
{
    internal static class Prefabs
    {
        private static Il2CppSystem.Collections.Generic.Dictionary<string, string> paths;
        private static Il2CppSystem.Collections.Generic.Dictionary<string, string> guids;
        private static Il2CppSystem.Collections.Generic.Dictionary<string, UnityEngine.Object> objects;
        private static Il2CppSystem.Collections.Generic.Dictionary<string, UnityEngine.GameObject> prefabs;
        private static Il2CppSystem.Collections.Generic.Dictionary<string, uint> numbers;
        private static Il2CppSystem.Collections.Generic.Dictionary<uint, string> names;

        static Prefabs()
        {
            // The game's own registries: the manifest's path/guid maps and objects, the prefab cache
            // and the string pool.
            paths = GameManifest.guidToPath;
            guids = GameManifest.pathToGuid;
            objects = GameManifest.guidToObject;
            prefabs = FileSystem.cache;
            numbers = StringPool.toNumber;
            names = StringPool.toString;
        }

        /// <summary>
        /// Registers a prefab of the plug-in's under a path in every registry of the game's prefab
        /// lookup, and returns the reference that names it. A path already registered gets its guid
        /// and number again.
        /// </summary>
        internal static GameObjectRef Register(string path, GameObject prefab)
        {
            if (!guids.TryGetValue(path, out var guid))
            {
                guid = Guid.NewGuid().ToString("N");
                guids[path] = guid;
                paths[guid] = path;
            }
            objects[guid] = prefab;
            prefabs[path] = prefab;
            if (!numbers.TryGetValue(path, out var number))
            {
                number = (uint)path.GetHashCode();
                numbers[path] = number;
                names[number] = path;
            }
            return new GameObjectRef { guid = guid };
        }

        internal static GameObject Clone(GameObject source)
        {
            if (templates == null)
            {
                var container = new GameObject("SRTemplates");
                templates = container.transform;
                // The container is turned off before anything is parented to it, so every clone
                // starts out inactive.
                container.SetActive(false);
                // Keeps the container and all clones alive across scene loads.
                GameObject.DontDestroyOnLoad(container);
            }
            // Parenting under the inactive container keeps the clone from running Awake or Start,
            // and passing false keeps the source's local position, rotation and scale rather than
            // its world placement.
            var clone = GameObject.Instantiate(source, templates, false);
            // The clone is set inactive too, so it stays off even after it is moved out of the
            // container.
            clone.SetActive(false);
            return clone;
        }
        private static Transform templates;
    }
}
