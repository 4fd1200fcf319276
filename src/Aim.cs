using UnityEngine;

namespace JalleLin;

/// <summary>
/// Readonly fields keep references and the positions and rotations captured for point and target.
/// </summary>
internal sealed partial class Aim
{
    private readonly GameObject stableAnchor;
    private readonly Transform point, target, pointParent, targetParent;
    private readonly Vector3 pointPosition, targetPosition;
    private readonly Quaternion pointRotation, targetRotation;
}
