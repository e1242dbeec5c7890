// Stand-in for the Unity engine's services the scripts call: Time, Input (what the host feeds for
// the frame), Application, PlayerPrefs (kept in a file under persistentDataPath), Debug (prints),
// Resources, TextAsset, SceneManager and Social with its platform interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { A, D }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        public static Touch[] touches { get { return EngineHost.touches; } }
        public static int touchCount { get { return EngineHost.touches.Length; } }
        public static bool GetKey(KeyCode key) { return EngineHost.keys.Contains(key); }
        /// <summary>
        /// Here this is the same as GetKey, so it stays true in every frame the key is held. In
        /// Unity, GetKeyDown is true only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
    }

    public static class Application
    {
        private static string dataPath;

        public static int targetFrameRate { get; set; }
        public static string productName { get { return "RiverBoat"; } }

        /// <summary>The host and the tests may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
                return dataPath;
            }
            set
            {
                // Unity's persistentDataPath is read-only. Here, setting it also drops the loaded
                // PlayerPrefs, so the next read loads from the new folder.
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reload() { store = null; }

        private static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int value) ? value : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string value) ? value : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
            // Each set writes the file at once, unlike Unity, which keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from Resources/NAME.json beside the program, or a prefab the host registered.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                return File.Exists(file) ? (T)(Object)new TextAsset(File.ReadAllText(file)) : null;
            }
            return EngineHost.prefabs.TryGetValue(path, out GameObject prefab) ? prefab as T : null;
        }
    }

    public static class Social
    {
        /// <summary>
        /// This is null until the host sets it, so every Social call throws before then. Unity
        /// supplies a default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Acts at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
    }
}
