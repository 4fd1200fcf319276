/*
 * Raises a mounted object so its lowest point is not below the host's. Each side is measured by
 * one renderer: the one with the most vertices, with a name ending in LOD0 adding a large bonus.
 * The host search skips renderers under the mounted transform.
 */
using System.Linq;

namespace JalleLin
{
	internal static partial class Glass
	{
		private static void AlignDroppedBottom(UnityEngine.Transform root, UnityEngine.Transform mounted)
		{
			UnityEngine.Bounds rootBounds;
			UnityEngine.Bounds mountedBounds;
			// Passing true also counts inactive host renderers; if either measurement fails,
			// nothing moves.
			if (!TryGetNativeRendererBounds(root, mounted, out rootBounds, true) || !TryGetCustomRendererBounds(mounted, out mountedBounds))
			{
				return;
			}
			float offset = rootBounds.min.y - mountedBounds.min.y;
			// Only upward moves happen: host min y 0.2 and mounted min y -0.1 give a 0.3 lift,
			// while a negative offset is ignored.
			if (offset > 0f)
			{
				mounted.position += UnityEngine.Vector3.up * offset;
			}
		}

		private static bool TryGetCustomRendererBounds(UnityEngine.Transform mounted, out UnityEngine.Bounds bounds)
		{
			bounds = default(UnityEngine.Bounds);
			UnityEngine.Renderer best = null;
			int bestScore = -1;
			foreach (UnityEngine.Renderer renderer in mounted.GetComponentsInChildren<UnityEngine.Renderer>(true))
			{
				if (renderer == null)
				{
					continue;
				}
				int score = RendererVertexCount(renderer);
				if (renderer.name.EndsWith("LOD0", System.StringComparison.OrdinalIgnoreCase))
				{
					// The bonus puts a LOD0 renderer ahead of any unmarked one below a million
					// vertices.
					score += 1000000;
				}
				if (score > bestScore)
				{
					best = renderer;
					bestScore = score;
				}
			}
			if (best == null)
			{
				return false;
			}
			bounds = best.bounds;
			UnityEngine.Vector3 size = bounds.size;
			// Degenerate bounds fail: the squared diagonal must exceed 1E-06, a diagonal above
			// 0.001.
			return size.sqrMagnitude > 1E-06f;
		}

		/// <summary>
		/// A ported model is measured against inactive native renderers too, a held one only against
		/// the active ones.
		/// </summary>
		private static bool TryGetNativeRendererBounds(UnityEngine.Transform root, UnityEngine.Transform mounted, out UnityEngine.Bounds bounds, bool ported)
		{
			UnityEngine.Renderer best = root.GetComponentsInChildren<UnityEngine.Renderer>(ported)
				.Where(renderer => renderer != null && !renderer.transform.IsChildOf(mounted))
				.OrderByDescending(renderer => RendererVertexCount(renderer) + (renderer.name.EndsWith("LOD0", System.StringComparison.OrdinalIgnoreCase) ? 1000000 : 0))
				.FirstOrDefault();
			bounds = best != null ? best.bounds : default(UnityEngine.Bounds);
			return best != null;
		}

		private static int RendererVertexCount(UnityEngine.Renderer renderer)
		{
			UnityEngine.SkinnedMeshRenderer skinned = renderer.TryCast<UnityEngine.SkinnedMeshRenderer>();
			UnityEngine.MeshFilter filter = renderer.GetComponent<UnityEngine.MeshFilter>();
			// Skinned renderers hold their own mesh, others use a MeshFilter on the same object;
			// with neither, the count is 0.
			UnityEngine.Mesh mesh = skinned != null ? skinned.sharedMesh : filter != null ? filter.sharedMesh : null;
			return mesh != null ? mesh.vertexCount : 0;
		}
	}
}
