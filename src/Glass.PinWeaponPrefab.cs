/*
 * Hands a weapon prefab and every mesh and material its child components reference to PinAsset,
 * including components on inactive children.
 */
using UnityEngine;

namespace JalleLin;
internal static partial class Glass
{

    internal static void PinWeaponPrefab(GameObject prefab)
    {
        if (prefab == null) return;
        PinAsset(prefab);
        foreach (MeshFilter meshFilter in prefab.GetComponentsInChildren<MeshFilter>(true))
        {
            PinAsset(meshFilter.sharedMesh);
        }
        foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
        {
            // Skinned renderers hold their mesh themselves rather than through a MeshFilter, so it
            // is only reached here.
            SkinnedMeshRenderer? skin = renderer.TryCast<SkinnedMeshRenderer>();
            if (skin is not null)
            {
                PinAsset(skin.sharedMesh);
            }
            foreach (Material material in renderer.sharedMaterials)
            {
                PinAsset(material);
            }
        }
    }
}
