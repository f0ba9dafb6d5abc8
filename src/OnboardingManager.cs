using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an onboarding script one slide at a time; each slot button tap moves to the next slide.
/// </summary>
public class OnboardingManager : MonoBehaviour
{
    public static OnboardingManager Instance;

    public delegate void OnboardingEventHandler(OnboardingScript script);
    public static event OnboardingEventHandler OnOnboardingComplete;

    public Transform slideContainer;
    public GameObject slideTemplate;
    public SolutionCubeRotator cube;

    private OnboardingScript currentScript;
    private int slideIdx;
    private bool scriptRunning;
    private List<GameObject> slideObjects = new List<GameObject>();

    void Awake()
    {
        Instance = this;
        CubeButtonBehaviour.OnPlayerChoice += OnPlayerChoice;
    }

    public void StartOnboarding(OnboardingScript script)
    {
        currentScript = script;
        slideIdx = 0;
        scriptRunning = true;
        ShowSlide(slideIdx);
    }

    public void ClearLevelObjects()
    {
        foreach (GameObject slide in slideObjects)
        {
            Destroy(slide);
        }
        slideObjects.Clear();
    }

    void ShowSlide(int idx)
    {
        ClearLevelObjects();

        GameObject slide = Instantiate(slideTemplate, slideContainer);
        slide.GetComponentInChildren<Text>().text = currentScript.slides[idx];
        slideObjects.Add(slide);
    }

    void OnPlayerChoice()
    {
        if (!scriptRunning)
        {
            return;
        }

        // The button has already set the cube's target; settle it there.
        cube.ResetRotation();

        slideIdx++;
        if (slideIdx < currentScript.slides.Length)
        {
            ShowSlide(slideIdx);
        }
        else
        {
            scriptRunning = false;
            ClearLevelObjects();
            // Leave the frame unturned, as the tutorial found it.
            cube.Reset();
            cube.ResetRotation();
            if (OnOnboardingComplete != null)
            {
                OnOnboardingComplete(currentScript);
            }
        }
    }
}
