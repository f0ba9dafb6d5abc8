/*
 * Stores one integer rotation index on its GameObject.
 */
using UnityEngine;

public class VertexData : MonoBehaviour
{
    public int rotationIdx;
}
