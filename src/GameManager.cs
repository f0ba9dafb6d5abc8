/*
 * Keeps the session's score, high score and game state, and reports changes through static events
 * that other components subscribe to. NewGame sends first-time players to the Initial onboarding
 * script, and finishing that script calls NewGame again. GetShape picks a random shape that
 * matches a type and a maximum difficulty. It hands out that shape's rotations without repeats and
 * refills them once they run out. Each state change goes through SetGameState. The class listens
 * to its own state event, and on GameOver it adds the finished game to the stored totals and sends
 * analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Firebase.Analytics;

/// <summary>
/// A negative execution order makes this component's Awake and Start run before those of
/// default-order scripts, so Instance is set early.
/// </summary>
[DefaultExecutionOrder(-2)]
public class GameManager : MonoBehaviour
{
    public static event GameEventHandler OnNewGame;
    public static event GameEventHandler OnScoreChange;
    public static event GameEventHandler OnHighscoreChange;
    public static event GameStateEventHandler OnGameStateChange;

    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake is kept.
    /// </summary>
    public static GameManager Instance;

    [Header("Shape Data")]
    public GameObject[] shapeObjects;
    public ShapeDataObj[] shapeDataObjects;
    /// <summary>
    /// Indexed by the rotation ids stored in each shape's availableRotations.
    /// </summary>
    public Vector3[] rotations;

    [Header("Game Data")]
    public GameState gameState;
    public int score;
    public int highscore;
    bool highscoreBeaten;
    /// <summary>
    /// A new best must exceed this value to earn the stored reward flag.
    /// </summary>
    int captainNookThreshold = 1;
    int gamesPlayed;
    int lifetimeScore;
    int totalCompletedLevels;
    float totalCompletedLevelTime;
    /// <summary>
    /// Per-game counters, filled by SetTotalCompletedLevelTime and cleared after the game_over
    /// event.
    /// </summary>
    int completedLevelsLastGame;
    float totalLevelTimeLastGame;
    /// <summary>
    /// Filled by SetGameEndStats and sent with the game_over event.
    /// </summary>
    string gameEndShapeAndRotation;
    int gameEndShapeId;
    int gameEndShapeRotation;

    [Header("Additional Data")]
    public ParticleSystem particles;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        OnboardingManager.OnOnboardingComplete += OnOnboardingComplete;
        OnGameStateChange += HandleGameStateChange;

        // Loading reads SoundPlayer.Instance and AnalyticsEventManager.Instance, so both must
        // already exist here.
        LoadPlayerPreferences();

        AnalyticsEventManager.Instance.Dispatch(FirebaseAnalytics.EventAppOpen);
    }

    public void NewGame()
    {
        // GetInt returns 0 for a missing key, so a first launch starts the Initial onboarding
        // instead of a game.
        if (PlayerPrefs.GetInt("PlayerOnboardedInitial") == 0)
        {
            NewOnboarding("Initial");
        }
        else
        {
            score = 0;
            highscoreBeaten = false;
            ResetShapeDataObjects();
            ClearAllLevelObjects();

            if (OnScoreChange != null)
            {
                OnScoreChange("ScoreInit", CompileGameData());
            }

            if (OnNewGame != null)
            {
                OnNewGame("NewGame", CompileGameData());
            }

            SetGameState(GameState.Level);

            AnalyticsEventManager.Instance.Dispatch("game_started");
        }
    }

    public void NewOnboarding(string scriptName)
    {
        ClearAllLevelObjects();
        ResetShapeDataObjects();
        SetGameState(GameState.Onboarding);

        // The loaded asset's name later forms the key "PlayerOnboarded" + name when onboarding
        // completes.
        OnboardingManager.Instance.StartOnboarding(Resources.Load("Onboarding/Scripts/" + scriptName) as OnboardingScript);
    }

    /// <summary>
    /// Each call builds a new snapshot, so listeners see the values as they were when the event
    /// fired.
    /// </summary>
    GameData CompileGameData()
    {
        GameData data = new GameData();
        data.state = gameState;
        data.score = score;
        data.highscore = highscore;
        return data;
    }

    void ClearAllLevelObjects()
    {
        LevelManager.Instance.ClearLevelObjects();
        OnboardingManager.Instance.ClearLevelObjects();
    }

    void ResetShapeDataObjects()
    {
        foreach (ShapeDataObj shapeData in shapeDataObjects)
        {
            // Only shapes that have used up some rotations are refilled.
            if (shapeData.availableRotations.Count < ShapeDataObj.RotationCount)
            {
                shapeData.ResetAvailableRotations();
            }
        }
    }

    /// <summary>
    /// Checks in both directions and reports every mismatch; int.Parse throws if a shape object's
    /// name is not numeric.
    /// </summary>
    bool CheckForMissingShapeData()
    {
        bool missingOne = false;

        foreach (GameObject shape in shapeObjects)
        {
            int idx = int.Parse(shape.name);

            if (!shapeDataObjects.Any(shapeData => shapeData.shapeIdx == idx))
            {
                missingOne = true;
                Debug.Log("Shape data not found for shape: " + idx.ToString());
            }
        }

        foreach (var shapeData in shapeDataObjects)
        {
            if (!shapeObjects.Any(shape => int.Parse(shape.name) == shapeData.shapeIdx))
            {
                missingOne = true;
                Debug.Log("Shape not found for shape data: " + shapeData.shapeIdx.ToString());
            }
        }
        return missingOne;
    }

    /// <summary>
    /// Example: if the chosen shape has rotations [0, 2, 5] and the random index is 1, rotation 2
    /// is used, its vector is rotations[2], and [0, 5] remain. Returns null when no shape matches.
    /// </summary>
    public Shape GetShape(ShapeType shapeType, Difficulty maxDifficulty)
    {
        List<ShapeDataObj> shapeData = new List<ShapeDataObj>();
        shapeData = shapeDataObjects.Where(s => s.difficulty <= maxDifficulty && s.type == shapeType).ToList();

        if (shapeData.Count == 0)
        {
            Debug.Log("No shapes found");
            return null;
        }

        int index = Random.Range(0, shapeData.Count);
        ShapeDataObj shape = shapeData[index];

        if (shape.availableRotations.Count == 0)
        {
            // Refills an exhausted list so the pick below has at least one rotation to choose
            // from.
            shape.ResetAvailableRotations();
            Debug.Log("Shape ran out of rotations.");
        }

        int rotationIdx = Random.Range(0, shape.availableRotations.Count);
        int rotation = shape.availableRotations[rotationIdx];

        Shape newShape = new Shape();
        newShape.id = shape.shapeIdx;
        newShape.shape = shapeObjects.Where(s => int.Parse(s.name) == shape.shapeIdx).ToList()[0];
        newShape.rotationId = rotation;
        newShape.rotation = rotations[rotation];
        // Removing the used rotation keeps it from repeating until every rotation of this shape
        // has been handed out.
        shape.availableRotations.RemoveAt(rotationIdx);

        return newShape;
    }

    /// <summary>
    /// Takes the rotation as given and does not touch availableRotations.
    /// </summary>
    public Shape GetShape(ShapeType shapeType, Difficulty maxDifficulty, int rotationId)
    {
        List<ShapeDataObj> shapeData = new List<ShapeDataObj>();
        shapeData = shapeDataObjects.Where(s => s.difficulty <= maxDifficulty && s.type == shapeType).ToList();

        int index = Random.Range(0, shapeData.Count);
        ShapeDataObj shape = shapeData[index];

        Shape newShape = new Shape();
        newShape.id = shape.shapeIdx;
        newShape.shape = shapeObjects.Where(s => int.Parse(s.name) == shape.shapeIdx).ToArray()[0];
        newShape.rotationId = rotationId;
        newShape.rotation = rotations[rotationId];

        return newShape;
    }

    /// <summary>
    /// The event fires before gameState is updated, so handlers that read Instance.gameState still
    /// see the previous state; setting the same state again fires nothing.
    /// </summary>
    public void SetGameState(GameState state)
    {
        if (gameState != state)
        {
            OnGameStateChange(state);
        }

        gameState = state;
    }

    void HandleGameStateChange(GameState state)
    {
        if (state == GameState.GameOver)
        {
            // Save session information
            lifetimeScore += score;
            gamesPlayed++;

            PlayerPrefs.SetInt("LifetimeScore", lifetimeScore);
            PlayerPrefs.SetInt("GamesPlayed", gamesPlayed);

            totalCompletedLevels += completedLevelsLastGame;
            totalCompletedLevelTime += totalLevelTimeLastGame;
            PlayerPrefs.SetInt("TotalCompletedLevels", totalCompletedLevels);
            PlayerPrefs.SetFloat("TotalCompletedLevelTime", totalCompletedLevelTime);

            // The average is rounded to one decimal through "0.#"; for example, 50 seconds over 3
            // levels gives 16.666…, which is sent as 16.7.
            var analyticsParams = new Parameter[]
            {
                new Parameter(FirebaseAnalytics.ParameterScore, score.ToString()),
                new Parameter("avg_time_per_level", float.Parse((totalLevelTimeLastGame / completedLevelsLastGame).ToString("0.#"))),
                new Parameter("levels_completed", completedLevelsLastGame),
                new Parameter("final_shape_id", gameEndShapeId.ToString()),
                new Parameter("final_rotation_id", gameEndShapeRotation.ToString()),
                new Parameter("final_shape_and_rotation_id", gameEndShapeAndRotation)
            };

            AnalyticsEventManager.Instance.Dispatch("game_over", analyticsParams);

            // Reset trackers
            completedLevelsLastGame = 0;
            totalLevelTimeLastGame = 0;
        }
    }

    public void SetMenuActive(bool isActive)
    {
        if (isActive) SetGameState(GameState.Menu);
        else SetGameState(GameState.Level);
    }

    // ========================
    // Gameplay
    // ========================
    GameState returnToStateAfterPause;

    /// <summary>
    /// The state before pausing is remembered, so for example Level goes to Paused and then back to
    /// Level.
    /// </summary>
    public void SetPauseActive(bool isActive)
    {
        if (isActive)
        {
            returnToStateAfterPause = gameState;
            SetGameState(GameState.Paused);
        }
        else
        {
            SetGameState(returnToStateAfterPause);
        }
    }

    public void AddScore(int points, int multiplier = 1)
    {
        // For example, 10 points with multiplier 3 adds 30.
        score += points * multiplier;

        SetPersonalBest(score);

        if (OnScoreChange != null)
        {
            OnScoreChange("ScoreChange", CompileGameData());
        }
    }

    /// <summary>
    /// Stores each new best at once. The first best in a game that passes captainNookThreshold also
    /// saves the CaptainNook flag read by the game over panel.
    /// </summary>
    void SetPersonalBest(int s)
    {
        if (s > highscore)
        {
            highscore = s;
            PlayerPrefs.SetInt("PersonalBest", highscore);

            if (!highscoreBeaten && highscore > captainNookThreshold)
            {
                PlayerPrefs.SetInt("CaptainNook", 1);
                particles.Play();
                // Set once the reward is stored so later increases in the same game do not replay
                // the particles.
                highscoreBeaten = true;
            }

            if (OnHighscoreChange != null)
            {
                OnHighscoreChange("HighscoreChange", CompileGameData());
            }
        }
        // Always want to send a score change notification
        if (OnScoreChange != null)
        {
            OnScoreChange("ScoreChange", CompileGameData());
        }
    }

    // ========================
    // Game Data Methods
    // ========================

    public void SetTotalCompletedLevelTime(float seconds)
    {
        // Called once per completed level, so the count and the total time grow together.
        completedLevelsLastGame++;
        totalLevelTimeLastGame += seconds;
    }

    public void SetGameEndStats(int shapeId, int shapeRotation)
    {
        gameEndShapeId = shapeId;
        gameEndShapeRotation = shapeRotation;
        // For example, shape 7 with rotation 3 gives "7_3".
        gameEndShapeAndRotation = shapeId.ToString() + "_" + shapeRotation.ToString();
    }

    // ========================
    // Event Handlers
    // ========================

    void OnOnboardingComplete(OnboardingScript script)
    {
        // For the Initial script this writes the same key that NewGame checks.
        PlayerPrefs.SetInt("PlayerOnboarded" + script.name, 1);

        if (script.name == "Initial")
        {
            NewGame();
        }
        else
        {
            ClearAllLevelObjects();
            SetGameState(GameState.Level);
            // Onboarding for any other script resumes the current run instead of starting a new
            // one.
            LevelManager.Instance.ContinueAfterOnboarding();
        }
    }

    // ========================
    // Preferences Methods
    // ========================

    void LoadPlayerPreferences()
    {
        // These defaults apply when keys are missing, including after ResetPlayerPreferences: high
        // score 0, analytics on and sound unmuted.
        highscore = PlayerPrefs.GetInt("PersonalBest", 0);
        gamesPlayed = PlayerPrefs.GetInt("GamesPlayed", 0);
        lifetimeScore = PlayerPrefs.GetInt("LifetimeScore", 0);
        totalCompletedLevelTime = PlayerPrefs.GetFloat("TotalCompletedLevelTime", 0);
        totalCompletedLevels = PlayerPrefs.GetInt("TotalCompletedLevels", 0);
        int analyticsEnabled = PlayerPrefs.GetInt("AnalyticsEnabled", 1);
        int soundMute = PlayerPrefs.GetInt("SoundMute", 0);

        SoundPlayer.Instance.SetMute(soundMute > 0);
        AnalyticsEventManager.Instance.SetAnalyticsState(analyticsEnabled > 0);

        // Broadcasts the loaded values so that subscribed displays show them.
        if (OnScoreChange != null) OnScoreChange("ScoreChange", CompileGameData());
        if (OnHighscoreChange != null) OnHighscoreChange("HighscoreChange", CompileGameData());
    }

    public void ResetPlayerPreferences()
    {
        // Deleting every key also clears the onboarding and CaptainNook flags, so the next NewGame
        // replays the Initial onboarding.
        PlayerPrefs.DeleteAll();
        LoadPlayerPreferences();

        AnalyticsEventManager.Instance.Dispatch("game_data_reset");
    }

    /// <summary>
    /// Reads the text asset "LevelData/&lt;type&gt;Difficulties" line by line, expecting
    /// "key,value", such as "3,0.75" mapping 3 to 0.75. Lines that fail to parse are skipped, and a
    /// repeated key makes Dictionary.Add throw.
    /// </summary>
    Dictionary<int, float> LoadDifficultyValues(string type)
    {
        Dictionary<int, float> output = new Dictionary<int, float>();

        string difficultyData = ((TextAsset)Resources.Load("LevelData/" + type + "Difficulties")).text;
        string[] lines = difficultyData.Split('\n');

        foreach (string line in lines)
        {
            string[] split = line.Split(',');

            int key;
            float value;
            if (split.Length > 1 && int.TryParse(split[0], out key) && float.TryParse(split[1], out value))
            {
                output.Add(key, value);
            }
        }

        return output;
    }

    // ========================
    // Focus & Pause
    // ========================

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus during an active level pauses the game.
        if (!hasFocus && LevelManager.Instance.levelState == LevelManager.LevelState.Level)
        {
            SetPauseActive(true);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming, so the player comes back to a paused
        // level.
        if (!pauseStatus && LevelManager.Instance.levelState == LevelManager.LevelState.Level)
        {
            SetPauseActive(true);
        }
    }

    public enum GameState
    {
        Menu,
        Paused,
        Level,
        Onboarding,
        GameOver
    }

    /// <summary>
    /// Payload sent with every GameEventHandler event.
    /// </summary>
    public class GameData
    {
        public GameState state;
        public int score;
        public int highscore;
    }

    public delegate void GameEventHandler(string message, GameData data);
    public delegate void GameStateEventHandler(GameState state);
}
