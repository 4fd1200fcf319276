/*
 * Temporarily moves a point and a target transform under a hidden anchor object parented to a
 * given root, first saving each one's original parent and local pose. Restore later reparents both
 * back, reapplies the saved local position and rotation, and destroys the anchor. A null transform
 * is skipped on both sides.
 */
using UnityEngine;

namespace JalleLin;

internal sealed class Aim
{
    private readonly GameObject stableAnchor;
    private readonly Transform point, target, pointParent, targetParent;
    private readonly Vector3 pointPosition, targetPosition;
    private readonly Quaternion pointRotation, targetRotation;

    internal Aim(Transform root, Transform point, Transform target)
    {
        // The anchor is hidden and not saved with the scene. It must exist before the Hold calls
        // below, because Hold parents each transform under it.
        stableAnchor = new GameObject("VeilGlassAkAim") { hideFlags = HideFlags.HideAndDontSave };
        stableAnchor.transform.SetParent(root, false);
        (this.point, pointParent, pointPosition, pointRotation) = Hold(point);
        (this.target, targetParent, targetPosition, targetRotation) = Hold(target);
    }

    /// <summary>Puts the point and target back under their parents at their poses and removes the anchor.</summary>
    internal void Restore()
    {
        Put(point, pointParent, pointPosition, pointRotation);
        Put(target, targetParent, targetPosition, targetRotation);
        Object.Destroy(stableAnchor);
    }

    private (Transform, Transform, Vector3, Quaternion) Hold(Transform transform)
    {
        // A null transform yields a default tuple with a null Transform, so Put later returns
        // early for it.
        if (transform == null) return default;
        var saved = (transform, transform.parent, transform.localPosition, transform.localRotation);
        // Passing true keeps each transform's world pose unchanged while it sits under the anchor.
        transform.SetParent(stableAnchor.transform, true);
        return saved;
    }

    private static void Put(Transform transform, Transform parent, Vector3 position, Quaternion rotation)
    {
        if (transform == null) return;
        // The saved local values are reapplied after reparenting, so the original pose under the
        // old parent comes back exactly.
        transform.SetParent(parent, false);
        transform.localPosition = position;
        transform.localRotation = rotation;
    }
}
