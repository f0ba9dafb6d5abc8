/*
 * Drives the in-game UI from game events: Awake sets the static Instance and subscribes to
 * new-game, game-state, score, booster and combo-bar events. Start builds lookups from booster
 * type to small, big and contour sprites and to a color. Score changes count the score and
 * highscore texts upward in coroutines, booster changes raise announcements, and UpdateBoosterUI
 * keeps one grid cell per active booster type and then raises OnBoosterUIUpdate. Game-state
 * changes switch which panels are active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last UIManager to wake is the one kept.
    /// </summary>
    public static UIManager Instance;

    public delegate void UIEventHandler();

    /// <summary>
    /// Raised at the end of each UpdateBoosterUI call, after the grid is rebuilt.
    /// </summary>
    public static event UIEventHandler OnBoosterUIUpdate;

    #region properties

    public Image pauseMenu;
    public Image gameUI;
    public Image unscaledGameUI;
    public Image gameOverUI;
    public Image mainMenu;
    public Image onboardingUI;
    public Transform boosterUIContainer;
    public GameObject boosterUITemplate;

    /// <summary>
    /// Column count of the booster grid; boosters at this list index or later all share the second
    /// row at y -80.
    /// </summary>
    public int boostersPerRow = 4;

    /// <summary>
    /// Last combo bar color seen, used to tint booster announcements.
    /// </summary>
    private Color comboBarColor;

    public RewardAnnouncer announcer;


    public Sprite lifeSprite;
    public Sprite lifeSpriteBig;
    public Sprite lifeContourSprite;
    public Color lifeColor;

    public Sprite luckSprite;
    public Sprite luckSpriteBig;
    public Sprite luckContourSprite;
    public Color luckColor;

    public Sprite timeSprite;
    public Sprite timeSpriteBig;
    public Sprite timeContourSprite;
    public Color timeColor;

    public Sprite lessOptionsSprite;
    public Sprite lessOptionsSpriteBig;
    public Sprite lessOptionsContourSprite;
    public Color lessOptionsColor;

    public Sprite nookedSprite;
    public Sprite nookedSpriteBig;
    public Sprite nookedContourSprite;
    public Color nookedColor;

    public Sprite pointsSpriteBig;
    public Sprite pointsContourSprite;
    public Color pointsColor;

    public LevelTypeChangeUIController levelTypeChangeUIController;

    // Score
    public Text[] scoreTexts;
    public Text[] highscoreTexts;

    // Boosters
    private Dictionary<Booster.BoosterType, Sprite> boosterSpriteMap;
    private Dictionary<Booster.BoosterType, Sprite> boosterSpriteMapBig;
    private Dictionary<Booster.BoosterType, Sprite> boosterContourSpriteMap;
    private Dictionary<Booster.BoosterType, Color> boosterColorMap;
    /// <summary>
    /// Created in Init, so UpdateBoosterUI expects a new game to have started.
    /// </summary>
    private Dictionary<Booster.BoosterType, GameObject> boosterUIDict;

    /// <summary>
    /// Kept so a newer score change can stop a count-up still running.
    /// </summary>
    private Coroutine ScoreCounterRoutine;
    private Coroutine HighscoreCounterRoutine;

    #endregion

    #region initialization methods

    private void Awake()
    {
        Instance = this;
        GameManager.OnNewGame += Init;
        GameManager.OnGameStateChange += FollowGameState;
        GameManager.OnScoreChange += FollowScoreChange;
        BoosterController.OnBoosterChange += FollowBoosterChange;
        ComboController.OnComboBarUIChange += FollowComboBarUIChange;
    }

    /// <summary>
    /// Sprites and colors are copied in once here, so later changes to the inspector fields don't
    /// reach the maps.
    /// </summary>
    private void Start()
    {
        boosterSpriteMap = new Dictionary<Booster.BoosterType, Sprite>();
        boosterSpriteMap.Add(Booster.BoosterType.Life, lifeSprite);
        boosterSpriteMap.Add(Booster.BoosterType.Luck, luckSprite);
        boosterSpriteMap.Add(Booster.BoosterType.Timestop, timeSprite);
        boosterSpriteMap.Add(Booster.BoosterType.LessOptions, lessOptionsSprite);
        boosterSpriteMap.Add(Booster.BoosterType.NookedUp, nookedSprite);

        boosterSpriteMapBig = new Dictionary<Booster.BoosterType, Sprite>();
        boosterSpriteMapBig.Add(Booster.BoosterType.Life, lifeSpriteBig);
        boosterSpriteMapBig.Add(Booster.BoosterType.Luck, luckSpriteBig);
        boosterSpriteMapBig.Add(Booster.BoosterType.Timestop, timeSpriteBig);
        boosterSpriteMapBig.Add(Booster.BoosterType.LessOptions, lessOptionsSpriteBig);
        boosterSpriteMapBig.Add(Booster.BoosterType.NookedUp, nookedSpriteBig);
        boosterSpriteMapBig.Add(Booster.BoosterType.Points, pointsSpriteBig);

        boosterContourSpriteMap = new Dictionary<Booster.BoosterType, Sprite>();
        boosterContourSpriteMap.Add(Booster.BoosterType.Life, lifeContourSprite);
        boosterContourSpriteMap.Add(Booster.BoosterType.Luck, luckContourSprite);
        boosterContourSpriteMap.Add(Booster.BoosterType.Timestop, timeContourSprite);
        boosterContourSpriteMap.Add(Booster.BoosterType.LessOptions, lessOptionsContourSprite);
        boosterContourSpriteMap.Add(Booster.BoosterType.NookedUp, nookedContourSprite);
        boosterContourSpriteMap.Add(Booster.BoosterType.Points, pointsContourSprite);

        boosterColorMap = new Dictionary<Booster.BoosterType, Color>();
        boosterColorMap.Add(Booster.BoosterType.Life, lifeColor);
        boosterColorMap.Add(Booster.BoosterType.Luck, luckColor);
        boosterColorMap.Add(Booster.BoosterType.Timestop, timeColor);
        boosterColorMap.Add(Booster.BoosterType.LessOptions, lessOptionsColor);
        boosterColorMap.Add(Booster.BoosterType.NookedUp, nookedColor);
        boosterColorMap.Add(Booster.BoosterType.Points, pointsColor);
    }

    /// <summary>
    /// Clears every booster cell from the container, starts a fresh cell lookup, hides any
    /// announcement and shows the game UI instead of onboarding.
    /// </summary>
    private void Init(String message, GameManager.GameData eventData)
    {
        foreach (Transform t in boosterUIContainer)
        {
            Destroy(t.gameObject);
        }

        boosterUIDict = new Dictionary<Booster.BoosterType, GameObject>();
        announcer.Hide();
        onboardingUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(true);
    }

    #endregion

    #region events

    // Score Counter

    private void FollowScoreChange(string message, GameManager.GameData eventData)
    {
        // Stopping earlier count-ups first keeps two coroutines from writing the same texts.
        if (ScoreCounterRoutine != null)
        {
            StopCoroutine(ScoreCounterRoutine);
        }

        if (HighscoreCounterRoutine != null)
        {
            StopCoroutine(HighscoreCounterRoutine);
        }

        int sp = 0;
        int hsp = 0;
        // The numbers currently shown are the starting point; if either text is not an integer,
        // nothing is updated.
        if (int.TryParse(scoreTexts[0].text, out sp) && int.TryParse(highscoreTexts[0].text, out hsp))
        {
            int s = eventData.score - sp;
            int h = eventData.highscore - hsp;

            // Only increases count up; a drop, no change or the ScoreInit message writes the final
            // value at once.
            if (s > 0 && message != "ScoreInit")
            {
                ScoreCounterRoutine = StartCoroutine(ScoreCounter(sp, s, scoreTexts));
            }
            else
            {
                foreach (Text t in scoreTexts)
                {
                    t.text = eventData.score.ToString();
                }
            }

            if (h > 0 && message != "ScoreInit")
            {
                HighscoreCounterRoutine = StartCoroutine(ScoreCounter(hsp, h, highscoreTexts));
            }
            else
            {
                foreach (Text t in highscoreTexts)
                {
                    t.text = eventData.highscore.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Adds scoreToAdd in steps smaller than what remains, so it ends exactly on the target. Adding
    /// 250 to 0: +1 (249 left), +100 twice (49), +10 four times (9), then +1 nine times.
    /// </summary>
    private IEnumerator ScoreCounter(int startScore, int scoreToAdd, Text[] texts)
    {
        int score = startScore;
        int increment = 1;

        while (scoreToAdd > 0)
        {
            score += increment;
            foreach (Text t in texts)
            {
                t.text = score.ToString();
            }
            scoreToAdd -= increment;
            if (scoreToAdd > 1000) // Add 1000 at a time
            {
                increment = 1000;
            }
            else if (scoreToAdd > 100) // Add 100 at a time
            {
                increment = 100;
            }
            else if (scoreToAdd > 10) // Add 10 at a time
            {
                increment = 10;
            }
            else // Add 1 at a time
            {
                increment = 1;
            }
            // Larger remainders wait less, so big gaps count fast: 49 left waits about 1 ms, 9
            // left about 5.6 ms, though each wait lasts at least one frame.
            float waitTime = (0.05f / scoreToAdd);
            yield return new WaitForSeconds(waitTime);
        }
    }

    // Boosters

    private void FollowComboBarUIChange(ComboController.ComboProgressBar bar)
    {
        // Only the color is kept, for AnnounceBooster to tint the next announcement.
        comboBarColor = bar.bar.color;
    }

    /// <summary>
    /// AnnounceBooster sets the flag, so later events skip boosters already announced.
    /// </summary>
    private void FollowBoosterChange(List<Booster> boosters)
    {
        foreach (Booster b in boosters)
        {
            if (!b.announced)
            {
                AnnounceBooster(b);
            }
        }
    }

    public void UpdateBoosterUI(List<Booster> boosters)
    {
        // gone ones
        List<Booster.BoosterType> oldBosterTypes = boosterUIDict.Keys.ToList();
        List<Booster.BoosterType> newBoosterTypes = boosters.Select(b => b.type).ToList();

        // Loops over a copy of the keys, which lets entries be removed from the dictionary inside
        // the loop.
        foreach (Booster.BoosterType type in oldBosterTypes)
        {
            if (!newBoosterTypes.Contains(type))
            {
                Destroy(boosterUIDict[type].gameObject);
                boosterUIDict.Remove(type);
            }
        }

        // new charges
        foreach (Booster b in boosters)
        {
            if (boosterSpriteMap.ContainsKey(b.type))
            {
                if (!boosterUIDict.ContainsKey(b.type))
                {
                    // Existing cells are reused and only refreshed; the template's first child
                    // must hold an Image and its second a Text.
                    boosterUIDict.Add(b.type, Instantiate(boosterUITemplate, boosterUIContainer));
                }
                Image i = boosterUIDict[b.type].transform.GetChild(0).GetComponent<Image>();
                i.sprite = boosterSpriteMap[b.type];
                i.color = boosterColorMap[b.type];
                Text t = boosterUIDict[b.type].transform.GetChild(1).GetComponent<Text>();
                t.text = b.charge.ToString();

                // Placement follows the list index: with 4 per row, index 5 lands at x 90, y -80.
                // Boosters without a cell, such as Points, still count toward the index and leave
                // a gap.
                boosterUIDict[b.type].transform.localPosition = new Vector3(90 * (boosters.IndexOf(b) % boostersPerRow), boosters.IndexOf(b) < boostersPerRow ? 0 : -80, 0);
            }
        }

        if (OnBoosterUIUpdate != null)
        {
            OnBoosterUIUpdate();
        }
    }
    #endregion

    public void ShowLevelText(LevelType levelType)
    {
        levelTypeChangeUIController.Announce(levelType);
    }

    public void HideLevelText()
    {
        levelTypeChangeUIController.Hide();
    }

    /// <summary>
    /// Each state turns its own panel on; nothing here turns the main menu, game-over or pause
    /// panels back off.
    /// </summary>
    private void FollowGameState(GameManager.GameState state)
    {
        switch (state)
        {
            case GameManager.GameState.Menu:
                mainMenu.gameObject.SetActive(true);
                break;
            case GameManager.GameState.Level:
                onboardingUI.gameObject.SetActive(false);
                gameUI.gameObject.SetActive(true);
                unscaledGameUI.gameObject.SetActive(true);
                break;
            case GameManager.GameState.Onboarding:
                gameUI.gameObject.SetActive(false);
                unscaledGameUI.gameObject.SetActive(false);
                onboardingUI.gameObject.SetActive(true);
                break;
            case GameManager.GameState.GameOver:
                gameOverUI.gameObject.SetActive(true);
                gameUI.gameObject.SetActive(false);
                unscaledGameUI.gameObject.SetActive(false);
                break;
            case GameManager.GameState.Paused:
                pauseMenu.gameObject.SetActive(true);
                gameUI.gameObject.SetActive(false);
                unscaledGameUI.gameObject.SetActive(false);
                onboardingUI.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void AnnounceBooster(Booster b)
    {
        // The big and contour maps include Points, so Points boosters can be announced without
        // having a grid cell; the number shown is the charge last added.
        announcer.Announce(b.achievementName, b.chargeLastAdded.ToString(), b.confirmText, boosterSpriteMapBig[b.type], boosterContourSpriteMap[b.type], comboBarColor);

        b.announced = true;
    }
}
