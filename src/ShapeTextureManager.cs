/*
 * Each RandomTexture read picks any entry of textures with equal chance.
 */
using UnityEngine;

public class ShapeTextureManager : MonoBehaviour
{
    public Texture[] textures;

    public Texture RandomTexture
    {
        get
        {
            return textures[Random.Range(0, textures.Length)];
        }
    }
}
