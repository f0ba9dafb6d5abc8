/*
 * Shows the CaptainNook text when the panel is enabled and that flag is stored as 1, and hides the
 * text when the panel is disabled.
 */
using UnityEngine;

public class GameOverPanelBehaviour : MonoBehaviour
{
    public GameObject captainNookText;

    void OnEnable()
    {
        if (PlayerPrefs.GetInt("CaptainNook") == 1)
        {
            captainNookText.SetActive(true);
        }
    }

    void OnDisable()
    {
        captainNookText.SetActive(false);
    }
}
