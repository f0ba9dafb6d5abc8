/*
 * Drives the game's scene through Play sessions to check input and presentation: Space saving
 * screenshots, drag spinning of the letters, the tap marker, dashed back edges, the slideshow, and
 * small behaviours such as pop-up cards and objects destroyed below a height. Any searches every
 * runtime object by name, Line reads which line prefab an edge draws, and Angles reads local Euler
 * angles. Tests needing a running level start from StartTests.AtFirstLevel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 17 to 22 through the host's scene, and the rules they rest on.
public class TouchTests
{
    static GameObject Any(string name)
    {
        return Runtime.Objects.First(g => g.name == name);
    }

    static string Line(string edge)
    {
        // An edge's first child is the drawn line, and its clone name tells continuous from
        // dashed.
        return Play.Find(edge).transform.GetChild(0).name;
    }

    static Vector3 Angles(string name)
    {
        return Play.Find(name).transform.localEulerAngles;
    }

    [Fact]
    public void SpaceSavesScreenshotsWithRisingIds()
    {
        // Screenshots land under the working directory, so it moves into a fresh temp directory
        // and is restored and deleted in finally even when an assert fails.
        string before = Environment.CurrentDirectory;
        string dir = Directory.CreateTempSubdirectory().FullName;
        Environment.CurrentDirectory = dir;
        try
        {
            using (Play p = new Play())
            {
                // Key A between the Spaces must save nothing, leaving exactly ids 0 and 1.
                p.Do("wait 0.1", "key Space", "key A", "key Space");
            }
            Assert.Equal(new[] { "screenshot_game_0.png", "screenshot_game_1.png" }, Directory.GetFiles(Path.Combine(dir, "Screenshots")).Select(Path.GetFileName).OrderBy(f => f));
        }
        finally
        {
            Environment.CurrentDirectory = before;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void DraggedLetterSpinsAboutUpUntilItSlows()
    {
        using (Play p = new Play())
        {
            ObjectSpinController letter = Play.Find("Letter A").GetComponent<ObjectSpinController>();
            // A 1000-unit drag spins Letter A about its up axis only: half a second later x and z
            // are 0 and y lies between 300 and 359.
            p.Do("wait 0.1", "drag Letter A 1000", "wait 0.5");
            Vector3 turned = Angles("Letter A");
            Assert.True(letter.isRotating);
            Assert.Equal(0, turned.x);
            Assert.Equal(0, turned.z);
            Assert.InRange(turned.y, 300, 359);
            p.Do("wait 1");
            Assert.True(letter.isRotating);
            // Still spinning a second later with y further down, and stopped after 2 more.
            Assert.True(Angles("Letter A").y < turned.y);
            p.Do("wait 2");
            Assert.False(letter.isRotating);
        }
    }

    [Fact]
    public void OnlyTheLetterADragStartsOnTurns()
    {
        using (Play p = new Play())
        {
            // Letter B turns when dragged, while letters A, C and D stay at zero and do not
            // rotate, the Sound Toggle drag included.
            p.Do("wait 0.1", "drag Letter B 1000", "drag Sound Toggle 1000", "wait 0.5");
            Assert.NotEqual(Vector3.zero, Angles("Letter B"));
            foreach (string name in new[] { "Letter A", "Letter C", "Letter D" })
            {
                Assert.Equal(Vector3.zero, Angles(name));
                Assert.False(Play.Find(name).GetComponent<ObjectSpinController>().isRotating);
            }
        }
    }

    [Fact]
    public void TapOnAnObjectFlashesTheMarkerFiveUnitsOut()
    {
        using (Play p = new Play())
        {
            GameObject marker = Any("Touch Marker");
            p.Do("wait 0.1", "tap Letter A");
            Assert.True(marker.activeInHierarchy);
            Vector3 letter = Play.Find("Letter A").transform.position;
            // The marker sits at the tapped object's x and y with z set to -5 and hides within 0.1
            // s; a tap at 5,5 does not show it.
            Assert.Equal(new Vector3(letter.x, letter.y, -5), marker.transform.position);
            p.Do("wait 0.1");
            Assert.False(marker.activeSelf);
            p.Do("tap 5 5", "wait 0.02");
            Assert.False(marker.activeSelf);
        }
    }

    [Fact]
    public void EdgesTurnedToTheBackAreDashed()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            // At level 1 the top front edge is continuous and the top back dashed; Rotator4 turns
            // the cube to (0,180,0), swapping them, while the left edge stays continuous.
            Assert.Equal("Continuous Line(Clone)", Line("Edge Top Front"));
            Assert.Equal("Dashed Line(Clone)", Line("Edge Top Back"));
            p.Do("tap Rotator4", "wait 0.6");
            Assert.Equal(new Vector3(0, 180, 0), Angles("Cube"));
            Assert.Equal("Dashed Line(Clone)", Line("Edge Top Front"));
            Assert.Equal("Continuous Line(Clone)", Line("Edge Top Back"));
            Assert.Equal("Continuous Line(Clone)", Line("Edge Left"));
        }
    }

    [Fact]
    public void SlideShowShowsWormsWithTheCubeTurnedToTheFirstRotation()
    {
        using (Play p = new Play(1, true, ("PlayerOnboardedInitial", 1)))
        {
            Assert.Contains("sound: shape-change", p.Do("wait 0.5", "click play", "wait 0.6"));
            int turned = 0, slides = 0;
            for (int i = 0; i < 240; i++)
            {
                // 240 steps of 0.017 s cover about 4 s; splitting on the sound yields one more
                // piece than occurrences, hence the minus 1.
                slides += p.Do("wait 0.017").Split("sound: shape-change").Length - 1;
                if (Angles("Cube") == p.scene.gameManager.rotations[0]) turned++;
                Assert.Contains(Play.Find("Task Spawner").transform.GetChild(0).name, new[] { "700(Clone)", "800(Clone)" });
                Assert.NotEqual(LevelManager.LevelState.Level, p.scene.levelManager.levelState);
            }
            // Five slides and five steps with the cube at rotation 0 are expected, while the task
            // stays a 700 or 800 clone and the level never reaches Level.
            Assert.Equal((5, 5), (slides, turned));
        }
    }

    [Fact]
    public void CardsCloseTopBarFitsLowObjectsGoAndShapesEnter()
    {
        using (Play p = StartTests.AtFirstLevel())
        {
            // The top bar must sit at the top of the screen's safe area.
            Assert.Equal(Screen.safeArea.max.y, Play.Find("Top Bar").transform.position.y);
            GameObject shape = Play.Find("Task Spawner").transform.GetChild(0).gameObject;
            Assert.Equal("ShapeEnter", shape.GetComponent<Animator>().state);
            // After Remove the shape is expected to be destroyed by the end of the test.
            shape.GetComponent<AddRemoveAnimationBehaviour>().Remove();

            GameObject card = new GameObject("Card");
            card.SetActive(false);
            // Each activation closes the card after 0.95 s, so it is open at 0.9 and closed at
            // 1.0; the second round shows reopening restarts the timer.
            card.AddComponent<PopUpCard>().closeAfterSeconds = 0.95f;
            GameObject low = new GameObject("Low");
            low.AddComponent<DestroyWhenBelowY>().yThreshold = -1;
            for (int i = 0; i < 2; i++)
            {
                card.SetActive(true);
                p.Do("wait 0.9");
                Assert.True(card.activeSelf);
                p.Do("wait 0.1");
                Assert.False(card.activeSelf);
            }
            Assert.True(low);
            // Unity objects test false once destroyed; moving below the -1 threshold must destroy
            // this one within 0.02 s.
            low.transform.localPosition = new Vector3(0, -1.1f, 0);
            p.Do("wait 0.02");
            Assert.False(low);
            Assert.False(shape);
        }
    }
}
