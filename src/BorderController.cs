/*
 * Switches this border's child between a continuous and a dashed line, depending on whether the
 * border is the first Frame-layer collider hit by a main-camera ray through its collider's centre.
 * While the component is enabled, a coroutine repeats this check every 0.02 seconds. The line is
 * continuous when this border is hit and dashed when some other Frame collider is hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BorderController : MonoBehaviour
{
    public GameObject continuousLine;
    public GameObject dashedLine;

    private Collider borderCollider;

    public bool dashState;

    private void Awake()
    {
        borderCollider = gameObject.GetComponent<BoxCollider>();
    }

    // Start is called before the first frame update
    void Start()
    {
        SetDashState(dashState);
    }

    private IEnumerator UpdateBorder(float updateRate)
    {
        while (true)
        {
            if (gameObject.activeInHierarchy)
            {
                UpdateLineType();
            }
                
            yield return new WaitForSeconds(updateRate);
        }

    }

    private void UpdateLineType()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(borderCollider.bounds.center);

        LayerMask mask = LayerMask.GetMask("Frame");
        // The ray reaches 50 units. If no Frame-layer collider is hit, the current line type stays
        // as it is.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out RaycastHit hit, 50f, mask))
        {
            if (hit.collider == borderCollider)
            {
                if (dashState)
                {
                    SetDashState(false);
                }
            } else if (hit.collider != borderCollider){
                if (!dashState)
                {
                    SetDashState(true);
                }
            }
        }
    }

    /// <summary>
    /// This always rebuilds the child line. Destroy takes effect at the end of the frame, so the
    /// old and new children briefly coexist under the same transform.
    /// </summary>
    private void SetDashState(bool state) {
        DestroyChildren();
        if (state)
        {
            Instantiate(dashedLine, transform);
        }
        else
        {
            Instantiate(continuousLine, transform);
        }
        dashState = state;
    }

    private void DestroyChildren() {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void OnDisable() {
        // The coroutine is started by name in OnEnable, so stopping it by the same string name
        // here matches that call.
        StopCoroutine("UpdateBorder");
    }

    private void OnEnable()
    {
        StartCoroutine("UpdateBorder", 0.02f);
    }
}
