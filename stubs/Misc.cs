// Stand-in for Unity: Debug, attributes, ScriptableObject, PlayerPrefs, SceneManager and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine(message);
        public static void LogError(object message, Object context = null) => Console.Error.WriteLine(message);
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SerializeField : Attribute { }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Defaults(Activator.CreateInstance<T>());
    }

    // Kept in a JSON file (UNITY_PLAYERPREFS, else PlayerPrefs.json beside the program), written on each change.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Store Data => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value);
        public static void DeleteAll() { store = new Store(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
            d[key] = value;
            Save();
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // There are no scene files: loading a scene only sets the active scene's name.
    public static class SceneManager
    {
        internal static string sceneName = "";
        public static Scene GetActiveScene() => new Scene { name = sceneName };
        public static void LoadScene(string sceneName) => SceneManager.sceneName = sceneName;
    }
}
