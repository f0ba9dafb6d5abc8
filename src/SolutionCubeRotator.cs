using UnityEngine;

/// <summary>
/// Turns the solution cube from a start angle to a target angle as a transition runs.
/// </summary>
public class SolutionCubeRotator : MonoBehaviour
{
    Vector3 startAngle = Vector3.zero;
    Vector3 targetAngle = Vector3.zero;

    public void SetAngle(Vector3 angle)
    {
        targetAngle = angle;
    }

    public void Reset()
    {
        targetAngle = Vector3.zero;
    }

    public void UpdateTransition(float progress)
    {
        // Lerp clamps, so a last step just past 1 still lands on the target.
        transform.localEulerAngles = Vector3.Lerp(startAngle, targetAngle, progress);
    }

    /// <summary>
    /// Settles the cube at the target so the next transition starts from there.
    /// </summary>
    public void ResetRotation()
    {
        transform.localEulerAngles = targetAngle;
        startAngle = targetAngle;
    }
}
