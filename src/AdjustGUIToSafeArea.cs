using UnityEngine;

public class AdjustGUIToSafeArea : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Only clamps the top edge, once at start, so later resolution or orientation changes are
        // not followed.
        if (transform.position.y > Screen.safeArea.max.y) { transform.position = new Vector2(transform.position.x, Screen.safeArea.max.y); }
    }

}
