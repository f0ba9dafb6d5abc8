/*
 * Plays levels through Play's command lines, answering with the solution or a wrong rotator after
 * a set thinking time. The tests then check the timer, combo, rewards, boosters, phases and saved
 * results by printed sounds and analytics, by the texts and images of active objects, and by the
 * controllers' state. Some tests call the controllers directly to check their rules. Disposing
 * each Play fails the test if any script exception was reported.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using B = Booster.BoosterType;

// Jobs 5 to 11 through the host's scene, and the rules of the classes they rest on.
public class PlayTests
{
    /// <summary>
    /// This throws when no active object has the name, since Play.Find uses First.
    /// </summary>
    static Text T(string name)
    {
        return Play.Find(name).GetComponent<Text>();
    }

    /// <summary>
    /// Unlike Play.Find, this gives false instead of throwing when nothing active has the name.
    /// </summary>
    static bool Shown(string name)
    {
        return Runtime.Objects.Any(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>
    /// Only whole lines equal to the given part are counted, so "sound: combo-5 pitch 1.05" does
    /// not count toward "sound: combo-5".
    /// </summary>
    static int Count(string s, string part)
    {
        return s.Split('\n').Count(l => l == part);
    }

    // Taps after think seconds (a fast answer at 1.7, slow at 2.5), then waits as the frame turns.
    static string Answer(Play p, bool right, float think = 2.5f)
    {
        p.Do("wait " + think);
        return p.Do("tap " + (right ? StartTests.SolutionRotator(p) : StartTests.WrongRotator(p)), "wait 1.3");
    }

    static BoosterController Boosters(Play p)
    {
        return p.scene.gameManager.GetComponent<BoosterController>();
    }

    // Activates a booster as a reward does, and taps the announcement away.
    static void Reward(Play p, B type, int charge)
    {
        Boosters(p).ActivateBooster(Boosters(p).GetBooster(type), charge);
        p.Do("click reward", "wait 1");
    }

    static string Row(Play p)
    {
        // Each row entry is the first child's sprite name followed by the second child's text,
        // joined by spaces, such as "nooked1 hints2". An empty container gives "".
        return string.Join(" ", p.scene.ui.boosterUIContainer.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Image>().sprite.name + t.GetChild(1).GetComponent<Text>().text));
    }

    static Play AtLevel6(int seed = 1, params (string, int)[] prefs)
    {
        Play p = StartTests.AtFirstLevel(seed, prefs);
        // Five right answers at the slow pace lead from level 1 to level 6, and no countdown sound
        // is heard on the way.
        for (int i = 0; i < 5; i++) Assert.DoesNotContain("sound: timer", Answer(p, true));
        p.Do("wait 1");
        return p;
    }

    // Plays the Match phase through, to the next phase's intro.
    static Play ToNextPhase(int seed, params (string, int)[] prefs)
    {
        Play p = StartTests.AtFirstLevel(seed, prefs);
        // Answers right at 1.5 s until either a level type intro or a tutorial slide is shown. A
        // phase with onboarding shows Slide Text first.
        for (p.Do("wait 1"); !Shown("Level Type Text") && !Shown("Slide Text"); p.Do("wait 1")) Answer(p, true, 1.5f);
        return p;
    }

    [Fact]
    public void FromLevelSixTheCountdownRunsAndLosesAtZero()
    {
        using (Play p = AtLevel6())
        {
            Assert.Equal(6, p.scene.levelManager.levelId);
            string s = p.Do("wait 3.2");
            // Some 3 s into level 6 the timer bar has faded in, the text starts at 04: and the
            // fill is still above 0.9.
            Assert.Equal("FadeIn", Play.Find("Timer Bar").GetComponent<Animator>().state);
            Assert.StartsWith("04:", T("Timer Text").text);
            Assert.InRange(Play.Find("Timer Bar").GetComponent<Image>().fillAmount, 0.9f, 1f);
            s += p.Do("wait 5.6");
            // The count covers both waits, 8.8 s in all: five timer ticks, then the error and game
            // over.
            Assert.Equal(5, Count(s, "sound: timer"));
            Assert.Contains("sound: error", s);
            Assert.True(Shown("Game Over"));
        }
    }

    [Fact]
    public void FastAnswersRaiseTheComboAndASlowOneResetsIt()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            // The first answer at 2.5 s is slow, so the combo starts only with the next one, at
            // 1.7 s.
            Answer(p, true);
            string s = Answer(p, true, 1.7f);
            Assert.Contains("sound: combo-1", s);
            Assert.Equal("x2", T("Combo Text").text);
            Color c = T("Combo Text").color;
            p.Do("wait 0.1");
            Assert.NotEqual(c, T("Combo Text").color);
            // The first stage has three levels (see the sizes below), so one level fills a third
            // of bar 1.
            Assert.Equal(1 / 3f, Play.Find("Combo Bar 1").GetComponent<Image>().fillAmount, 3);
            ComboFeedbackColorManager feedback = Play.Find("Combo Feedback").GetComponent<ComboFeedbackColorManager>();
            Assert.Equal(feedback.levelColors[0], feedback.GetComponent<Image>().color);
            for (int i = 0; i < 5; i++)
            {
                // After six fast answers, three levels fill stage 0 and three more go into stage 1
                // of size 4, which makes 3 of 4, or 0.75. A full bar's reward is clicked away.
                s = Answer(p, true, 1.7f);
                if (Shown("Reward Announcer")) p.Do("click reward", "wait 0.4");
            }
            Assert.Contains("sound: combo-5 pitch 1.05", s);
            Assert.Equal(feedback.levelColors[1], feedback.GetComponent<Image>().color);
            Assert.Equal(0.75f, Play.Find("Combo Bar 2").GetComponent<Image>().fillAmount, 3);
            // A slow answer resets the multiplier to 1 and empties the first bar.
            Answer(p, true);
            ComboController combo = p.scene.gameManager.GetComponent<ComboController>();
            Assert.Equal(1, combo.multiplier);
            Assert.Equal(0, combo.comboProgressUIBars[0].fillAmount);
            // A destroyed feedback image no longer follows the stages.
            Object.Destroy(feedback.gameObject);
            p.Do("wait 0.1");
            // LevelUp must not fail on the destroyed image, since any reported exception fails the
            // test when the Play is disposed.
            combo.LevelUp();
        }
    }

    [Fact]
    public void AFullComboBarAnnouncesARewardAndPointsAddToTheScore()
    {
        using (Play p = StartTests.AtFirstLevel(3))
        {
            Answer(p, true);
            // With seed 3, the three fast answers fill stage 0's three levels, which announces a
            // points reward.
            Answer(p, true, 1.7f);
            Answer(p, true, 1.7f);
            string s = Answer(p, true, 1.7f);
            Assert.Contains("sound: reward", s);
            Assert.Equal("Points up!", T("Reward Name").text);
            Assert.Equal("+5", T("Reward Charge").text);
            Assert.Equal("Tap to get points", T("Reward Confirm").text);
            Assert.Equal("points-big", Play.Find("Reward Icon").GetComponent<Image>().sprite.name);
            // Six confetti pieces are spread away from the origin, fade within 0.7 s and are gone
            // by 1.2 s.
            GameObject[] confetti = Runtime.Objects.Where(g => g.name == "Confetti Piece(Clone)").ToArray();
            Assert.Equal(6, confetti.Length);
            Assert.All(confetti, g => Assert.NotEqual(Vector3.zero, g.transform.localPosition));
            p.Do("wait 0.7");
            Assert.All(confetti, g => Assert.True(g.GetComponent<Image>().color.a < 1));
            p.Do("wait 0.5");
            Assert.False(Shown("Confetti(Clone)"));
            Assert.Equal("7", T("Score").text);
            p.Do("click reward", "wait 2");
            // The +5 is added only once the reward is claimed, 7 becoming 12. The four answered
            // levels leave the game at level 5.
            Assert.Equal("12", T("Score").text);
            Assert.False(Shown("Reward Announcer"));
            Assert.Equal(5, p.scene.levelManager.levelId);
        }
    }

    [Fact]
    public void BoostersChangeTheLevelsAndLeaveTheRowWhenEmpty()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            Reward(p, B.NookedUp, 1);
            Reward(p, B.LessOptions, 2);
            // The row lists boosters in the order they were activated.
            Assert.Equal("nooked1 hints2", Row(p));
            Answer(p, true);
            // One answer uses up NookedUp's single charge and one of the two hints.
            Assert.Equal("hints1", Row(p));
            p.Do("wait 2");
            Assert.Equal("5", T("Score").text);
            RotatorData[] shown = p.scene.levelManager.rotators.rotators.Where(r => r.gameObject.activeInHierarchy).ToArray();
            // LessOptions leaves two rotators shown, one of which is the solution.
            Assert.Equal(2, shown.Length);
            Assert.Contains(shown, r => r.name == StartTests.SolutionRotator(p));
            Answer(p, true);
            p.Do("wait 0.6");
            Assert.Equal("", Row(p));
            Reward(p, B.Timestop, 4);
            // Timestop's four charges last through three more levels, to level 6, where 9 s pass
            // with no tick or error. The answer at 0 s spends the last charge, after which the
            // countdown sounds again.
            for (int i = 0; i < 3; i++) Answer(p, true);
            p.Do("wait 1");
            Assert.Equal(6, p.scene.levelManager.levelId);
            string s = p.Do("wait 9");
            Assert.DoesNotContain("sound: timer", s);
            Assert.DoesNotContain("sound: error", s);
            Assert.Equal("time1", Row(p));
            Answer(p, true, 0);
            Assert.Equal("", Row(p));
            Assert.Contains("sound: timer", p.Do("wait 5"));
        }
    }

    [Fact]
    public void AfterTheMatchPhaseComeMatchFastInTheDarkOrJoinAfterItsTutorial()
    {
        using (Play p = ToNextPhase(MatchFastSeed))
        {
            Assert.Equal("MATCH FAST", T("Level Text").text);
            p.Do("click continue", "wait 1");
            EnterTheDarkMode dark = p.scene.gameManager.GetComponent<EnterTheDarkMode>();
            // The match fast phase turns the camera and frame dark and hides the light decoration.
            Assert.Equal(dark.darkBgColor, p.scene.camera.backgroundColor);
            Assert.Equal(dark.darkFrameColor, dark.frameBorderMaterial.color);
            Assert.False(Shown("Light Decoration"));
            string score = T("Score").text;
            Answer(p, true, 1);
            Assert.NotEqual("", T("Timer Text").text);
            Answer(p, true, 1.3f);
            string s = Answer(p, true, 1.3f);
            // Three quick answers here leave the score unchanged and end in a reward, after which
            // the light colors return within 0.5 s.
            Assert.Equal(score, T("Score").text);
            Assert.Contains("sound: reward", s);
            p.Do("wait 0.5");
            Assert.Equal(dark.lightBgColor, p.scene.camera.backgroundColor);
            Assert.True(Shown("Light Decoration"));
            p.Do("click reward", "wait 1");
            Assert.Equal("MATCH\nSHAPES", T("Level Text").text);
        }
        using (Play p = ToNextPhase(JoinSeed))
        {
            OnboardingScript join = (OnboardingScript)Resources.Load("Onboarding/Scripts/JoinShapes");
            for (int i = 0; i < join.slides.Length; i++)
            {
                // Each slide's text matches the onboarding script in order, and clicking the slot
                // with its index moves on.
                Assert.Equal(join.slides[i], T("Slide Text").text);
                p.Do("click slot" + i);
            }
            // Finishing the slides saves the onboarding flag, then shows the join intro and its
            // animation.
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerOnboardedJoinShapes"));
            Assert.Equal("JOIN\nSHAPES", T("Level Text").text);
            Assert.True(Shown("Join Animation(Clone)"));
            p.Do("click continue", "wait 2");
            Assert.Equal(Vector3.zero, Play.Find("Cube").transform.localEulerAngles);
            Assert.EndsWith("-task", Play.Find("Task Spawner").GetComponentInChildren<Renderer>().sharedMaterial.name);
            Assert.EndsWith("-solution", Play.Find("Solution Spawner").GetComponentInChildren<Renderer>().sharedMaterial.name);
            Answer(p, true);
            Assert.Equal("9", T("Score").text);
        }
    }

    [Fact]
    public void ALostGameIsSavedAndANewBestBringsCaptainNookNextGame()
    {
        using (Play p = StartTests.AtFirstLevel(1, ("PersonalBest", 1), ("GamesPlayed", 3), ("LifetimeScore", 10)))
        {
            Answer(p, true);
            // The prefs give a best of 1, so a score of 1 keeps the plain badge and 2 brings the
            // best badge and particles.
            Assert.Equal("score-badge", Play.Find("Score Badge").GetComponent<Image>().sprite.name);
            Answer(p, true);
            Assert.Equal("score-badge-best", Play.Find("Score Badge").GetComponent<Image>().sprite.name);
            Assert.True(p.scene.gameManager.particles.isPlaying);
            string s = Answer(p, false) + p.Do("wait 2");
            Assert.Contains("analytics: game_over score=2 ", s);
            Assert.Contains(" levels_completed=3 ", s);
            Assert.True(Shown("Captain Nook Text"));
            // The saved totals grow from the prefs: games 3+1=4 and lifetime score 10+2=12, with
            // the new best of 2.
            Assert.Equal((2, 4, 12, 3), (PlayerPrefs.GetInt("PersonalBest"), PlayerPrefs.GetInt("GamesPlayed"), PlayerPrefs.GetInt("LifetimeScore"), PlayerPrefs.GetInt("TotalCompletedLevels")));
            Assert.InRange(PlayerPrefs.GetFloat("TotalCompletedLevelTime"), 5, 9);
            Assert.Equal(1, PlayerPrefs.GetInt("CaptainNook"));
            // The saved CaptainNook flag gives one booster at the next play and is then cleared.
            s = p.Do("click play", "wait 1");
            Assert.Contains("sound: reward", s);
            Assert.Equal(0, PlayerPrefs.GetInt("CaptainNook"));
            Assert.Single(Boosters(p).activeBoosters);
            // A destroyed badge no longer follows the best.
            Image badge = Play.Find("Score Badge").GetComponent<Image>();
            Object.Destroy(badge.gameObject);
            p.Do("wait 0.1");
            p.scene.gameManager.AddScore(5);
            // The new game's badge reads score-badge, and AddScore(5) passes the best of 2 but
            // leaves the destroyed image unchanged.
            Assert.Equal("score-badge", badge.sprite.name);
        }
    }

    [Fact]
    public void PauseHoldsTheTimerAndResumeGoesOnWhereItStopped()
    {
        using (Play p = AtLevel6())
        {
            p.Do("wait 3");
            Text timer = p.scene.gameManager.GetComponent<TimerController>().timerText;
            // Each of the three ways to pause opens the pause menu and holds the timer text for 3
            // s, and resume returns to the level.
            foreach (string pause in new[] { "click pause", "focus false", "app-pause false" })
            {
                string before = timer.text;
                p.Do(pause, "wait 3");
                Assert.True(Shown("Pause Menu"));
                Assert.Equal(before, timer.text);
                p.Do("click resume");
                Assert.Equal(LevelManager.LevelState.Level, p.scene.levelManager.levelState);
            }
            p.Do("wait 0.5");
            Assert.StartsWith("04:", timer.text);
            Answer(p, false, 0);
            p.Do("wait 2");
            // Levels 1 to 5 take about 12 s, level 6 about 4 s played and 9 s paused.
            Assert.InRange(PlayerPrefs.GetFloat("TotalCompletedLevelTime"), 15, 17);
        }
    }

    [Fact]
    public void ComboStagesFillInTurnUpToTheMaximum()
    {
        using (Play p = new Play())
        {
            p.Do("wait 0.1");
            ComboController c = p.scene.gameManager.GetComponent<ComboController>();
            // Stage sizes are 3, 4, 6, 8 and 10 levels, 31 LevelUps in all. Each LevelUp fills the
            // current stage before the next one begins.
            int[] sizes = { 3, 4, 6, 8, 10 };
            for (int stage = 0; stage < 5; stage++)
            {
                for (int level = 1; level <= sizes[stage]; level++)
                {
                    Assert.False(c.maximumLevelReached);
                    c.LevelUp();
                    Assert.Equal((stage, level), (c.comboLevelStage, c.GetCurrentComboBar().level));
                }
            }
            Assert.True(c.maximumLevelReached);
            // LevelUp at the maximum leaves stage 4 at level 10.
            c.LevelUp();
            Assert.Equal((4, 10, 33), (c.comboLevelStage, c.GetCurrentComboBar().level, c.multiplier));
            c.ResetLevel();
            Assert.Equal((0, 0, 1, false), (c.comboLevelStage, c.GetCurrentComboBar().level, c.multiplier, c.maximumLevelReached));
        }
    }

    [Fact]
    public void BoosterChargesAddOrReplaceByTypeAndAnEmptyOneStops()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            BoosterController b = Boosters(p);
            foreach (B t in System.Enum.GetValues(typeof(B)))
            {
                Booster x = b.GetBooster(t);
                b.ActivateBooster(x, 2);
                b.ActivateBooster(x, 3);
                // Life, Timestop and Luck add the new charge to the old one (2 then 3 gives 5),
                // while every other type takes the new charge (3). Either way, each type appears
                // once in the active list.
                Assert.Equal(t == B.Life || t == B.Timestop || t == B.Luck ? 5 : 3, x.charge);
                Assert.Single(b.activeBoosters, x);
            }
            Booster luck = b.GetBooster(B.Luck);
            // From 5 charges, taking 4 leaves 1 and the booster stays active; taking the last one
            // deactivates it and removes it from the list.
            b.ChargeDown(luck, 4);
            Assert.True(luck.active);
            b.ChargeDown(luck, 1);
            Assert.False(luck.active);
            Assert.DoesNotContain(luck, b.activeBoosters);
            b.ActivateBooster(b.GetBooster(B.Life));
            Assert.Equal(b.activeBoosters.Distinct(), b.activeBoosters);
        }
    }

    [Fact]
    public void APoolOffersOnlyTypesWithAPositiveCharge()
    {
        var pool = new AchievementPools.AchievementPool { Life = 2, Luck = 0, Timestop = -1, NookedUp = 4 };
        // Only types with a charge above zero are offered: a zero or negative charge excludes the
        // type.
        Assert.Equal(new[] { B.Life, B.NookedUp }, pool.ValidBoosterTypes());
        // Over 50 draws, exactly the two valid types come up.
        Assert.Equal(new[] { B.Life, B.NookedUp }, Enumerable.Range(0, 50).Select(i => pool.GetRandomBoosterType()).Distinct().OrderBy(t => t));
    }

    [Fact]
    public void LossesGoToMatchFastThenLifeThenLuckOnceALevelThenGameOver()
    {
        using (Play p = ToNextPhase(MatchFastSeed))
        {
            p.Do("click continue", "wait 1.1");
            Reward(p, B.Life, 1);
            // A time-out in match fast ends with the error and leads back to match shapes, without
            // a game over and keeping the Life.
            Assert.Contains("sound: error", p.Do("wait 3"));
            Assert.Equal("MATCH\nSHAPES", T("Level Text").text);
            p.Do("click continue", "wait 1");
            Reward(p, B.Luck, 2);
            Assert.Equal("life1 luck2", Row(p));
            Answer(p, false);
            // The first wrong answer spends the Life.
            Assert.Equal("luck2", Row(p));
            p.Do("wait 1");
            Answer(p, false);
            p.Do("wait 3");
            Assert.True(Shown("Game Over"));
            // The second wrong answer spends one Luck charge; with this seed its re-draw misses,
            // so the game is over.
            Assert.Equal(1, Boosters(p).GetBooster(B.Luck).charge);
        }
    }

    // Seeds whose first Match phase is followed by MatchFast (where a Luck re-draw misses), and by Join.
    const int MatchFastSeed = 2, JoinSeed = 1;
}
