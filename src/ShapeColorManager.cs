/*
 * Each RandomColor read picks any entry of colors with equal chance.
 */
using UnityEngine;

public class ShapeColorManager : MonoBehaviour
{
    public Color[] colors;

    public Color RandomColor
    {
        get
        {
            return colors[Random.Range(0, colors.Length)];
        }
    }
}
