/*
 * Builds a hidden, unsaved mesh renderer for baked ammo next to a skinned template, recording the
 * object, filter and renderer in the swap state, and formats material arrays as text.
 */
using UnityEngine;

namespace JalleLin {
    internal static partial class Glass {
        private static void CreateAmmoRenderer(SkinnedMeshRenderer template, Material material, ViewSwapState state) {
            // Falls back to the template's parent when it has no root bone.
            Transform parent = template.rootBone ?? template.transform.parent;
            var go = new GameObject("VeilGlassAkBakedAmmo");
            go.hideFlags = HideFlags.DontSave;
            go.layer = template.gameObject.layer;

            go.transform.SetParent(parent, false);

            state.CreatedObjects.Add(go);

            var filter = go.AddComponent<MeshFilter>();
            // Looks up the baked mesh by the template mesh's instance ID and leaves the filter
            // empty if none was baked.
            filter.sharedMesh = AmmoMeshes.TryGetValue(template.sharedMesh.GetInstanceID(), out Mesh mesh) ? mesh : null;

            state.AmmoMeshFilter = filter;

            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = new Material[] { material };
            // Starts hidden.
            renderer.enabled = false;

            state.AmmoRenderer = renderer;
            RegisterViewRenderer(renderer);

        }

        private static string DescribeMaterials(Material[] materials) {
            if (materials == null) {
                return "<none>";
            }
            string[] descriptions = new string[materials.Length];
            for (int i = 0; i < materials.Length; i++) {
                var mat = materials[i];
                descriptions[i] = mat != null ? $"{mat.name}/" + (mat.shader != null ? mat.shader.name : "<none>") : "<null>";
            }
            return string.Join(",", descriptions);
        }
    }
}
