/*
 * Starts Firebase's dependency check once and forwards analytics events only after that check
 * reports the dependencies as available. Events sent before the check finishes, or after it fails,
 * are dropped without any message.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class FirebaseController
{
    private static bool isInitialized = false;
    private static bool isStartedInitializing = false; //to prevent initialization to start before last initialize done
    public static void Initialize()
    {
        if (isStartedInitializing)
            return;

        // Set before the asynchronous check begins and never cleared, so later calls return at
        // once, even if the check fails and is never retried.
        isStartedInitializing = true;

        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            // Reading Result here blocks only until the finished task yields its status; the
            // continuation can run off the main thread, so it only sets a flag and logs.
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                isInitialized = true;
            }
            else
            {
                Debug.LogError(string.Format(
                 "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
            }
        });
    }

    public static void SendEvent(string eventName, string parameterName, int value)
    {
        // Events are discarded, not queued, until initialization succeeds.
        if (!isInitialized)
            return;

        FirebaseAnalytics.LogEvent(eventName, parameterName, value);
    }

    public static void SendEvent(string eventName)
    {
        if (!isInitialized)
            return;

        FirebaseAnalytics.LogEvent(eventName);
    }

    public static void SendEvent(string eventName, Parameter[] parameters)
    {
        if (!isInitialized)
            return;

        FirebaseAnalytics.LogEvent(eventName, parameters);
    }
}
