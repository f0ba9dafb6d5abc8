/*
 * Hides its game object closeAfterSeconds after each time it is enabled.
 */
using UnityEngine;

public class PopUpCard : MonoBehaviour
{
    public float closeAfterSeconds;

    void OnEnable()
    {
        Invoke(nameof(Disable), closeAfterSeconds);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
