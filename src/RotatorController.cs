/*
 * Narrows the frame to the listed rotation indices by deactivating each rotator and corner vertex
 * whose index is missing, later reactivates the rotators, and starts or stops the vertices'
 * looping animation. Vertex indices come from a VertexData component on each vertex.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Blocks and unblocks the frame's rotators and drives the corner hints (vertices).
/// </summary>
public class RotatorController : MonoBehaviour
{
    public RotatorData[] rotators;
    public VertexColorManager[] vertices;

    /// <summary>
    /// This only ever deactivates, so anything hidden by an earlier call stays hidden until
    /// UnblockAllRotators runs.
    /// </summary>
    public void ShowOptions(int[] rotationIdxs)
    {
        foreach (RotatorData rotator in rotators)
        {
            // An inactive rotator can't be hit by the tap raycast.
            if (!rotationIdxs.Contains(rotator.rotationIdx))
            {
                rotator.gameObject.SetActive(false);
            }
        }

        foreach (VertexColorManager vertex in vertices)
        {
            VertexData data = vertex.GetComponent<VertexData>();
            if (!rotationIdxs.Contains(data.rotationIdx))
            {
                vertex.gameObject.SetActive(false);
            }
        }
    }

    public void UnblockAllRotators()
    {
        foreach (RotatorData rotator in rotators)
        {
            rotator.gameObject.SetActive(true);
        }
    }

    public void ActivateAllVertices()
    {
        foreach (VertexColorManager vertex in vertices)
        {
            vertex.PlayAnimationLoop();
        }
    }

    public void DeactivateAllVertices()
    {
        foreach (VertexColorManager vertex in vertices)
        {
            vertex.StopNextLoop();
        }
    }
}
