using UnityEngine;

/// <summary>
/// The rotation the player picked for the current level.
/// </summary>
public class PlayerChoice
{
    public Vector3 rotation;
    public int rotationIdx;
}
