using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Il2Cppscg;
using UnityEngine.Rendering.PostProcessing;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rust.UI;
using Console = System.Console;
using Input = UnityEngine.Input;
using Rust.Localization;
using Object = UnityEngine.Object;
using Rust.UI.Base;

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

        #region Purpose: Clone a prefab
        internal static GameObject Clone(GameObject source)
        {
            if (templates == null)
            {
                var article = new GameObject("SRTemplates");
                templates = article.transform;
                // The container is turned off before anything is parented to it, so every clone
                // starts out inactive.
                article.SetActive(false);
                // Keeps the container and all clones alive across scene loads.
                GameObject.DontDestroyOnLoad(article);
            }
            // Parenting under the inactive container keeps the clone from running Awake or Start,
            // and passing false keeps the source's local position, rotation and scale rather than
            // its world placement.
            var fab = GameObject.Instantiate(source, templates, false);
            // The clone is set inactive too, so it stays off even after it is moved out of the
            // container.
            fab.SetActive(false);
            return fab;
        }
        private static Transform templates;
        #endregion Purpose: Clone a prefab
    }
}
