/*
 * Switches its Image between two sprites: a new game restores the normal sprite and a highscore
 * change shows the highscore one. It subscribes to the static GameManager events in Start and
 * unsubscribes in OnDestroy, so a destroyed instance is no longer called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SwapSpritesOnHighScore : MonoBehaviour
{
    private Image image;

    public Sprite normalSprite;
    public Sprite highscoreSprite;

    void Start ()
    {
        image = GetComponent<Image>();

        GameManager.OnNewGame += OnNewGame;
        GameManager.OnHighscoreChange += OnHighscoreChange;
    }

    void OnDestroy()
    {
        GameManager.OnNewGame -= OnNewGame;
        GameManager.OnHighscoreChange -= OnHighscoreChange;
    }

    private void OnNewGame(string message, GameManager.GameData data) { SetSprite(normalSprite); }

    private void OnHighscoreChange(string message, GameManager.GameData data) { SetSprite(highscoreSprite); }

    private void SetSprite(Sprite s)
    {
        image.sprite = s;
    }
}
