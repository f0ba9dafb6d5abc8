/*
 * Hides its GameObject unless the highscore reported by GameManager is above 0. It subscribes for
 * its whole lifetime and unsubscribes when destroyed, so the static event holds no destroyed
 * listener.
 */
using UnityEngine;

public class MainMenuPersonalBestController : MonoBehaviour
{
    private void Awake()
    {
        GameManager.OnHighscoreChange += DetermineExistence;
    }

    private void OnDestroy()
    {
        GameManager.OnHighscoreChange -= DetermineExistence;
    }

    private void DetermineExistence(string message, GameManager.GameData data)
    {
        gameObject.SetActive(data.highscore > 0);
    }
}
