using UnityEngine;

/// <summary>
/// Sits on each tappable rotator (tagged "Rotator") and names the rotation it stands for.
/// </summary>
public class RotatorData : MonoBehaviour
{
    public Vector3 rotation;
    public int rotationIdx;
}
