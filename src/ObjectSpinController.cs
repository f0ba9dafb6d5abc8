/*
 * Lets the user spin this object by pressing on it and dragging sideways. Update sets press flags
 * that FixedUpdate reads to apply torque, and isRotating stays set after release until the spin
 * slows down.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectSpinController : MonoBehaviour
{
    public Camera objectCam;
    [SerializeField]
    public float speedRotation = 0.03f;
    private string OBJECT_TAG = "MenuLetter";
    public bool isRotating = false;
    private bool isMouseDown = false;
    RaycastHit hit;
    Rigidbody rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }
    // Presses and releases are read every frame, as a frame may run no physics step.
    void Update()
    {
        MouseButtonDown();
        MouseButtonUp();
    }
    private void FixedUpdate()
    {
        if (Input.GetMouseButton(0) && isMouseDown)
        {
            float x = -Input.GetTouch(0).deltaPosition.x;
            // Torque is the negated horizontal drag times speedRotation about the object's up
            // axis, so a 10-pixel rightward drag at 0.03 gives -0.3.
            rb.AddTorque(transform.up * x * speedRotation);   
        }
        else if (isRotating)
        {			
            if (rb.angularVelocity.magnitude < .05f)
            {
                isRotating = false;
            }
        } 
    }

    void MouseButtonDown()
    {
        if (Input.GetMouseButtonDown(0))
        {
            hit = new RaycastHit();
            if(Physics.Raycast(objectCam.ScreenPointToRay(Input.GetTouch(0).position), out hit))
            {
                // Both tag and transform must match, so pressing another tagged letter leaves this
                // one idle.
                if(hit.collider.tag == OBJECT_TAG && 
                    this.transform == hit.collider.transform)
                {
                    isRotating = true;
                    isMouseDown = true;
                }                                    
            }
        }
    }

    void MouseButtonUp()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing anywhere ends the drag.
            isMouseDown = false;
        }
    }
}
