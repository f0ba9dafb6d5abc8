// Builds in code what the game's Unity scene holds, with blank placeholder art, and wires each
// script's fields as the scene would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds the built objects that GameHost and Program need to reach. Everything else is wired once
/// in Make and BuildCanvas and kept only through the scripts' own fields.
/// </summary>
public class Scene
{
    public Camera camera;
    public GameManager gameManager;
    public LevelManager levelManager;
    public UIManager ui;
    public SoundPlayer soundPlayer;
    public AnalyticsEventManager analytics;
    public AnalyticsProcessor analyticsProcessor;
    public RewardAnnouncer announcer;
    public Toggle soundToggle;
    public Toggle dataToggle;
    public GameObject statsPanel;
    /// <summary>
    /// One onboarding button per rotation; GameHost's "slotN" indexes into this array.
    /// </summary>
    public CubeButtonBehaviour[] slots = new CubeButtonBehaviour[7];

    /// <summary>
    /// Set at the start of Make, before any Prefab call uses it as the parent.
    /// </summary>
    Transform prefabs;

    /// <summary>
    /// Index i is shared by Rotator i, Vertex i and Slot i, and the whole array also goes to
    /// GameManager. Slots read only x and y: index 6 gives rotateX 90 and rotateY 90.
    /// </summary>
    static readonly Vector3[] rotations =
    {
        new Vector3(90, 0, 0), new Vector3(-90, 0, 0), new Vector3(0, 90, 0), new Vector3(0, -90, 0),
        new Vector3(0, 180, 0), new Vector3(180, 0, 0), new Vector3(90, 90, 0)
    };

    // id, type, difficulty: ids fall in both the colour and the texture ranges of StartLevel.
    static readonly (int id, ShapeType type, Difficulty difficulty)[] shapes =
    {
        (100, ShapeType.Classic, Difficulty.Low), (200, ShapeType.Classic, Difficulty.Low),
        (400, ShapeType.Join, Difficulty.Low), (500, ShapeType.Join, Difficulty.Low),
        (600, ShapeType.Symmetrical, Difficulty.Medium), (700, ShapeType.Worm, Difficulty.Medium),
        (800, ShapeType.Worm, Difficulty.Medium), (900, ShapeType.Voxel, Difficulty.High)
    };

    /// <summary>
    /// slideShowMode is passed on only to LevelManager.slideShowMode.
    /// </summary>
    public static Scene Build(bool slideShowMode = false)
    {
        Scene s = new Scene();
        s.Make(slideShowMode);
        return s;
    }

