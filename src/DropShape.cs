/*
 * Measures a model's combined mesh bounds in another transform's space, and fits a model into a
 * target box. Fit places a new holder at the box centre and parents the model under it. It then
 * tries six axis rotations and keeps the one whose proportions best match the box. Finally it
 * scales the holder per axis and recentres the model.
 */
using System;
using UnityEngine;

namespace JalleLin;

// Skinned meshes take precedence over mesh filters when measuring model-local bounds.
internal static class DropShape
{
    internal static Bounds BoundsOf(Renderer[] renderers, Transform space)
    {
        var result = new Bounds();
        var found = false;
        foreach (var renderer in renderers)
        {
            if (renderer == null) continue;
            var skinned = renderer.GetComponent<SkinnedMeshRenderer>();
            var filter = renderer.GetComponent<MeshFilter>();
            var sharedMesh = skinned != null ? skinned.sharedMesh
                : filter != null ? filter.sharedMesh : null;
            if (sharedMesh == null) continue;
            var local = sharedMesh.bounds;
            // Bits 0, 1 and 2 of i pick the sign on x, y and z, so i = 5 gives corner (+, -, +);
            // transforming all eight corners keeps rotated meshes fully covered.
            for (var i = 0; i < 8; i++)
            {
                var corner = local.center + Vector3.Scale(local.extents, new Vector3(
                    (i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                var point = space.InverseTransformPoint(renderer.transform.TransformPoint(corner));
                // Seeding from the first point stops the default zero-size box at the origin from
                // being enclosed.
                if (!found) { result = new Bounds(point, Vector3.zero); found = true; }
                else result.Encapsulate(point);
            }
        }
        if (!found) throw new InvalidOperationException("Dropped model has no mesh bounds");
        return result;
    }

    internal static void Fit(Transform model, Transform space, Bounds target)
    {
        var holder = new GameObject("SRDropFit").transform;
        holder.SetParent(space, false);
        holder.localPosition = target.center;
        // The model stays put in world space, so only its local values change.
        model.SetParent(holder, true);
        var rotation = model.localRotation;
        var renderers = model.GetComponentsInChildren<Renderer>(true);
        var best = float.PositiveInfinity;
        var chosen = Quaternion.identity;
        foreach (var rotated in new[] {
            Quaternion.identity, Quaternion.Euler(90, 0, 0), Quaternion.Euler(0, 90, 0),
            Quaternion.Euler(0, 0, 90), Quaternion.Euler(90, 90, 0), Quaternion.Euler(90, 0, 90) })
        {
            model.localRotation = rotation * rotated;
            var bounds = BoundsOf(renderers, holder);
            var size = bounds.size;
            var ratio = new Vector3(
                target.size.x / Mathf.Max(size.x, 0.0001f),
                target.size.y / Mathf.Max(size.y, 0.0001f),
                target.size.z / Mathf.Max(size.z, 0.0001f));
            // Largest axis ratio over smallest, where 1 means matching proportions: target 2×1×1
            // with a 1×2×1 model gives ratios 2, 0.5, 1 and a score of 4. A z-quarter turn gives
            // 1. On ties the earlier rotation wins.
            var scale = Mathf.Max(new[] { ratio.x, ratio.y, ratio.z })
                / Mathf.Max(0.0001f, Mathf.Min(new[] { ratio.x, ratio.y, ratio.z }));
            if (scale < best) { best = scale; chosen = rotated; }
        }
        model.localRotation = rotation * chosen;
        var fitted = BoundsOf(renderers, holder);
        // Per-axis scaling stretches the model to fill the box, less a 2% margin; the 0.0001 floor
        // avoids dividing by zero on flat axes.
        holder.localScale = new Vector3(
            target.size.x / Mathf.Max(fitted.size.x, 0.0001f),
            target.size.y / Mathf.Max(fitted.size.y, 0.0001f),
            target.size.z / Mathf.Max(fitted.size.z, 0.0001f)) * 0.98f;
        // Moves the bounds centre onto the holder origin, which sits at the target centre.
        model.localPosition -= fitted.center;
    }
}
