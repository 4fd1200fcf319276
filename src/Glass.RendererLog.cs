/*
 * Collects a renderer's mesh name, vertex count, bone count and root bone name, reading skinned
 * renderers directly and other renderers through their MeshFilter.
 */
using System.Diagnostics;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Calls to this method, with their argument expressions, are compiled away unless
    /// VEIL_GLASSAK_SOURCE_LOGGING is defined where the caller is compiled.
    /// </summary>
    [Conditional("VEIL_GLASSAK_SOURCE_LOGGING")]
    private static void LogRenderer(string stage, Renderer renderer)
    {
        if (renderer == null)
        {
            return;
        }

        // These defaults remain whenever no mesh or bones are found.
        string meshName = "<none>";
        int vertexCount = 0;
        int boneCount = 0;
        string rootBoneName = "<none>";

        // Any exception during the lookups is swallowed, leaving the values gathered so far.
        try
        {
            SkinnedMeshRenderer skinnedMeshRenderer = renderer.TryCast<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                meshName = skinnedMeshRenderer.sharedMesh != null ? skinnedMeshRenderer.sharedMesh.name : "<none>";
                vertexCount = skinnedMeshRenderer.sharedMesh != null ? skinnedMeshRenderer.sharedMesh.vertexCount : 0;
                boneCount = skinnedMeshRenderer.bones != null ? skinnedMeshRenderer.bones.Length : 0;
                rootBoneName = skinnedMeshRenderer.rootBone != null ? skinnedMeshRenderer.rootBone.name : "<none>";
            }
            else
            {
                // Bone count and root bone keep their defaults on this path.
                MeshFilter filter = renderer.GetComponent<MeshFilter>();
                meshName = filter != null && filter.sharedMesh != null ? filter.sharedMesh.name : "<none>";
                vertexCount = filter != null && filter.sharedMesh != null ? filter.sharedMesh.vertexCount : 0;
            }
        }
        catch
        {
        }
    }
}
