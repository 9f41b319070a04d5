/*
 * Plain struct bundling a position, rotation and local scale into one value.
 */
using UnityEngine;

public struct FStageTransform
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 localScale;
}
