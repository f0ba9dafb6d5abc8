/*
 * Sends Firebase Analytics events only when a saved opt-in flag is on and Firebase has reported
 * its dependencies as available. Simple events dispatched before Firebase is ready are queued, and
 * a coroutine polling once per second flushes them. Events with parameters are not queued and are
 * dropped instead. The opt-in state is mirrored into a UI toggle and saved to PlayerPrefs.
 * Instance is assigned in Awake, so other components can reach it from their own Start onward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AnalyticsEventManager : MonoBehaviour
{

    public static AnalyticsEventManager Instance;

    /// <summary>
    /// Kept as an int (1 on, 0 off) to match the PlayerPrefs value, which defaults to 1 when
    /// nothing has been saved.
    /// </summary>
    [SerializeField] private int analyticsEnabled = 1;
    [SerializeField] private bool firebaseReady;

    private List<string> eventQueue;

    public Toggle dataToggle;

    private void Awake() {
        Instance = this;
        eventQueue = new List<string>();
    }    

    // Start is called before the first frame update
    void Start()
    {
        analyticsEnabled = PlayerPrefs.GetInt("AnalyticsEnabled", 1);
        InitializeFirebaseDependencies();
        SetAnalyticsEnabled();
    }

    /// <summary>
    /// This is async void, so the method returns at the await and Start carries on. firebaseReady
    /// becomes true later in the continuation. On failure the status is only logged, and simple
    /// events keep accumulating in the queue.
    /// </summary>
    async void InitializeFirebaseDependencies() {
        var dependencyStatus = await Firebase.FirebaseApp.CheckAndFixDependenciesAsync();
        if (dependencyStatus == Firebase.DependencyStatus.Available)
        {
            firebaseReady = true;
        }
        else
        {
            Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            // Firebase Unity SDK is not safe to use here.
        }
    }

    private void SetAnalyticsEnabled() {
        if (analyticsEnabled == 1) {
            dataToggle.isOn = true;
            StartCoroutine(ManageQueue(1f));

        } else {
            dataToggle.isOn = false;
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
        }
    }

    /// <summary>
    /// Once Firebase is ready, each pass sends everything queued and clears it, and the next pass
    /// that finds the queue empty ends the coroutine. If Firebase never becomes ready, it keeps
    /// polling at updateRate indefinitely. The flush coroutine starts only when analytics was
    /// enabled at start-up.
    /// </summary>
    private IEnumerator ManageQueue(float updateRate) {
        while (true) {
            if (firebaseReady) {
                if (eventQueue.Count > 0) {
                    // firebaseReady is true here, so Dispatch logs directly instead of appending,
                    // and the list does not change during the foreach.
                    foreach (string eventName in eventQueue) {
                        Dispatch(eventName);
                    }
                    eventQueue.Clear();
                } else {
                    yield break;
                }
            }
            yield return new WaitForSeconds(updateRate);
        }
        
    }

    public void Dispatch(string eventName) {
        if (analyticsEnabled == 1) {
            if (firebaseReady) {
                FirebaseAnalytics.LogEvent(eventName);
            } else {
                eventQueue.Add(eventName);
            }
        }
    }

    /// <summary>
    /// Unlike the single-argument overload, this one does not queue, so parameterised events sent
    /// before Firebase is ready are discarded.
    /// </summary>
    public void Dispatch(string eventName, Parameter[] parameters) {
        if (analyticsEnabled == 1 && firebaseReady) {
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }
    }

    public void SetAnalyticsState(bool state) {
        if (state) {
            analyticsEnabled = 1;
            // Consent and collection are turned on before dispatching, so the opt-in event itself
            // can be sent.
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            Dispatch("analytics_state_changed", new Parameter[] {new Parameter("state", 1L)});
        } else {
            analyticsEnabled = 0;
            Dispatch("analytics_state_changed", new Parameter[] { new Parameter("state", 0L) });
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
        }
        if (dataToggle.isOn != state) { dataToggle.isOn = state; }
        // Saved so that Start restores the choice on the next launch.
        PlayerPrefs.SetInt("AnalyticsEnabled", analyticsEnabled);
    }
}
