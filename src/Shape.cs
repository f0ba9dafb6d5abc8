using UnityEngine;

/// <summary>
/// A shape drawn for a level, with the rotation it is shown in.
/// </summary>
public class Shape
{
    public int id;
    public GameObject shape;
    public int rotationId;
    public Vector3 rotation;
}
