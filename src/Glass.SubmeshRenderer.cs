/*
 * Builds a hidden, disabled SkinnedMeshRenderer that copies a template renderer's placement and
 * skeleton but draws one given mesh with a single material, then records it in the swap state and
 * registers it.
 */
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static SkinnedMeshRenderer CreateViewSubmeshRenderer(SkinnedMeshRenderer template, Mesh mesh, Material material, ViewSwapState state, int submesh)
        {
            var go = new GameObject($"VeilGlassAkSubmesh_{template.name}_{submesh}");
            go.hideFlags = HideFlags.DontSave;
            go.layer = template.gameObject.layer;

            // Passing false keeps local values, so the copied local transform below places the new
            // object exactly as the template, as its sibling.
            go.transform.SetParent(template.transform.parent, false);
            go.transform.localPosition = template.transform.localPosition;
            go.transform.localRotation = template.transform.localRotation;
            go.transform.localScale = template.transform.localScale;

            var renderer = go.AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = mesh;
            // Sharing the template's bones and root bone makes the mesh deform with the same
            // skeleton.
            renderer.bones = template.bones;
            renderer.rootBone = template.rootBone;
            renderer.sharedMaterials = new Il2CppReferenceArray<Material>(1)
            {
                [0] = material
            };
            renderer.updateWhenOffscreen = true;
            renderer.enabled = false;
            // Any exception from setting forceRenderingOff is ignored, so creation still
            // completes.
            try
            {
                renderer.forceRenderingOff = false;
            }
            catch
            {
            }
            state.CreatedObjects.Add(go);
            RegisterViewRenderer(renderer);
            return renderer;
        }
    }
}
