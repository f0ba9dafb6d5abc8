/*
 * Destroys its object once its local y position drops below yThreshold.
 */
using UnityEngine;

public class DestroyWhenBelowY : MonoBehaviour
{
    public float yThreshold;

    private void Update() {
        if (transform.localPosition.y < yThreshold) {
            Destroy(gameObject);
        }
    }
}
