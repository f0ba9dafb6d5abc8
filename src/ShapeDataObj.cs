using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-shape data; availableRotations holds the rotation indices not yet drawn this game.
/// </summary>
public class ShapeDataObj : ScriptableObject
{
    // GameManager treats fewer than this many entries as a used pool.
    public const int RotationCount = 7;

    public int shapeIdx;
    public ShapeType type;
    public Difficulty difficulty;
    public List<int> availableRotations = new List<int>();

    public void ResetAvailableRotations()
    {
        availableRotations.Clear();

        for (int i = 0; i < RotationCount; i++)
        {
            availableRotations.Add(i);
        }
    }
}
