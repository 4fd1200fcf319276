using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    // Recursive skeleton bone mapper. Maps a source hierarchy (mod model) onto a clone hierarchy (native clone),
    // reusing existing native bones by name where possible.
    private static Transform MapBone(Transform sourceBone, Transform nativeRoot, Transform fallback, ViewSwapState state, Dictionary<int, Transform> boneMap)
    {
        if (sourceBone == null)
            return fallback;

        var instanceId = sourceBone.GetInstanceID();
        // Memoized by instance ID so a bone that is parent to several bones gets only one shim,
        // and the upward parent recursion stops at bones already mapped.
        if (boneMap.TryGetValue(instanceId, out var existing))
            return existing;

        // Find the same named bone in the native skeleton clone.
        Transform nativeBone = FindDeep(nativeRoot, sourceBone.name);

        if (nativeBone != null)
        {
            boneMap[instanceId] = nativeBone;
            return nativeBone;
        }

        // No native analogue; create a shim and parent it under the mapped parent chain.
        Transform parentTarget;
        if (sourceBone.parent != null)
            parentTarget = MapBone(sourceBone.parent, nativeRoot, fallback, state, boneMap);
        else
            parentTarget = fallback;

        GameObject shim = new GameObject(sourceBone.name) { hideFlags = HideFlags.HideAndDontSave };
        shim.layer = parentTarget.gameObject.layer;
        Transform shimTransform = shim.transform;
        // Local space is kept so the pose copied below is relative to the mapped parent.
        shimTransform.SetParent(parentTarget, worldPositionStays: false);
        shimTransform.localPosition = sourceBone.localPosition;
        shimTransform.localRotation = sourceBone.localRotation;
        shimTransform.localScale = sourceBone.localScale;
        state.CreatedObjects.Add(shim);
        boneMap[instanceId] = shimTransform;
        return shimTransform;
    }

    // Translates the muzzle/barrel forward so bullet origin aligns with the swapped receiver's barrel.
    private static void ApplyMuzzleOffset(ViewSwapState state)
    {
        if (state.Muzzle == null)
            return;

        // Built from the stored base position rather than the current one, so repeated calls never
        // stack offsets; the offset runs along the parent's local Z.
        state.Muzzle.localPosition = state.MuzzleLocalPosition + Vector3.forward * MuzzleForwardOffset;
    }
}
