/*
 * Flashes a marker for 0.1 s where a mouse or touch release hits a collider. The marker is placed
 * 5 units along the camera ray, or at the hit point if the hit is closer, because MoveTowards
 * clamps to the target.
 */
using UnityEngine;

public class MobileInputVisuals : MonoBehaviour
{
    public GameObject image;

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                image.transform.position = Vector3.MoveTowards(ray.origin, hit.point, 5f);
                image.gameObject.SetActive(true);

                // Invoke calls the method by name, so renaming DisableImage breaks this call
                // silently.
                Invoke("DisableImage", 0.1f);
            }
        }
    }

    private void DisableImage()
    {
        image.gameObject.SetActive(false);
    }
}
