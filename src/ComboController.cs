/*
 * Tracks a combo as a row of progress bars that fill one after another. Each LevelUp raises the
 * multiplier and fills one step of the current bar. Once that bar is full, the next LevelUp
 * advances to the next stage and fills its first step. Static events notify listeners when the
 * stage or the current bar changes, and UpdateCombo eases each UI fill toward its bar's
 * level/maxLevels ratio. ResetLevel empties every bar and returns to stage 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboController : MonoBehaviour
{
    public delegate void ComboLevelEventHandler();
    public static event ComboLevelEventHandler OnComboBarStageChange;

    public delegate void ComboUIEventHandler(ComboProgressBar currentBar);
    public static event ComboUIEventHandler OnComboBarUIChange;

    public float transitionSpeed = 0.25f;
    public float transitionProgress = 1.0f;
    public Image[] comboProgressUIBars;
    public float maxLevels = 6;
    private ComboProgressBar[] comboProgressBars;
    /// <summary>
    /// These are the bar capacities, index-aligned with comboProgressUIBars; Awake reads entry i
    /// for UI bar i, so at most five UI bars fit. Filling all five takes 31 steps.
    /// </summary>
    private int[] comboLevelStages = new int[5] {3, 4, 6, 8, 10}; // represents alpha, beta, gamma, delta, epsilon stages
    public int multiplier = 1;
    public int currentLevel;
    public int comboLevelStage;
    public float comboTextLifetime = 1.0f;

    public Text comboText;


    public int CurrentComboLevel {
        get
        {
            return GetCurrentComboLevel();
        }
    }

    public bool maximumLevelReached;
    public bool boosterScheduled;

    private void Awake() {
        comboProgressBars = new ComboProgressBar[comboProgressUIBars.Length];
        for (int i = 0; i < comboProgressBars.Length; i++) {
            comboProgressBars[i] = new ComboProgressBar() { maxLevels = comboLevelStages[i], bar = comboProgressUIBars[i], transitionSpeed = transitionSpeed};
        }
        if (OnComboBarUIChange != null)
        {
            OnComboBarUIChange(comboProgressBars[comboLevelStage]);
        }
    }

    /// <summary>
    /// progress is the interpolation factor, where 0 leaves fills unchanged and 1 snaps them to the
    /// target. For example, a bar at level 2 of 4 with fill 0 and progress 0.5 moves to 0.25.
    /// </summary>
    public void UpdateCombo(float progress) {
        for (int i = 0; i < comboProgressBars.Length; i++)
        {
            comboProgressBars[i].bar.fillAmount = Mathf.Lerp(comboProgressBars[i].bar.fillAmount, (float)comboProgressBars[i].level / comboProgressBars[i].maxLevels, progress);
        }
    }

    /// <summary>
    /// Trace: at stage 0 (capacity 3), three calls take the bar to 3/3. The fourth call goes to
    /// ComboStageUp, which moves to stage 1 at level 1 of 4. The multiplier rises on every call.
    /// </summary>
    public void LevelUp () {
        ComboProgressBar currentComboBar = GetCurrentComboBar();

        multiplier++;
        currentLevel++;

        SoundPlayer.Instance.PlayComboBarLevel(currentLevel);

        if (currentComboBar.level < currentComboBar.maxLevels)
        {
            currentComboBar.level++;
            currentComboBar.transitionProgress = 0f;

            // This is set only when the last bar fills. After that, LevelUp still raises
            // multiplier and currentLevel, but ComboStageUp can no longer advance, so no bar
            // changes.
            if (currentComboBar.level >= currentComboBar.maxLevels && comboLevelStage >= comboProgressBars.Length -1)
            {
                maximumLevelReached = true;
            }
        }
        else
        {
            ComboStageUp();
        }

        if (OnComboBarStageChange != null)
        {
            OnComboBarStageChange();
        }
    }

    private void ComboStageUp() {
        if (comboLevelStage < comboProgressBars.Length - 1)
        {
            comboLevelStage++;
            ComboProgressBar currentComboBar = GetCurrentComboBar();
            currentComboBar.level++;
            currentComboBar.transitionProgress = 0f;

            if (OnComboBarUIChange != null)
            {
                OnComboBarUIChange(comboProgressBars[comboLevelStage]);
            }
        }
    }

    /// <summary>
    /// Only the bar data is reset here. The UI fills stay where they are until UpdateCombo or
    /// SetProgressBarsToTargetPositions eases them back toward empty.
    /// </summary>
    public void ResetLevel () {
        comboLevelStage = 0;
        maximumLevelReached = false;
        multiplier = 1;
        currentLevel = 0;
        transitionProgress = 0;

        for (int i = comboProgressBars.Length - 1; i >= 0; i--)
        {
            comboProgressBars[i].level = 0;
            comboProgressBars[i].transitionProgress = 0;
            comboProgressBars[i].achievementAwarded = false;
        }
        if (OnComboBarUIChange != null)
        {
            OnComboBarUIChange(comboProgressBars[comboLevelStage]);
        }
        
    }

    /// <summary>
    /// This is the sum of levels across all bars. It can differ from currentLevel, which keeps
    /// counting LevelUps after the last bar is full.
    /// </summary>
    private int GetCurrentComboLevel() {
        int sum = 0;
        foreach (ComboProgressBar bar in comboProgressBars)
        {
            sum += bar.level;
        }
        return sum;
    }

    public void SetProgressBarsToTargetPositions() {
        for (int i = 0; i < comboProgressBars.Length; i++)
        {
            // A Lerp factor of 1 sets each fill directly to its target ratio.
            comboProgressBars[i].bar.fillAmount = Mathf.Lerp(comboProgressBars[i].bar.fillAmount, (float)comboProgressBars[i].level / comboProgressBars[i].maxLevels, 1);
        }
    }

    public void EnableComboText() {
        comboText.text = "x" + multiplier.ToString();
        comboText.gameObject.SetActive(true);
        // Each call schedules another hide by name. Repeated calls within the lifetime therefore
        // hide the text at the first scheduled time.
        Invoke("DisableComboText", comboTextLifetime);
    }

    public void DisableComboText() {
        comboText.gameObject.SetActive(false);
    }

    public ComboProgressBar GetCurrentComboBar() {
        return comboProgressBars[comboLevelStage];
    }

    /// <summary>
    /// Holds the mutable state of one bar, with level running from 0 up to maxLevels.
    /// </summary>
    public class ComboProgressBar
    {
        public int level;
        public int maxLevels;
        public Image bar;
        public float transitionSpeed;
        public float transitionProgress = 1.0f;
        public bool achievementAwarded = false;
    }
}
