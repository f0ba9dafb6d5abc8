/*
 * Runs the game's level loop as a state machine. It builds each level from the shape type and
 * level type the scheduler supplies, spawns the task and solution shapes, reads taps on rotators,
 * checks the chosen rotation against the level's solution, and awards score, combo progress and
 * boosters. Every state change goes through SetLevelState, which runs that state's side effects,
 * often starting TransitionTo. After its delay, TransitionTo switches to Transition so Update can
 * animate the cube and combo bars until EndTransition enters the stored destination. GameManager
 * events start a new game and pause or resume it. Level time is banked into timeElapsed on each
 * tap, timeout and pause.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static LevelManager Instance;
    public UIManager UI;
    public RotatorController rotators;

    public GameObject standardTaskContainer;
    public GameObject taskShapeContainer, solutionContainer;
    public SolutionCubeRotator cubeRotator;

    /// <summary>
    /// Null until the first level is built. LevelSetup treats null, like a finished level, as a
    /// request for a new level from the scheduler.
    /// </summary>
    private Level currentLevel;
    private Difficulty currentDifficulty;
    private GameObject currentContainer;

    /// <summary>
    /// When set, the timer never runs and a losing choice is replaced by the correct rotation
    /// through SetRandomNonCurrentChoice.
    /// </summary>
    public bool godMode = false;

    /// <summary>
    /// Cleared in StartLevel and filled by a tap. If it is still null at a loss, the level timed
    /// out, so Loss skips the reveal animation or uses a shorter delay.
    /// </summary>
    private PlayerChoice playerChoice;

    public enum LevelState { Idle, Init, LevelSetup, Level, Free, SolutionCheck, ComboRewardCheck, Reset, Transition, GameOver, Paused, WaitingOnPlayerInput, NextSlide }

    public enum TransitionType { Frame, Combo, All }

    public LevelState levelState;

    /// <summary>
    /// Written by Pause and also by TransitionTo when a transition's delay ends during a pause, so
    /// resuming picks the transition back up.
    /// </summary>
    public LevelState returnToAfterPause;

    /// <summary>
    /// The state EndTransition enters once the running transition's progress passes 1.
    /// </summary>
    public LevelState transitionTo;

    public TransitionType transitionType;

    /// <summary>
    /// Each new StartCoroutine overwrites this handle, so Init can only stop the most recently
    /// started transition.
    /// </summary>
    private Coroutine Transition;

    public float frameRotationTime = 0.5f;

    public float comboTransitionTime = 0.2f;

    TimerController timer;
    ComboController combo;
    BoosterController boosters;

    LevelTypeChangeScheduler levelTypeChangeScheduler;
    ShapeColorManager shapeColors;
    ShapeTextureManager shapeTextures;

    private int scorePerLevel = 1;
    /// <summary>
    /// Levels whose levelId is at or below this count run untimed. With the default 5, levels 1 to
    /// 5 are untimed and the timer first runs on level 6.
    /// </summary>
    public int noTimerFirstLevelCount = 5;
    public int levelId;
    /// <summary>
    /// A win with timeElapsed at or below this many seconds raises the combo. A slower win resets
    /// it.
    /// </summary>
    public float comboTimeThreshold = 1.5f;

    public float defaultLevelTime = 8.0f;
    public float defaultFastLevelTime = 2.0f;
    /// <summary>
    /// Compared with the time left on the timer, not the time used. A win with 0.2 s or less
    /// remaining earns a Low pool booster.
    /// </summary>
    public float closeCallTimeThreshold = 0.2f;

    /// <summary>
    /// Time.time when the current uninterrupted stretch of play began. It is set again on start and
    /// on resume.
    /// </summary>
    private float levelTime;
    /// <summary>
    /// Sum of all stretches of play in this level, which Win and Loss report to GameManager.
    /// </summary>
    private float timeElapsed;

    private float transitionTime = 2.0f;
    private float transitionTimeElapsed;
    /// <summary>
    /// Progress runs from 0 upward. TransitionTo resets it to 0, and Update ends the transition on
    /// the first frame after it exceeds 1.
    /// </summary>
    private float transitionProgress = 1.0f;

    public bool slideShowMode;

    EnterTheDarkMode darkModeController;

    void Awake()
    {
        // The controllers below must sit on the same GameObject as this component.
        Instance = this;
        levelTypeChangeScheduler = GetComponent<LevelTypeChangeScheduler>();
        timer = GetComponent<TimerController>();
        combo = GetComponent<ComboController>();
        boosters = GetComponent<BoosterController>();
        shapeColors = GetComponent<ShapeColorManager>();
        shapeTextures = GetComponent<ShapeTextureManager>();
        darkModeController = GetComponent<EnterTheDarkMode>();
        GameManager.OnNewGame += Init;
        GameManager.OnGameStateChange += FollowGameState;
    }

    /// <summary>
    /// Called on each new game. Idle stops Update from reading the old level, and the stopped
    /// coroutine can no longer switch states later. The zero-delay transition into Init then resets
    /// levelId and the boosters.
    /// </summary>
    void Init(string message, GameManager.GameData eventData)
    {
        SetLevelState(LevelState.Idle);
        if (Transition != null)
            StopCoroutine(Transition);
        currentLevel = null;
        currentDifficulty = Difficulty.Low;
        levelTypeChangeScheduler.Init();

        cubeRotator.Reset();

        combo.ResetLevel();
        combo.SetProgressBarsToTargetPositions();

        Transition = StartCoroutine(TransitionTo(LevelState.Init, TransitionType.Frame, 0.0f, frameRotationTime));
    }

    void Update()
    {
        // Only the Level and Transition states do per-frame work.
        switch (levelState)
        {
            case LevelState.Level:
                if (Input.touchCount > 0)
                {
                    // Only the start of the first touch counts, so a held or second finger cannot
                    // pick twice.
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0)
                            .position), out hit))
                        {
                            if (hit.transform.tag == "Rotator")
                            {
                                timer.TimerStop();
                                rotators.UnblockAllRotators();
                                rotators.DeactivateAllVertices();
                                // Banks the time this stretch took before the choice is checked.
                                timeElapsed += Time.time - levelTime;
                                RotatorData rotator =
                                    hit.transform.gameObject.GetComponent<RotatorData>();
                                playerChoice = new PlayerChoice();
                                playerChoice.rotation = rotator.rotation;
                                playerChoice.rotationIdx = rotator.rotationIdx;
                                // Marks the level done, so the next LevelSetup builds a new level
                                // instead of resuming this one.
                                currentLevel.levelDone = true;
                                SetLevelState(LevelState.SolutionCheck);
                            }
                        }
                    }
                }

                // When the time runs out on an active timer, the level is lost with playerChoice
                // still null, which Loss treats as a timeout.
                if (timer.time > 0)
                {
                    timer.UpdateTime();
                }
                else if (timer.timerActive)
                {
                    timer.TimerStop();
                    currentLevel.levelDone = true;
                    timeElapsed += Time.time - levelTime;
                    Loss();
                }
                break;

            case LevelState.Transition:
                if (transitionProgress <= 1)
                {
                    // Progress can slightly exceed 1 on the last animated frame, because the bound
                    // is checked before the increment.
                    transitionTimeElapsed += Time.deltaTime;
                    transitionProgress = transitionTimeElapsed / transitionTime;
                    switch (transitionType)
                    {
                        case TransitionType.Frame:
                            cubeRotator.UpdateTransition(transitionProgress);
                            break;
                        case TransitionType.Combo:
                            combo.UpdateCombo(transitionProgress);
                            break;
                        case TransitionType.All:
                            cubeRotator.UpdateTransition(transitionProgress);
                            combo.UpdateCombo(transitionProgress);
                            break;
                    }
                }
                else
                {
                    // Combo text is enabled only after Combo transitions, not after All.
                    if (transitionType == TransitionType.Combo)
                    {
                        combo.EnableComboText();
                    }
                    EndTransition();
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Empties the solution spawner and destroys the per-level task container. Called before each
    /// level is spawned and on a level type change.
    /// </summary>
    public void ClearLevelObjects()
    {

        ShapeSpawner spawn = solutionContainer.GetComponentInChildren<ShapeSpawner>();
        if (spawn != null)
        {
            spawn.ClearShape();
        }

        if (currentContainer != null)
        {
            Destroy(currentContainer);
        }
    }

    private void StartLevel(Level level)
    {

        // The spawner is looked up before ClearLevelObjects, which only clears its shape, so the
        // same spawner receives the new solution shape.
        ShapeSpawner spawn = solutionContainer.GetComponentInChildren<ShapeSpawner>();
        Booster timestop = boosters.GetBooster(Booster.BoosterType.Timestop);
        Booster lessOptions = boosters.GetBooster(Booster.BoosterType.LessOptions);

        ClearLevelObjects();

        int shapeId;
        // Numeric shape names pick the look. Names below 200 or inside the listed ranges get a
        // random colour, and other numbers get a random texture. For example, "410" is coloured
        // and "405" is textured. Non-numeric names keep their material. sharedMaterial changes the
        // material asset itself, so every object using it changes, and task and solution end up
        // alike.
        if (int.TryParse(level.taskShape.name, out shapeId))
        {
            if (shapeId < 200 ||
                (shapeId >= 400 && shapeId < 404) ||
                (shapeId >= 408 && shapeId < 500) ||
                (shapeId >= 600 && shapeId < 700) ||
                (shapeId >= 800 && shapeId < 822) ||
                (shapeId >= 823 && shapeId < 826))
            {
                Color randomColor = shapeColors.RandomColor;
                level.taskShape.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", randomColor);
                level.solutionShape.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", randomColor);
            }
            else
            {
                Texture randomTexture = shapeTextures.RandomTexture;
                level.taskShape.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", randomTexture);
                level.solutionShape.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", randomTexture);
            }
        }
        // A fresh container is cloned for each level. Each of its spawners shows the task shape at
        // the solution's rotation.
        currentContainer = Instantiate(standardTaskContainer, taskShapeContainer.transform);

        foreach (ShapeSpawner childSpawn in currentContainer.GetComponentsInChildren<ShapeSpawner>())
        {
            childSpawn.SpawnShape(level.taskShape, level.solutionRotation);
        }


        spawn.SpawnShape(level.solutionShape, level.solutionRotation);

        levelTime = Time.time;
        timeElapsed = 0.0f;

        // The timer runs only after the untimed opening levels, when Timestop is inactive
        // (MatchFast ignores Timestop), and outside godMode. Otherwise only the time value is set.
        if (levelId > noTimerFirstLevelCount
            && (timestop.active == false || level.levelType == LevelType.MatchFast)
            && !godMode)
        {
            timer.TimerStart(level.time);
        }
        else
        {
            timer.time = level.time;
        }

        // With LessOptions charged, non-MatchFast levels show two options: the solution and one
        // other random index. For example, with 4 rotations and solutionId 2, the second option is
        // drawn from {0, 1, 3}.
        if (lessOptions.charge > 0)
        {
            if (level.levelType != LevelType.MatchFast)
            {
                int numberOfOptions = 2;
                int[] rotations = new int[numberOfOptions];
                List<int> savedOptions = new List<int>(Enumerable.Range(0, GameManager.Instance.rotations.Length));
                savedOptions.Remove(level.solutionId);
                rotations[0] = level.solutionId;

                for (var i = 1; i < rotations.Length; ++i)
                {
                    int randomOptionIndex = Random.Range(0, savedOptions.Count);
                    rotations[i] = savedOptions[randomOptionIndex];
                    savedOptions.RemoveAt(randomOptionIndex);
                }
                rotators.ShowOptions(rotations);
            }
        }
        // levelStarted lets a later entry into Level, after a pause or transition, resume this
        // level instead of starting it again.
        playerChoice = null;
        level.levelStarted = true;
    }

    /// <summary>
    /// Returns null when GameManager has no shape for this type and difficulty, and LevelSetup then
    /// ends the game. Match levels use one object for task and solution. Join shapes must have the
    /// task as child 0 and the solution as child 1.
    /// </summary>
    private Level MakeLevel(LevelType levelType, ShapeType shapeType)
    {
        Level currentLevel = new Level(levelType);

        Shape shape = GameManager.Instance.GetShape(shapeType, currentDifficulty);
        if (shape != null)
        {
            switch (levelType)
            {
                case LevelType.Match:
                case LevelType.MatchFast:
                    currentLevel.taskShape = shape.shape;
                    currentLevel.solutionShape = shape.shape;
                    break;
                case LevelType.Join:
                    currentLevel.taskShape = shape.shape.transform.GetChild(0).gameObject;
                    currentLevel.solutionShape = shape.shape.transform.GetChild(1).gameObject;
                    break;
            }
            currentLevel.shapeType = shapeType;

            currentLevel.time = levelType == LevelType.MatchFast ? defaultFastLevelTime : defaultLevelTime;
            currentLevel.solutionId = shape.rotationId;
            currentLevel.solutionRotation = shape.rotation;
            return currentLevel;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Compares a rotation index with the level's solutionId.
    /// </summary>
    public void CheckSolution(int playerChoice)
    {
        if (playerChoice == currentLevel.solutionId)
        {
            Win();
        }
        else
        {
            Loss();
        }
    }

    private void Win()
    {
        // Every win banks timeElapsed. Only non-MatchFast wins score, at 5 points with NookedUp or
        // scorePerLevel otherwise, and NookedUp loses one charge.
        Booster nookedUp = boosters.GetBooster(Booster.BoosterType.NookedUp);

        GameManager.Instance.SetTotalCompletedLevelTime(timeElapsed);

        if (currentLevel.levelType != LevelType.MatchFast)
        {
            GameManager.Instance.AddScore(nookedUp.active ? 5 : scorePerLevel, combo.multiplier);
            LevelManager.TransitionType transitionType = LevelManager.TransitionType.Combo;

            if (nookedUp.active)
            {
                boosters.ChargeDown(nookedUp, 1);
            }

            if (timeElapsed <= comboTimeThreshold)
            {
                combo.LevelUp();
            }
            else if (combo.currentLevel != 0)
            {
                combo.ResetLevel();
            }
            else
            {
                transitionType = LevelManager.TransitionType.Frame;
            }

            Transition = StartCoroutine(TransitionTo(LevelState.ComboRewardCheck, transitionType, 0.0f, comboTransitionTime));
        }
        else if (levelTypeChangeScheduler.levelsUntilChange <= 0)
        {
            boosters.ActivateRandomBoosterOfPool(AchievementPools.AchievementPoolType.Medium);
            darkModeController.SetMode(EnterTheDarkMode.Mode.LIGHT, 5f);
        }
        else
        {
            // Otherwise the next MatchFast level follows after half a second.
            Transition = StartCoroutine(TransitionTo(LevelState.LevelSetup, TransitionType.Frame, 0.5f, frameRotationTime));
            cubeRotator.Reset();
        }
    }

    private void Loss()
    {
        // Losing a MatchFast level ends the MatchFast run instead of the game. Setting the count
        // to 0 makes the next LevelSetup switch level type. After a tap the reveal animation
        // plays. A timeout goes straight to setup.
        if (currentLevel.levelType == LevelType.MatchFast)
        {
            levelTypeChangeScheduler.levelsUntilChange = 0;
            SoundPlayer.Instance.Play("error");
            GameManager.Instance.SetTotalCompletedLevelTime(timeElapsed);
            if (playerChoice != null)
            {

                Transition = StartCoroutine(TransitionTo(LevelState.LevelSetup, TransitionType.Frame, 1.0f, frameRotationTime));
                cubeRotator.Reset();
            }
            else
            {
                SetLevelState(LevelState.LevelSetup);
            }
            return;
        }
        Booster luck = boosters.GetBooster(Booster.BoosterType.Luck);
        Booster life = boosters.GetBooster(Booster.BoosterType.Life);
        // A Life booster absorbs the loss for one charge. The level is already done, so play
        // continues with a new level.
        if (life.active)
        {
            boosters.ChargeDown(life, 1);
            GameManager.Instance.SetTotalCompletedLevelTime(timeElapsed);
            if (playerChoice != null)
            {

                Transition = StartCoroutine(TransitionTo(LevelState.LevelSetup, TransitionType.All, 1.0f, frameRotationTime));
                cubeRotator.Reset();
            }
            else
            {
                SetLevelState(LevelState.LevelSetup);
            }
            return;
        }

        // Luck triggers at most once per level. It re-rolls the choice with the solution rotation
        // added luck.charge × 2 times, read before the charge-down, and checks again. For example,
        // charge 1 adds two extra solution entries to the pool.
        if (luck.active && !currentLevel.luckUsed)
        {
            SetRandomNonCurrentChoice(luck.charge * 2);
            boosters.ChargeDown(luck, 1);
            currentLevel.luckUsed = true;
            return;
        }

        // In godMode the re-roll always lands on the solution, so the game cannot end.
        if (godMode)
        {
            SetRandomNonCurrentChoice(1);
            return;
        }

        combo.ResetLevel();
        SoundPlayer.Instance.Play("error");
        // A wrong tap waits 1 s so the reveal can be seen. A timeout waits 0.5 s.
        float delay = playerChoice != null ? 1.0f : 0.5f;

        GameManager.Instance.SetTotalCompletedLevelTime(timeElapsed);

        int shapeId;
        if (int.TryParse(currentLevel.taskShape.name, out shapeId))
        {
            GameManager.Instance.SetGameEndStats(shapeId, currentLevel.solutionId);
        }

        cubeRotator.Reset();

        Transition = StartCoroutine(TransitionTo(LevelState.GameOver, TransitionType.All, delay, frameRotationTime));
    }

    /// <summary>
    /// The field is set before the side effects. Nested calls overwrite it, so the last nested
    /// state wins.
    /// </summary>
    public void SetLevelState(LevelState state)
    {
        levelState = state;
        switch (state)
        {
            case LevelState.Init:
                levelId = 0;
                timer.TimerStop();

                boosters.InitBoosters();
                // The CaptainNook preference grants one booster from that pool at the start of a
                // game. It is reset to 0, so this happens once per setting.
                if (PlayerPrefs.GetInt("CaptainNook") == 1)
                {
                    boosters.ActivateRandomBoosterOfPool(AchievementPools.AchievementPoolType.CaptainNook);
                    SetLevelState(LevelState.WaitingOnPlayerInput);
                    PlayerPrefs.SetInt("CaptainNook", 0);
                }
                else
                {
                    SetLevelState(LevelState.LevelSetup);
                }
                break;
            case LevelState.LevelSetup:
                float delay = 0.1f;

                // Slideshow mode keeps rebuilding one High-difficulty Worm Match level at the
                // first rotation. It loops by transitioning back into LevelSetup.
                if (slideShowMode)
                {
                    currentDifficulty = Difficulty.High;
                    currentLevel = MakeLevel(LevelType.Match, ShapeType.Worm);
                    rotators.UnblockAllRotators();
                    cubeRotator.Reset();
                    cubeRotator.ResetRotation();
                    StartLevel(currentLevel);
                    cubeRotator.SetAngle(GameManager.Instance.rotations[0]);
                    Transition = StartCoroutine(TransitionTo(LevelManager.LevelState.LevelSetup, TransitionType.Frame, 0.3f, frameRotationTime));
                    break;
                }

                // An unfinished current level is reused as is and only transitioned back into
                // Level.
                if (currentLevel == null || currentLevel.levelDone)
                {
                    // With no level yet, the last type is taken as Join, so the first Match level
                    // counts as a type change and is announced.
                    LevelType lastLevelType = currentLevel == null ? LevelType.Join : currentLevel.levelType;
                    LevelType newLevelType = currentLevel == null ? levelTypeChangeScheduler.nextLevelType : currentLevel.levelType;
                    ShapeType newShapeType = currentLevel == null ? levelTypeChangeScheduler.nextShapeType : currentLevel.shapeType;

                    // When the count runs out, the scheduled type and shape take over and the one
                    // after is chosen. After Match, there is a 35% chance of Join, otherwise
                    // MatchFast. After Join or MatchFast, Match follows.
                    if (levelTypeChangeScheduler.levelsUntilChange <= 0)
                    {
                        newLevelType = levelTypeChangeScheduler.nextLevelType;
                        newShapeType = levelTypeChangeScheduler.nextShapeType;
                        LevelType nextLevelType = LevelType.Match;
                        if (newLevelType == LevelType.Match)
                        {
                            nextLevelType = Random.value < 0.35f ? LevelType.Join : LevelType.MatchFast;
                        }
                        int onboardedJoinShapes = PlayerPrefs.GetInt("PlayerOnboardedJoinShapes", 0);
                        bool onboardJoinShapes = onboardedJoinShapes == 0 && newLevelType == LevelType.Join;
                        // The first Join ever shown triggers onboarding and returns before
                        // scheduling. ContinueAfterOnboarding then re-enters LevelSetup and runs
                        // this branch again.
                        if (onboardJoinShapes) { GameManager.Instance.NewOnboarding("JoinShapes"); return; }
                        levelTypeChangeScheduler.ScheduleLevelChange(nextLevelType, currentDifficulty);
                    }

                    currentLevel = MakeLevel(newLevelType, newShapeType);

                    if (currentLevel == null)
                    {
                        SetLevelState(LevelState.GameOver);
                        break;
                    }

                    // A type change clears the old objects, announces the new type and waits for
                    // the player. Either way, the new level is counted against levelsUntilChange.
                    if (currentLevel.levelType != lastLevelType)
                    {
                        ClearLevelObjects();
                        UI.ShowLevelText(currentLevel.levelType);
                        if (currentLevel.levelType != LevelType.MatchFast)
                        {
                            darkModeController.SetMode(EnterTheDarkMode.Mode.LIGHT, 5.0f);
                        }
                        SetLevelState(LevelState.WaitingOnPlayerInput);
                        levelTypeChangeScheduler.levelsUntilChange--;
                        break;
                    }
                    else { levelTypeChangeScheduler.levelsUntilChange--; }
                }
                rotators.UnblockAllRotators();
                // The 0.1 s value is passed as the transition time, not as the delay.
                Transition = StartCoroutine(TransitionTo(LevelState.Level, TransitionType.Frame, 0.0f, delay));
                break;
            case LevelState.Level:
                if (currentLevel != null)
                {
                    // On resume, timing restarts from now under the same timer conditions as
                    // StartLevel.
                    if (currentLevel.levelStarted)
                    {
                        levelTime = Time.time;
                        if (levelId > noTimerFirstLevelCount
                            && (!boosters.GetBooster(Booster.BoosterType.Timestop).active || currentLevel.levelType == LevelType.MatchFast)
                            && !godMode)
                        {
                            timer.TimerResume();
                        }
                    }
                    else
                    {
                        // levelId counts started levels only. Levels 21 to 50 use Medium
                        // difficulty and 51 on use High, and it drops back only when Init resets
                        // it.
                        ++levelId;
                        if (levelId == 1) { rotators.ActivateAllVertices(); }
                        if (levelId > 50) { currentDifficulty = Difficulty.High; }
                        else if (levelId > 20) { currentDifficulty = Difficulty.Medium; }
                        StartLevel(currentLevel);
                    }
                }
                break;
            case LevelState.GameOver:
                // The check keeps GameManager from being told twice if it already ended the game.
                if (GameManager.Instance.gameState != GameManager.GameState.GameOver)
                {
                    GameManager.Instance.SetGameState(GameManager.GameState.GameOver);
                }
                break;
            case LevelState.Reset:
                // After the reveal, each non-MatchFast choice spends one charge of LessOptions and
                // Timestop before the result is judged. playerChoice must be set here, by a tap or
                // by SetRandomNonCurrentChoice.
                if (currentLevel.levelType != LevelType.MatchFast)
                {
                    Booster lessOptions = boosters.GetBooster(Booster.BoosterType.LessOptions);
                    Booster timestop = boosters.GetBooster(Booster.BoosterType.Timestop);
                    if (lessOptions.active)
                    {
                        boosters.ChargeDown(lessOptions, 1);
                    }
                    if (timestop.active)
                    {
                        boosters.ChargeDown(timestop, 1);
                    }
                }
                CheckSolution(playerChoice.rotationIdx);
                break;
            case LevelState.SolutionCheck:
                // The cube turns to the chosen angle first, and Reset judges the choice once the
                // frame animation finishes.
                cubeRotator.SetAngle(playerChoice.rotation);
                Transition = StartCoroutine(TransitionTo(LevelState.Reset, TransitionType.Frame, 0.0f, frameRotationTime));
                break;
            case LevelState.ComboRewardCheck:
                var bar = combo.GetCurrentComboBar();
                // A full combo bar pays out once, from a pool picked by the combo stage capped at
                // 2. Otherwise, a close call pays a Low pool booster. Both cases wait for player
                // input. Failing both, the next level follows.
                if (bar.level == bar.maxLevels && !bar.achievementAwarded)
                {
                    bar.achievementAwarded = true;
                    boosters.ActivateRandomBoosterOfPool((AchievementPools.AchievementPoolType)Mathf.Min(combo.comboLevelStage, 2));
                    SetLevelState(LevelState.WaitingOnPlayerInput);
                }
                else if (timer.time <= closeCallTimeThreshold)
                {
                    boosters.ActivateRandomBoosterOfPool(AchievementPools.AchievementPoolType.Low);
                    SetLevelState(LevelState.WaitingOnPlayerInput);
                }
                else
                {
                    cubeRotator.Reset();
                    Transition = StartCoroutine(TransitionTo(LevelState.LevelSetup, TransitionType.Frame, 0.5f, frameRotationTime));
                }
                break;
            case LevelState.Paused:
                timer.TimerPause();
                // Time played up to the pause is banked here, because levelTime is set again on
                // resume; outside a running level it is already banked or not counted.
                if (returnToAfterPause == LevelState.Level)
                {
                    timeElapsed += Time.time - levelTime;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits for the delay before entering Transition. If a pause began meanwhile, the transition
    /// becomes the state to resume. The transition fields are set after the state change, and
    /// Update reads them from the next frame on.
    /// </summary>
    public IEnumerator TransitionTo(LevelState destination, TransitionType type, float delay, float time = 1f)
    {
        yield return new WaitForSeconds(delay);
        if (levelState != LevelState.Paused)
        {
            SetLevelState(LevelState.Transition);
        }
        else
        {
            returnToAfterPause = LevelState.Transition;

        }
        transitionType = type;
        transitionTo = destination;
        transitionTime = time;
        transitionTimeElapsed = 0;
        transitionProgress = 0;
    }

    /// <summary>
    /// Snaps combo bars and cube rotation to their end values before entering the destination, so
    /// animation overshoot does not carry over.
    /// </summary>
    public void EndTransition()
    {
        combo.SetProgressBarsToTargetPositions();
        cubeRotator.ResetRotation();
        SetLevelState(transitionTo);
    }

    public void ContinueAfterRewardPopup()
    {
        // An active Points booster turns its whole charge into score at multiplier 1 and is
        // drained completely.
        Booster points = boosters.GetBooster(Booster.BoosterType.Points);
        if (points.active)
        {
            GameManager.Instance.AddScore(points.charge, 1);
            boosters.ChargeDown(points, points.charge);
        }
        UIManager.Instance.UpdateBoosterUI(boosters.activeBoosters);

        cubeRotator.Reset();
        Transition = StartCoroutine(TransitionTo(LevelState.LevelSetup, TransitionType.Frame, 0.2f, frameRotationTime));
    }

    /// <summary>
    /// Resumes after a level type announcement. MatchFast gets dark mode and a longer delay. The
    /// level is not started yet, so entering Level starts it.
    /// </summary>
    public void ContinueAfterLevelTypeChange()
    {
        float delay = 0.2f;
        UI.HideLevelText();
        rotators.UnblockAllRotators();
        if (currentLevel.levelType == LevelType.MatchFast)
        {
            delay = 0.5f;
            darkModeController.SetMode(EnterTheDarkMode.Mode.DARK, 2.0f);
        }
        Transition = StartCoroutine(TransitionTo(LevelState.Level, TransitionType.Frame, delay, frameRotationTime));
    }

    public void ContinueAfterOnboarding()
    {
        SetLevelState(LevelState.LevelSetup);
    }

    /// <summary>
    /// Builds a pool of every rotation except the one tapped, then adds solutionWeight copies of
    /// the solution rotation and draws one. On a timeout, nothing is removed. The index is found
    /// again by value, taking the first matching entry, and the pick is revealed through
    /// SolutionCheck.
    /// </summary>
    private void SetRandomNonCurrentChoice(int solutionWeight)
    {
        List<Vector3> rotations = GameManager.Instance.rotations.ToList<Vector3>();
        List<Vector3> savedRotations = rotations.ToList<Vector3>();
        if (playerChoice != null)
        {
            savedRotations.RemoveAt(playerChoice.rotationIdx);
        }
        else
        {
            playerChoice = new PlayerChoice();
        }

        if (godMode)
        {
            playerChoice.rotation = rotations[currentLevel.solutionId];
        }
        else
        {

            for (var i = 0; i < solutionWeight; ++i)
            {
                savedRotations.Add(currentLevel.solutionRotation);
            }
            int randomOptionIndex = Random.Range(0, savedRotations.Count);
            playerChoice.rotation = savedRotations[randomOptionIndex];
        }
        playerChoice.rotationIdx = rotations.IndexOf(playerChoice.rotation);
        SetLevelState(LevelState.SolutionCheck);
    }

    private void FollowGameState(GameManager.GameState state)
    {
        switch (state)
        {
            // A switch back to Level resumes only if this manager is actually paused.
            case GameManager.GameState.Paused:
                Pause();
                break;
            case GameManager.GameState.Level:
                if (levelState == LevelState.Paused)
                {
                    Unpause();
                }
                break;
        }
    }

    /// <summary>
    /// Remembers the interrupted state so Unpause can re-enter it. Re-entering Level resumes the
    /// started level and its timer.
    /// </summary>
    private void Pause()
    {
        returnToAfterPause = levelState;
        SetLevelState(LevelState.Paused);
    }

    private void Unpause()
    {
        SetLevelState(returnToAfterPause);
    }
}
