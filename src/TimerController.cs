/*
 * Runs a countdown that advances only when other code calls UpdateTime each frame. TimerStart sets
 * the remaining seconds and the final window in which the progress bar fades in, the text updates
 * and a tick sounds once per whole second. TimerPause and TimerResume only flip the active flag,
 * while TimerStop also fades the bar out if it was shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    public Text timerText;
    public Image progressBar;

    public float time = 60000f;

    // Local variables
    private float currentTotalTime;
    private float nextSecondThreshold;

    public bool timerActive = false;
    private bool timerVisible = false;

    public float showTimerProgressThresholdDefault = 5;
    private Vector3 progressObjectScale;
    private float showTimerProgressThreshold;

    public float timerFadeInCompensationTime = 0.5f;
    public float progressObjFadeTime = 1.0f;

    private Animator timerAnimator;

    private void Start()
    {
        timerAnimator = progressBar.gameObject.GetComponent<Animator>();
    }

    public void UpdateTime()
    {
        if (timerActive)
        {
            time -= Time.deltaTime;

            if (time <= showTimerProgressThreshold)
            {
                if (!timerVisible)
                {
                    timerVisible = true;
                    timerAnimator.Play("FadeIn");
                    nextSecondThreshold = Mathf.Floor(time);
                    SoundPlayer.Instance.Play("timer");
                }
                // The divisor is shortened by the compensation time: with window 5 and
                // compensation 0.5, time 5 gives 5/4.5, about 1.11, and the fill reaches 1 at time
                // 4.5.
                progressBar.fillAmount = time / (showTimerProgressThreshold - timerFadeInCompensationTime);
                UpdateTimerText();

                // Ticks each time the clock falls below the last whole second recorded, and stops
                // ticking once that second is 0.
                if (nextSecondThreshold > 0 && time < nextSecondThreshold)
                {
                    nextSecondThreshold = Mathf.Floor(time);
                    SoundPlayer.Instance.Play("timer");
                }
            }
        }
    }

    private void UpdateTimerText()
    {
        float seconds;
        float miliseconds;
        string prefixS;
        string prefixMS;
        seconds = Mathf.Floor(time);
        miliseconds = Mathf.Floor((time - seconds) * 1000);
        prefixS = seconds >= 10 ? "" : "0";
        prefixMS = miliseconds >= 10 ? "" : "0";
        timerText.text = prefixS + seconds + ":" + prefixMS + miliseconds;
    }

    public void TimerStart(float seconds)
    {
        // A run shorter than the default window uses its whole length as the window, so the bar
        // appears on the first update.
        if (seconds < showTimerProgressThresholdDefault)
        {
            showTimerProgressThreshold = seconds;
        }
        else
        {
            showTimerProgressThreshold = showTimerProgressThresholdDefault;
        }

        time = seconds;
        progressBar.fillAmount = 1;
        timerActive = true;
    }

    public void TimerStop()
    {
        timerActive = false;
        if (timerVisible)
        {
            timerVisible = false;
            timerAnimator.Play("FadeOut");
        }
    }

    public void TimerPause()
    {
        timerActive = false;
    }

    public void TimerResume()
    {
        timerActive = true;
    }
}
