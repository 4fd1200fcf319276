
/*
 * Picks the local rotation for the mounted transform whose renderer bounds best match the native
 * renderer bounds, then shifts the mounted transform so the two bounds centers coincide. It tries
 * ten turns, scores each by relative size mismatch and keeps the lowest.
 */
namespace JalleLin
{
    internal static partial class Glass
    {
		private static void AlignStaticToNativeBounds(UnityEngine.Transform root, UnityEngine.Transform mounted, UnityEngine.Transform nativeAnchor, bool ported = false)
		{
			UnityEngine.Bounds nativeBounds;
			UnityEngine.Quaternion baseRotation;
			UnityEngine.Vector3 baseScale;
			UnityEngine.Quaternion[] rotations;
			int bestIndex;
			float bestScore;
			UnityEngine.Bounds finalBounds;
			UnityEngine.Bounds customBounds;
			UnityEngine.Vector3 sizeDelta, nativeSize;
			float score;

			// Nothing on the mounted transform is touched when this returns here.
			if (root == null || mounted == null || !TryGetNativeRendererBounds(root, mounted, out nativeBounds, ported))
			{
				return;
			}

			// Each candidate is composed with this captured rotation, so trials never build on one
			// another.
			baseRotation = mounted.localRotation;
			baseScale = mounted.localScale;
			rotations = new[] { UnityEngine.Quaternion.identity, UnityEngine.Quaternion.Euler(90f, 0f, 0f), UnityEngine.Quaternion.Euler(-90f, 0f, 0f), UnityEngine.Quaternion.Euler(0f, 90f, 0f), UnityEngine.Quaternion.Euler(0f, -90f, 0f), UnityEngine.Quaternion.Euler(0f, 0f, 90f), UnityEngine.Quaternion.Euler(0f, 0f, -90f), UnityEngine.Quaternion.Euler(180f, 0f, 0f), UnityEngine.Quaternion.Euler(0f, 180f, 0f), UnityEngine.Quaternion.Euler(0f, 0f, 180f) };
			bestScore = float.MaxValue;
			bestIndex = 0;

			for (int index = 0; index < rotations.Length; index++)
			{
				mounted.localScale = baseScale;
				mounted.localRotation = baseRotation * rotations[index];
				if (!TryGetCustomRendererBounds(mounted, out customBounds))
				{
					continue;
				}

				sizeDelta = customBounds.size - nativeBounds.size;
				nativeSize = nativeBounds.size;
				// Each axis mismatch is squared relative to the native size, with a small floor
				// for flat axes; for example, native (2,1,1) against custom (1,2,1) gives 1/4 + 1
				// + 0 = 1.25.
				score = sizeDelta.x * sizeDelta.x / UnityEngine.Mathf.Max(0.0001f, nativeSize.x * nativeSize.x)
					+ sizeDelta.y * sizeDelta.y / UnityEngine.Mathf.Max(0.0001f, nativeSize.y * nativeSize.y)
					+ sizeDelta.z * sizeDelta.z / UnityEngine.Mathf.Max(0.0001f, nativeSize.z * nativeSize.z);
				// The margin keeps the earliest orientation on ties that rounding would break (a half
				// turn gives the same box), and identity wins if no orientation yields bounds.
				if (score < bestScore - 1E-05f)
				{
					bestScore = score;
					bestIndex = index;
				}
			}

			mounted.localScale = baseScale;
			mounted.localRotation = baseRotation * rotations[bestIndex];
			// If bounds fail here, the chosen rotation stays applied but the position is left as
			// it was.
			if (!TryGetCustomRendererBounds(mounted, out finalBounds))
			{
				return;
			}

			// Moving by the center difference makes the final center land on the native center.
			mounted.position += nativeBounds.center - finalBounds.center;
		}
	}
}
