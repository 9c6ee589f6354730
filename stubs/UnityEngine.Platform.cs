// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Networking,
// UnityEngine.SocialPlatforms): the application's paths and platform, PlayerPrefs, Resources, scene
// loading, WWW and Debug. Paths come from settings (environment variables), see the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Serves the application, storage, resource, logging, scene and web calls from the local file
    /// system and the engine host, gives fixed platform answers, and finishes each request as soon
    /// as it is made.
    /// </summary>
    public enum RuntimePlatform { WindowsEditor, OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, PortugueseBrazil
    }

    public static class Application
    {
        /// <summary>GAME_SAVE_PATH, else ./save under the current folder; made when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("GAME_SAVE_PATH");
                string path = Path.GetFullPath(string.IsNullOrEmpty(setting) ? "save" : setting);
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>Where the APK would be: the project folder, whose Assets/StreamingAssets an APK packs as assets/.</summary>
        public static string dataPath { get { return EngineHost.ProjectRoot; } }
        public static string streamingAssetsPath { get { return "jar:file://" + dataPath + "!/assets"; } }
        /// <summary>
        /// These are fixed values, unlike Unity, which reports the real device: the platform is
        /// always Android, the language always English and the identifier always the same string.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string loadedLevelName { get; internal set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string identifier { get { return "com.company.game"; } }
        /// <summary>Nothing opens it here: the address is printed.</summary>
        public static void OpenURL(string url) { Debug.Log("Open URL " + url); }
        public static int targetFrameRate { get; set; }
    }

    // Typed entries as in Unity, kept in a file in the save folder and written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> entries;
        static string file;

        static Dictionary<string, object> Entries
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (entries != null && file == path)
                    return entries;
                file = path;
                entries = new Dictionary<string, object>();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3)
                            continue;
                        string key = Uri.UnescapeDataString(parts[1]);
                        string value = Uri.UnescapeDataString(parts[2]);
                        if (parts[0] == "i")
                            entries[key] = int.Parse(value);
                        else
                            entries[key] = value;
                    }
                }
                return entries;
            }
        }

        internal static void Unload() { entries = null; }

        static void Set(string key, object value)
        {
            Entries[key] = value;
            Save();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> e in Entries)
            {
                sb.Append(e.Value is int ? "i" : "s").Append('\t').Append(Uri.EscapeDataString(e.Key)).Append('\t').Append(Uri.EscapeDataString(e.Value.ToString())).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Entries.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Entries.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
        public static void DeleteAll()
        {
            Entries.Clear();
            Save();
        }
    }

    // Prefabs the host registered, else Assets/Resources/<path>.<ext>: text and bytes files come
    // back as TextAsset, audio as AudioClip.
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes", ".mid" };
        static readonly string[] audioExtensions = { ".mp3", ".ogg", ".wav" };

        public static Object Load(string path)
        {
            Object prefab;
            if (EngineHost.prefabs.TryGetValue(path, out prefab))
                return prefab;
            string basePath = Path.Combine(Application.dataPath, "Assets", "Resources", path);
            foreach (string ext in textExtensions)
                if (File.Exists(basePath + ext))
                    return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
            foreach (string ext in audioExtensions)
                if (File.Exists(basePath + ext))
                    return new AudioClip { name = Path.GetFileName(path) };
            return null;
        }
    }

    public static class Debug
    {
        static void Write(string line)
        {
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Unlike Unity, which keeps the message as given, this stub puts Error: in front of it and
        /// writes it as an ordinary log and console line.
        /// </summary>
        public static void LogError(object message) { Write("Error: " + message); }
    }

    // The request completes as it is made: before the next frame, as the design allows. Reaches
    // file://, loopback http:// and jar:file://<dataPath>!/assets/<f> (Assets/StreamingAssets/<f>).
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly byte[] content = new byte[0];
        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                content = Fetch(url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        byte[] Fetch(string address)
        {
            string jar = "jar:file://" + Application.dataPath + "!/assets/";
            if (address.StartsWith(jar))
                return File.ReadAllBytes(Path.Combine(Application.dataPath, "Assets", "StreamingAssets", address.Substring(jar.Length)));
            if (address.StartsWith("file://"))
                return File.ReadAllBytes(new Uri(address).LocalPath);
            Uri uri = new Uri(address);
            if (uri.Scheme != "http" || !uri.IsLoopback)
                throw new InvalidOperationException("Cannot resolve destination host");
            HttpResponseMessage response = client.GetAsync(uri).Result;
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException((int)response.StatusCode + " " + response.ReasonPhrase);
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        public string error { get; private set; }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return content; } }
        public string text { get { return Decode(content); } }
        public AudioClip GetAudioClip() { return GetAudioClip(false, false); }
        /// <summary>
        /// Both arguments are ignored here, while Unity uses them to choose a 3D or streamed clip;
        /// the clip carries only a name, and its load state is Failed when the fetch gave an error
        /// or no bytes.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            AudioClip clip = new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
            if (error != null || content.Length == 0)
                clip.loadState = AudioDataLoadState.Failed;
            return clip;
        }
        public void Dispose() { }

        internal static string Decode(byte[] data)
        {
            string s = Encoding.UTF8.GetString(data);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: what is not kept across loads goes, then the host builds the scene.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
    }
}

namespace UnityEngine.Networking { }

namespace UnityEngine.SocialPlatforms { }
