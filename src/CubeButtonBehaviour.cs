using UnityEngine;

public class CubeButtonBehaviour : MonoBehaviour
{
    public delegate void SolutionChoiceHandler();
    public static event SolutionChoiceHandler OnPlayerChoice;

    // angles of the slot for this button
    public float rotateX;
    public float rotateY;

    // cube object to rotate around with angles
    private SolutionCubeRotator cube;

    // Start is called before the first frame update
    void Start()
    {
        // Requires an object tagged SolutionCube with a SolutionCubeRotator when Start runs, or
        // this throws.
        cube = GameObject.FindGameObjectWithTag("SolutionCube").GetComponent<SolutionCubeRotator>();
    }

    /// <summary>
    /// The cube is turned before listeners are told, so they see the chosen angle; with no
    /// subscriber, OnPlayerChoice throws.
    /// </summary>
    public void OnClick() {
        cube.SetAngle(new Vector3(rotateX, rotateY, 0));
        OnPlayerChoice();
    }
}
