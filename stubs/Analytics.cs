// Stand-ins for the analytics services: the Facebook SDK's FB and Firebase's FirebaseApp,
// DependencyStatus, FirebaseAnalytics and Parameter. The dependency check answers Available; each
// logged event prints one line with its name and parameters.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialized");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Facebook event: " + logEvent + text);
        }
    }
}

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        internal readonly string text;

        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, double parameterValue) { text = parameterName + "=" + parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            LogEvent(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase event: " + name + string.Concat(parameters.Select(p => " " + p.text)));
        }
    }
}