    void Make(bool slideShowMode)
    {
        // Created first and deactivated, so everything built under it is inactive in the
        // hierarchy. GameHost.Show and ScreenPoint then skip every template.
        GameObject prefabRoot = Go("Prefabs", null, Vector3.zero);
        prefabRoot.SetActive(false);
        prefabs = prefabRoot.transform;

        GameObject cam = Go("Main Camera", null, new Vector3(0, 0, -10));
        // The MainCamera tag makes this Camera.main, which ScreenPoint uses to project objects
        // onto the screen.
        cam.tag = "MainCamera";
        camera = cam.AddComponent<Camera>();
        camera.backgroundColor = new Color(0.95f, 0.95f, 0.9f);
        // Kept so EnterTheDarkMode can be given the same component below.
        EdgeDetectionColor edges = cam.AddComponent<EdgeDetectionColor>();

        // Both line prefabs share the border material and all seven vertices share the vertex
        // material. The same two instances are handed to EnterTheDarkMode.
        Material borderMaterial = new Material("frame-border");
        Material vertexMaterial = new Material("frame-vertex");

        // The frame: the cube with the task container, rotators, corner hints and edges.
        GameObject frame = Go("Frame", null, new Vector3(0, 1, 0));
        GameObject cube = Go("Cube", frame.transform, Vector3.zero);
        cube.tag = "SolutionCube";
        SolutionCubeRotator cubeRotator = cube.AddComponent<SolutionCubeRotator>();
        GameObject taskShapeContainer = Go("Task Shape Container", cube.transform, Vector3.zero);
        RotatorController rotatorController = frame.AddComponent<RotatorController>();
        // Both arrays are sized 7, the length of rotations, and filled by index in the loop.
        rotatorController.rotators = new RotatorData[7];
        rotatorController.vertices = new VertexColorManager[7];
        for (int i = 0; i < 7; i++)
        {
            // Six corners round the frame and one in the middle, each a distinct place on screen.
            Vector3 at = i == 6 ? new Vector3(0, 0, -2) : new Vector3(1.6f * (float)System.Math.Sin(i * System.Math.PI / 3), 1.6f * (float)System.Math.Cos(i * System.Math.PI / 3), -2);
            // For i = 1 the angle is 60°, giving about (1.39, 0.8, -2). i = 0 sits at the top (0,
            // 1.6, -2) and i = 6 at the centre.
            GameObject rotator = Go("Rotator" + i, frame.transform, at);
            rotator.tag = "Rotator";
            // The 0.6-unit box collider and the "Rotator" tag give touches something to hit at
            // each place.
            rotator.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            RotatorData data = rotator.AddComponent<RotatorData>();
            data.rotation = rotations[i];
            // rotationIdx ties this rotator to its entry in rotations.
            data.rotationIdx = i;
            rotatorController.rotators[i] = data;

            // The vertex sits 0.5 units farther from the camera than its rotator, and it carries
            // the same index.
            GameObject vertex = Go("Vertex" + i, frame.transform, at + new Vector3(0, 0, 0.5f));
            vertex.AddComponent<Renderer>().sharedMaterial = vertexMaterial;
            vertex.AddComponent<VertexData>().rotationIdx = i;
            Animator anim = vertex.AddComponent<Animator>();
            // Both clips, IndicateUI at 1 s and Click at 0.5 s, raise OnAnimationFinished.
            anim.clips.Add(new AnimationClip("IndicateUI", 1f, true).Event("OnAnimationFinished"));
            anim.clips.Add(new AnimationClip("Click", 0.5f).Event("OnAnimationFinished"));
            rotatorController.vertices[i] = vertex.AddComponent<VertexColorManager>();
            // Vertices start inactive, so Show leaves them out until a script activates them.
            vertex.SetActive(false);
        }
        // Both line templates live under the prefab root and are handed to every edge.
        GameObject continuous = Prefab("Continuous Line");
        continuous.AddComponent<Renderer>().sharedMaterial = borderMaterial;
        GameObject dashed = Prefab("Dashed Line");
        dashed.AddComponent<Renderer>().sharedMaterial = borderMaterial;
        // The back edges stand behind the front ones, as seen from the camera.
        Edge("Edge Top Front", cube.transform, new Vector3(0, 1.9f, -1), new Vector3(2.6f, 0.1f, 0.1f), continuous, dashed);
        Edge("Edge Top Back", cube.transform, new Vector3(0, 1.9f, 1), new Vector3(2.6f, 0.1f, 0.1f), continuous, dashed);
        Edge("Edge Bottom Front", cube.transform, new Vector3(0, -1.9f, -1), new Vector3(2.6f, 0.1f, 0.1f), continuous, dashed);
        Edge("Edge Bottom Back", cube.transform, new Vector3(0, -1.9f, 1), new Vector3(2.6f, 0.1f, 0.1f), continuous, dashed);
        // The side edges are vertical, 2.6 units tall, at x = ±1.4.
        Edge("Edge Left", cube.transform, new Vector3(-1.4f, 0, 0), new Vector3(0.1f, 2.6f, 0.1f), continuous, dashed);
        Edge("Edge Right", cube.transform, new Vector3(1.4f, 0, 0), new Vector3(0.1f, 2.6f, 0.1f), continuous, dashed);

        // The standard task container is a template under the prefab root, with the task spawner
        // as its child.
        GameObject taskContainer = Prefab("Standard Task Container");
        GameObject taskSpawner = Go("Task Spawner", taskContainer.transform, Vector3.zero);
        // Unlike the solution spawner's clip, this ShapeEnter clip raises no event.
        taskSpawner.AddComponent<Animator>().clips.Add(new AnimationClip("ShapeEnter", 0.3f));
        taskSpawner.AddComponent<ShapeSpawner>();

        // The solution: the pivot turns the shown shape once its entry animation has ended.
        GameObject solutionContainer = Go("Solution Container", null, new Vector3(0, -3.2f, 0));
        GameObject pivot = Go("Solution Pivot", solutionContainer.transform, Vector3.zero);
        SolutionCubeRotator pivotRotator = pivot.AddComponent<SolutionCubeRotator>();
        GameObject solutionSpawner = Go("Solution Spawner", pivot.transform, Vector3.zero);
        // When the 0.3 s ShapeEnter clip ends, it raises StartTransitionDelayed on this object.
        solutionSpawner.AddComponent<Animator>().clips.Add(new AnimationClip("ShapeEnter", 0.3f).Event("StartTransitionDelayed"));
        ShapeSpawner spawner = solutionSpawner.AddComponent<ShapeSpawner>();
        spawner.isRotatable = true;
        spawner.animateRotation = true;
        // The spawner turns its own parent pivot, waiting 0.1 s and then taking 0.5 s for each
        // transition.
        spawner.rotator = pivotRotator;
        spawner.transitionTime = 0.5f;
        spawner.transitionDelay = 0.1f;

        // All managers share one root object that has nothing drawable, so Show never prints it.
        GameObject game = Go("Game", null, Vector3.zero);
        gameManager = game.AddComponent<GameManager>();
        levelManager = game.AddComponent<LevelManager>();
        TimerController timer = game.AddComponent<TimerController>();
        ComboController combo = game.AddComponent<ComboController>();
        game.AddComponent<AchievementPools>();
        game.AddComponent<BoosterController>();
        game.AddComponent<LevelTypeChangeScheduler>();
        ShapeColorManager shapeColors = game.AddComponent<ShapeColorManager>();
        ShapeTextureManager shapeTextures = game.AddComponent<ShapeTextureManager>();
        EnterTheDarkMode dark = game.AddComponent<EnterTheDarkMode>();
        game.AddComponent<AudioSource>();
        soundPlayer = game.AddComponent<SoundPlayer>();
        analytics = game.AddComponent<AnalyticsEventManager>();
        analyticsProcessor = game.AddComponent<AnalyticsProcessor>();
        OnboardingManager onboarding = game.AddComponent<OnboardingManager>();
        CaptureScreenshot screenshot = game.AddComponent<CaptureScreenshot>();
        // The "key Space" command triggers the screenshot.
        screenshot.triggerKey = KeyCode.Space;
        screenshot.additionalInfo = "game";

        // The same array the rotators and slots index.
        gameManager.rotations = rotations;
        List<GameObject> shapeObjects = new List<GameObject>();
        List<ShapeDataObj> shapeData = new List<ShapeDataObj>();
        // Join shapes get two children, both named by the id, at x = -0.3 and +0.3: id 400 gets
        // materials "400-task" and "400-solution". Other shapes get one renderer, for example
        // "shape-600".
        foreach (var (id, type, difficulty) in shapes)
        {
            GameObject shape = Prefab(id.ToString());
            if (type == ShapeType.Join)
            {
                ShapePiece(Go(id.ToString(), shape.transform, new Vector3(-0.3f, 0, 0)), id + "-task");
                ShapePiece(Go(id.ToString(), shape.transform, new Vector3(0.3f, 0, 0)), id + "-solution");
            }
            else
            {
                ShapePiece(shape, "shape-" + id);
            }
            shapeObjects.Add(shape);
            ShapeDataObj data = ScriptableObject.CreateInstance<ShapeDataObj>();
            data.name = "ShapeData" + id;
            // shapeIdx is the id, not the list position: 400 is at index 2.
            data.shapeIdx = id;
            data.type = type;
            data.difficulty = difficulty;
            // Called only after type and difficulty are set.
            data.ResetAvailableRotations();
            shapeData.Add(data);
        }
        // Both lists are filled in the same loop, so index i refers to the same shape in both
        // arrays.
        gameManager.shapeObjects = shapeObjects.ToArray();
        gameManager.shapeDataObjects = shapeData.ToArray();
        shapeColors.colors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.9f), new Color(0.4f, 0.8f, 0.4f) };
        shapeTextures.textures = new[] { new Texture("stripes"), new Texture("dots"), new Texture("checks") };

        levelManager.rotators = rotatorController;
        levelManager.standardTaskContainer = taskContainer;
        levelManager.taskShapeContainer = taskShapeContainer;
        levelManager.solutionContainer = solutionContainer;
        levelManager.cubeRotator = cubeRotator;
        levelManager.slideShowMode = slideShowMode;

        dark.bgCamera = camera;
        dark.edgeDetection = edges;
        dark.frameBorderMaterial = borderMaterial;
        dark.frameVerticeMaterial = vertexMaterial;
        // The light background equals the camera's starting colour.
        dark.lightBgColor = camera.backgroundColor;
        dark.darkBgColor = new Color(0.1f, 0.1f, 0.15f);
        dark.lightEdgeColor = new Color(0.2f, 0.2f, 0.2f);
        dark.darkEdgeColor = new Color(0.9f, 0.9f, 0.9f);
        dark.lightFrameColor = new Color(0.3f, 0.3f, 0.3f);
        dark.darkFrameColor = new Color(0.8f, 0.8f, 0.8f);
        dark.lightVerticeColor = new Color(0.5f, 0.5f, 0.5f);
        dark.darkVerticeColor = new Color(1f, 0.8f, 0.2f);

        soundPlayer.rotateStart = new AudioClip("rotate-start");
        soundPlayer.rotateStop = new AudioClip("rotate-stop");
        soundPlayer.error = new AudioClip("error");
        soundPlayer.shapeChange = new AudioClip("shape-change");
        soundPlayer.reward = new AudioClip("reward");
        soundPlayer.timer = new AudioClip("timer");
        // Five clips, combo-1 to combo-5, the same count as the combo bars.
        soundPlayer.comboBarLevels = Enumerable.Range(1, 5).Select(i => new AudioClip("combo-" + i)).ToArray();

        GameObject particles = Go("Highscore Particles", null, new Vector3(0, 3, 0));
        gameManager.particles = particles.AddComponent<ParticleSystem>();

        // Runs last because it needs the timer, combo, onboarding and dark mode components, plus
        // soundPlayer and analytics for the toggle listeners.
        BuildCanvas(timer, combo, onboarding, frame, cubeRotator, dark);
    }

    void BuildCanvas(TimerController timer, ComboController combo, OnboardingManager onboarding, GameObject frame, SolutionCubeRotator cube, EnterTheDarkMode dark)
    {
        GameObject canvas = Go("Canvas", null, Vector3.zero);
        ui = canvas.AddComponent<UIManager>();
        // The level manager reaches the UI only through this field.
        levelManager.UI = ui;
        // The touch marker is a world-space renderer created inactive under the canvas.
        canvas.AddComponent<MobileInputVisuals>().image = Sprite3D("Touch Marker", canvas.transform, Vector3.zero, false);
        GameObject decoration = ImageObj("Light Decoration", canvas.transform, new Vector3(540, 200, 0)).gameObject;
        dark.objectsToDisableInDarkMode = new[] { decoration };

        // Only the main menu gets first = true, so it is the only panel active at start and the
        // only one marked as the first screen.
        Image mainMenu = Panel("Main Menu", canvas.transform, "main_menu", true);
        Image gameUI = Panel("Game UI", canvas.transform, "game", false);
        Image unscaledGameUI = Panel("Unscaled Game UI", canvas.transform, "game_unscaled", false);
        Image pauseMenu = Panel("Pause Menu", canvas.transform, "pause_menu", false);
        Image gameOver = Panel("Game Over", canvas.transform, "game_over", false);
        Image onboardingUI = Panel("Onboarding", canvas.transform, "onboarding", false);
        ui.mainMenu = mainMenu;
        ui.gameUI = gameUI;
        ui.unscaledGameUI = unscaledGameUI;
        ui.pauseMenu = pauseMenu;
        ui.gameOverUI = gameOver;
        ui.onboardingUI = onboardingUI;

        // Score and personal best.
        Text score = TextObj("Score", gameUI.transform, new Vector3(540, 1750, 0), "0");
        // The score text bulges on score changes.
        FontBulge bulge = score.gameObject.AddComponent<FontBulge>();
        bulge.animationTrigger = FontBulge.AnimationTrigger.OnScoreChange;
        Text gameOverScore = TextObj("Final Score", gameOver.transform, new Vector3(540, 1200, 0), "0");
        Text best = TextObj("Personal Best", mainMenu.transform, new Vector3(540, 1500, 0), "0");
        best.gameObject.AddComponent<MainMenuPersonalBestController>();
        Text gameOverBest = TextObj("Final Personal Best", gameOver.transform, new Vector3(540, 1100, 0), "0");
        // Each array pairs the in-game text with its game over counterpart.
        ui.scoreTexts = new[] { score, gameOverScore };
        ui.highscoreTexts = new[] { best, gameOverBest };
        Image badge = ImageObj("Score Badge", unscaledGameUI.transform, new Vector3(540, 1750, 0));
        SwapSpritesOnHighScore swap = badge.gameObject.AddComponent<SwapSpritesOnHighScore>();
        swap.normalSprite = new Sprite("score-badge");
        swap.highscoreSprite = new Sprite("score-badge-best");
        // The badge starts on the normal sprite.
        badge.sprite = swap.normalSprite;
        ImageObj("Top Bar", gameUI.transform, new Vector3(540, 1900, 0)).gameObject.AddComponent<AdjustGUIToSafeArea>();

        // Boosters and their announcement.
        ui.boosterUIContainer = Go("Booster Row", gameUI.transform, new Vector3(100, 1600, 0)).transform;
        // The booster icon template has an Icon image and a Charge text, and stays inactive under
        // the prefab root.
        GameObject boosterIcon = Prefab("Booster Icon");
        ImageObj("Icon", boosterIcon.transform, Vector3.zero);
        TextObj("Charge", boosterIcon.transform, new Vector3(30, -30, 0), "");
        ui.boosterUITemplate = boosterIcon;
        // Each booster has a small, a big and a contour sprite. Points below has only big and
        // contour.
        ui.lifeSprite = new Sprite("life"); ui.lifeSpriteBig = new Sprite("life-big"); ui.lifeContourSprite = new Sprite("life-contour");
        ui.luckSprite = new Sprite("luck"); ui.luckSpriteBig = new Sprite("luck-big"); ui.luckContourSprite = new Sprite("luck-contour");
        ui.timeSprite = new Sprite("time"); ui.timeSpriteBig = new Sprite("time-big"); ui.timeContourSprite = new Sprite("time-contour");
        ui.lessOptionsSprite = new Sprite("hints"); ui.lessOptionsSpriteBig = new Sprite("hints-big"); ui.lessOptionsContourSprite = new Sprite("hints-contour");
        ui.nookedSprite = new Sprite("nooked"); ui.nookedSpriteBig = new Sprite("nooked-big"); ui.nookedContourSprite = new Sprite("nooked-contour");
        ui.pointsSpriteBig = new Sprite("points-big"); ui.pointsContourSprite = new Sprite("points-contour");
        ui.lifeColor = new Color(0.9f, 0.2f, 0.3f);
        ui.luckColor = new Color(0.2f, 0.8f, 0.3f);
        ui.timeColor = new Color(0.2f, 0.5f, 0.9f);
        ui.lessOptionsColor = new Color(0.9f, 0.7f, 0.1f);
        ui.nookedColor = new Color(0.6f, 0.3f, 0.8f);
        ui.pointsColor = new Color(1f, 0.5f, 0.1f);

        GameObject rewardObj = ImageObj("Reward Announcer", unscaledGameUI.transform, new Vector3(540, 960, 0)).gameObject;
        // The announcer starts hidden; GameHost's "reward" button hides it again.
        rewardObj.SetActive(false);
        announcer = rewardObj.AddComponent<RewardAnnouncer>();
        // The background is the Image that ImageObj put on this same object.
        announcer.backgroundImage = rewardObj.GetComponent<Image>();
        announcer.announcementText = TextObj("Reward Name", rewardObj.transform, new Vector3(0, 200, 0), "");
        announcer.chargeText = TextObj("Reward Charge", rewardObj.transform, new Vector3(0, 100, 0), "");
        announcer.confirmText = TextObj("Reward Confirm", rewardObj.transform, new Vector3(0, -200, 0), "");
        announcer.iconImage = ImageObj("Reward Icon", rewardObj.transform, Vector3.zero);
        announcer.iconContourImage = ImageObj("Reward Icon Contour", rewardObj.transform, Vector3.zero);
        GameObject confetti = Prefab("Confetti");
        UIConfettiController confettiController = confetti.AddComponent<UIConfettiController>();
        // Parented directly to prefabs, so it is inactive like the Prefab templates.
        confettiController.template = ImageObj("Confetti Piece", prefabs, Vector3.zero).gameObject;
        confettiController.sprites = new[] { new Sprite("confetti-square"), new Sprite("confetti-circle") };
        confettiController.colors = new[] { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 1f), new Color(1f, 0.9f, 0.2f) };
        confettiController.maxConfetti = 6;
        confettiController.movementRange = 300;
        confettiController.minScale = 0.5f;
        confettiController.maxScale = 1.2f;
        confettiController.rotationSpeedMin = 90;
        confettiController.rotationSpeedMax = 360;
        confettiController.angularDrag = 1;
        confettiController.animationTime = 1.5f;
        confettiController.fadeOutProgressThreshold = 0.6f;
        announcer.confetti = confetti;
        ui.announcer = announcer;

        // The level type intro hides the frame while it shows.
        GameObject typeChange = Go("Level Type Change", canvas.transform, Vector3.zero);
        // The intro starts inactive, and so does its text container below.
        typeChange.SetActive(false);
        LevelTypeChangeUIController typeChangeController = typeChange.AddComponent<LevelTypeChangeUIController>();
        typeChangeController.animationContainer = Go("Animation Container", typeChange.transform, new Vector3(540, 1100, 0));
        typeChangeController.matchAnimation = ImageObj("Match Animation", prefabs, Vector3.zero).gameObject;
        typeChangeController.joinAnimation = ImageObj("Join Animation", prefabs, Vector3.zero).gameObject;
        typeChangeController.levelTypeTextContainer = Go("Level Type Text", typeChange.transform, Vector3.zero);
        typeChangeController.levelText = TextObj("Level Text", typeChangeController.levelTypeTextContainer.transform, new Vector3(540, 900, 0), "");
        typeChangeController.levelTypeTextContainer.SetActive(false);
        // The controller is given the frame it hides while the intro shows.
        typeChangeController.frame = frame;
        ui.levelTypeChangeUIController = typeChangeController;

        // Countdown and combo.
        timer.timerText = TextObj("Timer Text", gameUI.transform, new Vector3(540, 1450, 0), "");
        Image timerBar = ImageObj("Timer Bar", gameUI.transform, new Vector3(540, 1400, 0));
        Animator timerAnim = timerBar.gameObject.AddComponent<Animator>();
        timerAnim.clips.Add(new AnimationClip("FadeIn", 0.5f));
        timerAnim.clips.Add(new AnimationClip("FadeOut", 0.5f));
        // The timer drives this bar, which has FadeIn and FadeOut clips.
        timer.progressBar = timerBar;
        combo.comboProgressUIBars = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            // The bars sit at x = 140, 340, 540, 740 and 940, centred on 540, each starting empty
            // with fill 0.
            Image bar = ImageObj("Combo Bar " + (i + 1), gameUI.transform, new Vector3(140 + 200 * i, 1300, 0));
            bar.fillAmount = 0;
            combo.comboProgressUIBars[i] = bar;
        }
        Text comboText = TextObj("Combo Text", gameUI.transform, new Vector3(540, 1200, 0), "");
        ComboTextController comboTextController = comboText.gameObject.AddComponent<ComboTextController>();
        comboTextController.color1 = new Color(1f, 0.8f, 0.2f);
        comboTextController.color2 = new Color(1f, 0.4f, 0.1f);
        comboTextController.flipSpeed = 0.1f;
        // The combo text starts hidden.
        comboText.gameObject.SetActive(false);
        combo.comboText = comboText;
        ComboFeedbackColorManager feedback = ImageObj("Combo Feedback", gameUI.transform, new Vector3(540, 1250, 0)).gameObject.AddComponent<ComboFeedbackColorManager>();
        feedback.combo = combo;
        // Five colours, one per combo bar.
        feedback.levelColors = new[] { new Color(0.6f, 0.8f, 1f), new Color(0.5f, 1f, 0.5f), new Color(1f, 0.9f, 0.4f), new Color(1f, 0.6f, 0.3f), new Color(1f, 0.3f, 0.5f) };

        // Menus: stats, game over and the settings toggles.
        statsPanel = Panel("Stats", canvas.transform, "stats", false).gameObject;
        // Four stats texts start empty and are filled by StatsViewManager.
        StatsViewManager stats = statsPanel.AddComponent<StatsViewManager>();
        stats.personalBest = TextObj("Stats Personal Best", statsPanel.transform, new Vector3(540, 1400, 0), "");
        stats.gamesPlayed = TextObj("Stats Games Played", statsPanel.transform, new Vector3(540, 1300, 0), "");
        stats.averageScore = TextObj("Stats Average Score", statsPanel.transform, new Vector3(540, 1200, 0), "");
        stats.averageTimePerLevel = TextObj("Stats Average Time", statsPanel.transform, new Vector3(540, 1100, 0), "");
        GameOverPanelBehaviour gameOverPanel = gameOver.gameObject.AddComponent<GameOverPanelBehaviour>();
        gameOverPanel.captainNookText = TextObj("Captain Nook Text", gameOver.transform, new Vector3(540, 900, 0), "Captain Nook joins your next game!").gameObject;
        // The Captain Nook line starts hidden on the game over panel.
        gameOverPanel.captainNookText.SetActive(false);
        soundToggle = ToggleObj("Sound Toggle", mainMenu.transform, new Vector3(300, 300, 0));
        // Added after ToggleObj's own listener, so ManageBackground is called first on each
        // change.
        soundToggle.onValueChanged.AddListener(soundPlayer.SetSoundEnabled);
        soundPlayer.soundToggle = soundToggle;
        dataToggle = ToggleObj("Data Toggle", mainMenu.transform, new Vector3(780, 300, 0));
        dataToggle.onValueChanged.AddListener(analytics.SetAnalyticsState);
        analytics.dataToggle = dataToggle;

        // Onboarding: the slides and one slot button for each rotation.
        Transform slides = Go("Slides", onboardingUI.transform, new Vector3(540, 1400, 0)).transform;
        // The slide template holds one empty text.
        GameObject slide = Prefab("Slide");
        TextObj("Slide Text", slide.transform, Vector3.zero, "");
        onboarding.slideContainer = slides;
        onboarding.slideTemplate = slide;
        onboarding.cube = cube;
        for (int i = 0; i < 7; i++)
        {
            // Slot buttons sit at x = 140 + 130·i, from 140 to 920, at y = 400.
            GameObject slot = ImageObj("Slot" + i, onboardingUI.transform, new Vector3(140 + 130 * i, 400, 0)).gameObject;
            slots[i] = slot.AddComponent<CubeButtonBehaviour>();
            slots[i].rotateX = rotations[i].x;
            slots[i].rotateY = rotations[i].y;
        }

        // Title letters on the main menu spin when dragged.
        string[] letters = { "A", "B", "C", "D" };
        // Letters are placed in world units at x = -1.5, -0.5, 0.5 and 1.5, y = 4. Being under the
        // main menu, they are active only while it is.
        for (int i = 0; i < letters.Length; i++)
        {
            GameObject letter = Sprite3D("Letter " + letters[i], mainMenu.transform, new Vector3(-1.5f + i, 4f, 0), true);
            letter.tag = "MenuLetter";
            letter.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            // The collider, rigidbody and spin controller make the letters spin when dragged; the
            // controller uses this camera.
            letter.AddComponent<Rigidbody>().angularDrag = 1f;
            letter.AddComponent<ObjectSpinController>().objectCam = camera;
        }
    }

    static GameObject Go(string name, Transform parent, Vector3 localPosition)
    {
        GameObject g = new GameObject(name);
        // Passing false keeps the local values, so the position is relative to the parent. A null
        // parent makes a root object.
        g.transform.SetParent(parent, false);
        g.transform.localPosition = localPosition;
        return g;
    }

    // A template: kept under the inactive prefab root, it is a prefab.
    GameObject Prefab(string name)
    {
        return Go(name, prefabs, Vector3.zero);
    }

    static void Edge(string name, Transform parent, Vector3 at, Vector3 size, GameObject continuous, GameObject dashed)
    {
        GameObject edge = Go(name, parent, at);
        // Edges go on the "Frame" layer with a collider of the given size.
        edge.layer = LayerMask.NameToLayer("Frame");
        edge.AddComponent<BoxCollider>().size = size;
        BorderController border = edge.AddComponent<BorderController>();
        border.continuousLine = continuous;
        border.dashedLine = dashed;
    }

    static void ShapePiece(GameObject piece, string materialName)
    {
        // Each piece gets its own material, a 0.3 s ShapeEnter clip and the add and remove
        // behaviour.
        piece.AddComponent<Renderer>().sharedMaterial = new Material(materialName);
        piece.AddComponent<Animator>().clips.Add(new AnimationClip("ShapeEnter", 0.3f));
        piece.AddComponent<AddRemoveAnimationBehaviour>();
    }

    static GameObject Sprite3D(string name, Transform parent, Vector3 at, bool active)
    {
        GameObject g = Go(name, parent, at);
        // The material is named after the object: "Letter A" becomes "letter-a" and "Touch Marker"
        // becomes "touch-marker".
        g.AddComponent<Renderer>().sharedMaterial = new Material(name.ToLower().Replace(' ', '-'));
        g.SetActive(active);
        return g;
    }

    Image Panel(string name, Transform parent, string screenName, bool first)
    {
        Image panel = ImageObj(name, parent, Vector3.zero);
        AnalyticsSetScreenName screen = panel.gameObject.AddComponent<AnalyticsSetScreenName>();
        screen.screenName = screenName;
        // "Main Menu" gives screen class "MainMenu". The panel is active only when first is true.
        screen.screenClass = name.Replace(" ", "");
        screen.firstScreen = first;
        panel.gameObject.SetActive(first);
        return panel;
    }

    static Image ImageObj(string name, Transform parent, Vector3 at)
    {
        Image image = Go(name, parent, at).AddComponent<Image>();
        // The sprite is named after the object, so "Score Badge" shows as image=score-badge in
        // Show.
        image.sprite = new Sprite(name.ToLower().Replace(' ', '-'));
        return image;
    }

    static Text TextObj(string name, Transform parent, Vector3 at, string text)
    {
        Text t = Go(name, parent, at).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Toggle ToggleObj(string name, Transform parent, Vector3 at)
    {
        GameObject g = ImageObj(name, parent, at).gameObject;
        ToggleController controller = g.AddComponent<ToggleController>();
        // The Toggle is fetched, not added, once the ToggleController is on the object.
        Toggle toggle = g.GetComponent<Toggle>();
        // The scene serializes the controller's private toggle field.
        typeof(ToggleController).GetField("tog", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(controller, toggle);
        // Both settings start on, as saved in the scene.
        toggle.isOn = true;
        controller.offImage = ImageObj(name + " Off", g.transform, Vector3.zero);
        // Added after isOn is set and offImage is assigned, so setting the start value calls no
        // listener, and ManageBackground never runs before offImage exists.
        toggle.onValueChanged.AddListener(v => controller.ManageBackground());
        return toggle;
    }
}
