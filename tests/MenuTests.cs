/*
 * Drives the host's scene with command lines through Play. Each test checks what the scene holds,
 * what PlayerPrefs saved and what was printed, and disposing the Play fails the test if any script
 * exception was reported.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 12 to 15 through the host's scene, and the rules of the stats and analytics they rest on.
public class MenuTests
{
    /// <summary>
    /// Play.Find takes only an object that is active in the hierarchy, so a hidden label makes this
    /// throw instead of returning its text.
    /// </summary>
    static string Text(string name)
    {
        return Play.Find(name).GetComponent<Text>().text;
    }

    static string[] Stats()
    {
        return new[] { Text("Stats Personal Best"), Text("Stats Games Played"), Text("Stats Average Score"), Text("Stats Average Time") };
    }

    [Fact]
    public void MenuReturnsToTheMainMenuAndStatsShowEarlierGames()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            Assert.False(p.scene.ui.highscoreTexts[0].gameObject.activeSelf);
            p.Do("click pause", "click menu", "click stats");
            Assert.True(p.scene.ui.mainMenu.gameObject.activeInHierarchy);
            // Before any finished game every stat reads zero, and the time carries an s suffix.
            Assert.Equal(new[] { "0", "0", "0", "0s" }, Stats());
            p.Do("click close-stats", "click play", "wait 1", "click continue", "wait 2.5");
            p.Do("tap " + StartTests.SolutionRotator(p), "wait 3.5");
            p.Do("tap " + StartTests.WrongRotator(p), "wait 3", "click menu", "click stats");
            Assert.True(p.scene.ui.mainMenu.gameObject.activeInHierarchy);
            Assert.False(p.scene.ui.gameOverUI.gameObject.activeInHierarchy);
            Assert.Equal(2, PlayerPrefs.GetInt("TotalCompletedLevels"));
            // The average time is the saved total divided by the two completed levels, formatted
            // with at most one decimal: a total of 7.25 gives 3.625, shown as 3.6s.
            string time = (PlayerPrefs.GetFloat("TotalCompletedLevelTime") / 2).ToString("0.#") + "s";
            Assert.Equal(new[] { "1", "1", "1", time }, Stats());
            Assert.Equal("1", Text("Personal Best"));
            // A later game in the same session adds to the saved totals.
            float before = PlayerPrefs.GetFloat("TotalCompletedLevelTime");
            p.Do("click close-stats", "click play", "wait 1", "click continue", "wait 2.5");
            p.Do("tap " + StartTests.WrongRotator(p), "wait 3");
            Assert.Equal(3, PlayerPrefs.GetInt("TotalCompletedLevels"));
            Assert.True(PlayerPrefs.GetFloat("TotalCompletedLevelTime") > before);
            // A destroyed label no longer follows the best.
            GameObject label = p.scene.ui.highscoreTexts[0].gameObject;
            p.Do("click reset");
            // Destroy takes effect at a frame's end, so the short wait lets it happen before
            // AddScore. The label was hidden by the reset and must stay hidden, with no exception
            // reported.
            Object.Destroy(label);
            p.Do("wait 0.1");
            p.scene.gameManager.AddScore(5);
            Assert.False(label.activeSelf);
        }
    }

    [Fact]
    public void ResetDeletesSavedValuesAndTheNextPlayStartsTheTutorial()
    {
        // These prefs are those of a returning player who had muted sound and turned analytics
        // off.
        using (Play p = new Play(1, false, ("PlayerOnboardedInitial", 1), ("PersonalBest", 5), ("GamesPlayed", 2), ("SoundMute", 1), ("AnalyticsEnabled", 0)))
        {
            Assert.Contains("analytics: game_data_reset", p.Do("wait 1.5", "click reset"));
            Assert.False(p.scene.ui.highscoreTexts[0].gameObject.activeSelf);
            Assert.Equal("0", p.scene.ui.highscoreTexts[1].text);
            Assert.True(p.scene.soundToggle.isOn && p.scene.dataToggle.isOn);
            // A default of -1 tells a deleted key apart from a saved zero.
            Assert.Equal(-1, PlayerPrefs.GetInt("GamesPlayed", -1));
            p.Do("click play");
            Assert.Equal(GameManager.GameState.Onboarding, p.scene.gameManager.gameState);
        }
    }

    [Fact]
    public void SoundToggleMutesBothSourcesIsSavedAndReported()
    {
        using (Play p = new Play(1, false, ("PlayerOnboardedInitial", 1)))
        {
            // Sound is on at start, so the first click mutes it and reports state 0.
            Assert.Contains("analytics: sound_state_changed state=0", p.Do("wait 1.5", "click sound"));
            Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
            Assert.True(Play.Find("Sound Toggle Off").GetComponent<Image>().enabled);
            p.scene.soundPlayer.PlayComboBarLevel(1);
            // While muted, neither the direct combo sound nor any sound from the game's first
            // seconds is printed.
            Assert.DoesNotContain("sound:", p.Do("click play", "wait 1", "click continue", "wait 3"));

            p.Do("click pause", "click menu");
            Assert.Contains("analytics: sound_state_changed state=1", p.Do("click sound"));
            Assert.Equal(0, PlayerPrefs.GetInt("SoundMute"));
            // After unmuting, the image under the toggle's first child, which was shown while
            // muted, is disabled.
            Assert.False(Play.Find("Sound Toggle").transform.GetChild(0).GetComponent<Image>().enabled);
            p.scene.soundPlayer.PlayComboBarLevel(1);
            Assert.Contains("sound: combo-1", p.Do("wait 0.1"));
        }
    }

    [Fact]
    public void DataToggleTurnsCollectionOffAndOnAndQueuedEventsGoOut()
    {
        using (Play p = new Play(1, false, ("PlayerOnboardedInitial", 1)))
        {
            // app_open is not sent in the first frames, but it is out by 1.5 s.
            Assert.DoesNotContain("app_open", p.Do("wait 0.02"));
            Assert.Contains("analytics: app_open", p.Do("wait 1.5"));
            // Turning data off prints nothing, not even its own state event, and the stats screen
            // is then not reported.
            Assert.Equal("", p.Do("click data", "click stats", "click close-stats"));
            Assert.Equal(0, PlayerPrefs.GetInt("AnalyticsEnabled"));
            Assert.Contains("analytics: analytics_state_changed state=1", p.Do("click data"));
            Assert.Equal(1, PlayerPrefs.GetInt("AnalyticsEnabled"));
            Assert.Contains("analytics: screen stats Stats", p.Do("click stats"));
        }
        // A saved opt-out also turns Firebase collection off in Play's setup, so nothing is
        // reported from the start and the toggle starts off.
        using (Play p = new Play(1, false, ("AnalyticsEnabled", 0)))
        {
            Assert.DoesNotContain("analytics:", p.Do("wait 1.5", "click stats"));
            Assert.False(p.scene.dataToggle.isOn);
        }
    }

    [Fact]
    public void AnalyticsDropsEventsWhileDisabledAndParameterEventsBeforeReady()
    {
        using (Play p = new Play())
        {
            AnalyticsEventManager analytics = p.scene.analytics;
            // Switching the state from code prints no state event, unlike the toggle click.
            analytics.SetAnalyticsState(false);
            analytics.Dispatch("while_off");
            analytics.SetAnalyticsState(true);
            analytics.Dispatch("early_plain");
            analytics.Dispatch("early_params", new[] { new Parameter("k", 1L) });
            // By 2.5 s, the plain event queued while analytics was enabled goes out. The event
            // sent while it was off and the one with parameters sent before ready are both
            // dropped.
            string shown = p.Do("wait 2.5");
            Assert.Contains("analytics: early_plain", shown);
            Assert.DoesNotContain("while_off", shown);
            Assert.DoesNotContain("early_params", shown);
            Assert.DoesNotContain("state=", shown);
        }
    }
}
