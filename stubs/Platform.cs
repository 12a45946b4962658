// Stand-in for Unity's platform services: Application, Screen, Display, SystemInfo, PlayerPrefs,
// JsonUtility, SceneManager and AndroidJNI, set from the environment (UNITY_PLATFORM, UNITY_DATA,
// UNITY_DISPLAYS, ANDROID_SDK_INT).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, WindowsEditor, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform { get; private set; }
        public static string persistentDataPath { get; private set; }

        internal static void Configure()
        {
            platform = Enum.Parse<RuntimePlatform>(Setting("UNITY_PLATFORM", nameof(RuntimePlatform.WindowsPlayer)));
            persistentDataPath = Path.GetFullPath(Setting("UNITY_DATA",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin")));
            Directory.CreateDirectory(persistentDataPath);
            Display.displays = Enumerable.Range(0, int.Parse(Setting("UNITY_DISPLAYS", "1")))
                .Select(i => new Display { active = i == 0 }).ToArray();
            AndroidJNI.sdk = int.Parse(Setting("ANDROID_SDK_INT", "30"));
            Screen.fullScreen = false;
            PlayerPrefs.store = null;
        }

        static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static void Quit() => Engine.quit = true;
        /// <summary>
        /// Writes the address to the output instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Engine.Out.WriteLine("open " + url);
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }

    public class Display
    {
        public static Display[] displays = { new Display { active = true } };
        internal bool active;
        public void Activate() => active = true;
    }

    public static class SystemInfo
    {
        /// <summary>A hash of the machine's id, the same on every run on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    /// <summary>Answers Build.VERSION.SDK_INT from ANDROID_SDK_INT; other classes and fields are not found.</summary>
    public static class AndroidJNI
    {
        internal static int sdk;
        /// <summary>
        /// Only the Build$VERSION class is found and any other name gives zero, whereas real JNI
        /// finds any class on the Java side.
        /// </summary>
        public static IntPtr FindClass(string name) => name == "android/os/Build$VERSION" ? (IntPtr)1 : IntPtr.Zero;
        public static IntPtr GetStaticFieldID(IntPtr cls, string name, string sig) =>
            cls == (IntPtr)1 && name == "SDK_INT" && sig == "I" ? (IntPtr)1 : IntPtr.Zero;
        public static int GetStaticIntField(IntPtr cls, IntPtr field) => field == (IntPtr)1 ? sdk : 0;
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath, written at each change.</summary>
    public static class PlayerPrefs
    {
        internal class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        internal static Store store;
        static string FileName => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S => store ??= File.Exists(FileName) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FileName)) : new Store();

        static void Save() => File.WriteAllText(FileName, JsonConvert.SerializeObject(S));

        static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key);
            into[key] = value;
            Save();
        }

        public static int GetInt(string key) => S.ints.GetValueOrDefault(key);
        public static float GetFloat(string key) => S.floats.GetValueOrDefault(key);
        public static string GetString(string key) => S.strings.GetValueOrDefault(key, "");
        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static void SetFloat(string key, float value) => Set(S.floats, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value);
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (S.ints.Remove(key) | S.floats.Remove(key) | S.strings.Remove(key)) Save();
        }
    }

    /// <summary>Reads the public fields of T from a JSON object.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills public properties and dictionaries, which Unity's JsonUtility
        /// leaves alone.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host destroys everything and builds the scene again at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.reload = true;
    }
}
