/*
 * Drives the game's scene through Play sessions with scripted commands such as waits, clicks and
 * taps, then checks on-screen text, component state and the log text each Do call returns. Helpers
 * read a label by object name, fold Euler angles into 0 to 360 so rotations compare equal across
 * full turns, and pick either the rotator matching the solution pivot or another active one.
 * AtFirstLevel builds a session already past onboarding and the intro, and TouchTests reuses it.
 * The shape-pool and scheduler tests call game classes directly to check draws without repeats and
 * phase lengths by difficulty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1 to 4 through the host's scene, and the rules of the game's classes they rest on.
public class StartTests
{
    /// <summary>
    /// Returns what the player sees on the named object, for comparing with expected strings.
    /// </summary>
    static string Text(string name)
    {
        return Play.Find(name).GetComponent<Text>().text;
    }

    static Vector3 Normalized(Vector3 v)
    {
        // C# % keeps the dividend's sign, so -90 % 360 is -90, plus 360 gives 270, and % 360
        // leaves 270, while 450 ends as 90; angles read back from a transform can differ from
        // stored ones by whole turns.
        return new Vector3((v.x % 360 + 360) % 360, (v.y % 360 + 360) % 360, (v.z % 360 + 360) % 360);
    }

    // The rotator a player would pick: the one whose rotation the solution shape shows.
    public static string SolutionRotator(Play p)
    {
        Vector3 shown = Normalized(Play.Find("Solution Pivot").transform.localEulerAngles);
        // First throws when no rotator matches the pivot's shown angles, so this also asserts that
        // the answer is on offer.
        return p.scene.levelManager.rotators.rotators.First(r => Normalized(r.rotation) == shown).name;
    }

    public static string WrongRotator(Play p)
    {
        string right = SolutionRotator(p);
        // Inactive rotators are skipped so the returned name can be tapped; First throws when the
        // right rotator is the only active one.
        return p.scene.levelManager.rotators.rotators.First(r => r.name != right && r.gameObject.activeInHierarchy).name;
    }

    // A returning player's new game, at level 1 with the solution turned.
    public static Play AtFirstLevel(int seed = 1, params (string, int)[] prefs)
    {
        // The onboarded flag skips the tutorial while keeping any prefs the caller passes.
        Play p = new Play(seed, false, prefs.Append(("PlayerOnboardedInitial", 1)).ToArray());
        // After the final 2.5 s wait the level accepts rotator taps, which the tests using this
        // helper rely on.
        p.Do("wait 0.5", "click play", "wait 1", "click continue", "wait 2.5");
        return p;
    }

    [Fact]
    public void LaunchRestoresSavedChoicesAndReportsAppOpenOnce()
    {
        // Seeded before launch, these prefs should show up as the label 7, the sound toggle off
        // and the data toggle on.
        using (Play p = new Play(1, false, ("PersonalBest", 7), ("SoundMute", 1), ("AnalyticsEnabled", 1)))
        {
            string shown = p.Do("wait 2.5");
            Assert.Equal("7", Text("Personal Best"));
            Assert.False(p.scene.soundToggle.isOn);
            Assert.True(p.scene.dataToggle.isOn);
            // Single over the split lines checks that app_open is reported exactly once during
            // launch, not merely present.
            Assert.Single(shown.Split('\n'), l => l == "analytics: app_open");
            Assert.Contains("analytics: screen main_menu MainMenu", shown);
            // With sound muted, these direct calls to the sound player must add no sound: line to
            // the next wait's log.
            p.scene.soundPlayer.Play("error");
            p.scene.soundPlayer.PlayComboBarLevel(1);
            Assert.DoesNotContain("sound:", p.Do("wait 0.1"));
        }
    }

    [Fact]
    public void FirstPlayRunsTheTutorialThenARealGame()
    {
        using (Play p = new Play())
        {
            p.Do("wait 0.5", "click play");
            // Expected texts come from the same resource the tutorial uses, so the check follows
            // edits to its slides.
            string[] slides = ((OnboardingScript)Resources.Load("Onboarding/Scripts/Initial")).slides;
            for (int i = 0; i < slides.Length; i++)
            {
                Assert.Equal(slides[i], Text("Slide Text"));
                p.Do("click slot" + i);
                // After each slot click but the last, the cube shows rotation i of the manager's
                // table; the last click ends the tutorial.
                if (i < slides.Length - 1) Assert.Equal(Normalized(p.scene.gameManager.rotations[i]), Normalized(Play.Find("Cube").transform.localEulerAngles));
            }
            // Finishing writes the onboarded flag, puts the game in its Level state and leaves no
            // slide clones.
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerOnboardedInitial"));
            Assert.Equal(GameManager.GameState.Level, p.scene.gameManager.gameState);
            Assert.DoesNotContain(Runtime.Objects, g => g.name == "Slide(Clone)");
        }
    }

    [Fact]
    public void NewGameShowsTheIntroThenStartsLevelOne()
    {
        using (Play p = new Play(1, false, ("PlayerOnboardedInitial", 1)))
        {
            p.Do("wait 0.5", "click play", "wait 1");
            Assert.Equal("0", Text("Score"));
            Assert.Equal("MATCH\nSHAPES", Text("Level Text"));
            Assert.NotNull(Play.Find("Match Animation(Clone)"));
            // Frame is looked up among all runtime objects and checked through activeSelf, as it
            // is inactive while the intro shows.
            Assert.False(Runtime.Objects.First(g => g.name == "Frame").activeSelf);

            p.Do("click continue", "wait 2.5");
            Assert.True(Play.Find("Frame").activeInHierarchy);
            GameObject task = Play.Find("Task Spawner").transform.GetChild(0).gameObject;
            GameObject solution = Play.Find("Solution Spawner").transform.GetChild(0).gameObject;
            // The first child of each spawner must share a clone name, meaning task and solution
            // show the same shape.
            Assert.Equal(task.name, solution.name);
            Assert.NotNull(SolutionRotator(p));
            Assert.Equal("IndicateUI", Play.Find("Vertex0").GetComponent<Animator>().state);
        }
    }

    [Fact]
    public void TheRightRotatorScoresAndTheWrongOneEndsTheGame()
    {
        using (Play p = AtFirstLevel())
        {
            string right = SolutionRotator(p);
            // 0.6 s covers the turn; the cube should then sit at the tapped rotator's angles.
            p.Do("tap " + right, "wait 0.6");
            Assert.Equal(Normalized(Play.Find(right).GetComponent<RotatorData>().rotation), Normalized(Play.Find("Cube").transform.localEulerAngles));
            p.Do("wait 2.5");
            // After 2.5 s more the score reads 1 and levelId has moved from 1 to 2.
            Assert.Equal("1", Text("Score"));
            Assert.Equal(2, p.scene.levelManager.levelId);

            // Any other active rotator is wrong and within 3 s must play the error sound, report
            // game_over and show the game-over UI.
            string shown = p.Do("tap " + WrongRotator(p), "wait 3");
            Assert.Contains("sound: error", shown);
            Assert.Contains("analytics: game_over", shown);
            Assert.True(p.scene.ui.gameOverUI.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void ScoreCountsUpToTheExactScoreAndBulges()
    {
        using (Play p = AtFirstLevel())
        {
            Text score = Play.Find("Score").GetComponent<Text>();
            // 50 ms after adding 1234 the label has not reached it and the font exceeds its
            // resting 14; by 2 s both have settled.
            p.scene.gameManager.AddScore(1234, 1);
            p.Do("wait 0.05");
            Assert.NotEqual("1234", score.text);
            Assert.True(score.fontSize > 14);
            p.Do("wait 2");
            Assert.Equal("1234", score.text);
            Assert.Equal(14, score.fontSize);
        }
    }

    [Fact]
    public void ShapeRotationsDoNotRepeatUntilTheSetIsRefilled()
    {
        using (Play p = new Play())
        {
            GameManager gm = p.scene.gameManager;
            ShapeDataObj voxel = gm.shapeDataObjects.Single(s => s.type == ShapeType.Voxel);
            // Seven High draws of Voxel give rotation ids 0 to 6 once each, emptying that shape's
            // pool.
            List<int> drawn = Enumerable.Range(0, 7).Select(i => gm.GetShape(ShapeType.Voxel, Difficulty.High).rotationId).ToList();
            Assert.Equal(Enumerable.Range(0, 7), drawn.OrderBy(r => r));
            Assert.Empty(voxel.availableRotations);
            // The eighth draw refills the pool and takes its id out, leaving 6 of 7, and the
            // rotation matches the manager's table at that id.
            Shape again = gm.GetShape(ShapeType.Voxel, Difficulty.High);
            Assert.Equal(6, voxel.availableRotations.Count);
            Assert.DoesNotContain(again.rotationId, voxel.availableRotations);
            Assert.Equal(gm.rotations[again.rotationId], again.rotation);
            // GetShape returns null for Voxel at Medium.
            Assert.Null(gm.GetShape(ShapeType.Voxel, Difficulty.Medium));
        }
    }

    [Fact]
    public void SchedulerPhaseLengthsAndShapeFamiliesFollowDifficulty()
    {
        using (Play p = new Play())
        {
            p.Do("wait 0.1");
            LevelTypeChangeScheduler scheduler = p.scene.gameManager.GetComponent<LevelTypeChangeScheduler>();
            HashSet<int> lengths = new HashSet<int>();
            Dictionary<Difficulty, HashSet<ShapeType>> families = new Dictionary<Difficulty, HashSet<ShapeType>>();
            foreach (Difficulty d in new[] { Difficulty.Low, Difficulty.Medium, Difficulty.High })
            {
                families[d] = new HashSet<ShapeType>();
                // Init before each of 200 rounds per difficulty samples the random choices often
                // enough to see every length and family.
                for (int i = 0; i < 200; i++)
                {
                    scheduler.Init();
                    scheduler.ScheduleLevelChange(LevelType.Match, d);
                    lengths.Add(scheduler.levelsUntilChange);
                    families[d].Add(scheduler.nextShapeType);
                }
            }
            // Enumerable.Range(8, 6) is 8 to 13: after Init, Match phases last that many levels at
            // any difficulty.
            Assert.Equal(Enumerable.Range(8, 6), lengths.OrderBy(l => l));
            Assert.Equal(new[] { ShapeType.Classic }, families[Difficulty.Low]);
            Assert.Equal(new[] { ShapeType.Classic, ShapeType.Symmetrical, ShapeType.Worm }, families[Difficulty.Medium].OrderBy(t => t));
            Assert.Contains(ShapeType.Voxel, families[Difficulty.High]);

            // No Init runs between these calls: Join forces the Join shape, MatchFast lasts 3 to 5
            // levels, and a Match right after is expected to last exactly 3.
            scheduler.ScheduleLevelChange(LevelType.Join, Difficulty.Low);
            Assert.Equal(ShapeType.Join, scheduler.nextShapeType);
            scheduler.ScheduleLevelChange(LevelType.MatchFast, Difficulty.Low);
            Assert.InRange(scheduler.levelsUntilChange, 3, 5);
            scheduler.ScheduleLevelChange(LevelType.Match, Difficulty.Low);
            Assert.Equal(3, scheduler.levelsUntilChange);
        }
    }
}
