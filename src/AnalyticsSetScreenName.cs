/*
 * Reports the configured screen name and class to Firebase Analytics each time the object is
 * enabled. In Awake, it also reports them for the object flagged as the first screen.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsSetScreenName : MonoBehaviour
{
    public string screenName;
    public string screenClass;
    public bool firstScreen;

    private void Awake()
    {
        if (firstScreen)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass);
        }
    }

    private void OnEnable()
    {
        FirebaseAnalytics.SetCurrentScreen(screenName, screenClass);
    }
}
