/*
 * Stand-in for the Unity engine's services: Time, Input, Debug, Cursor, Screen, Application,
 * PlayerPrefs, Resources, LayerMask, the yield instructions and AsyncOperation, and the attributes
 * the game's scripts carry. The host (Host) sets the input, paths and screen of each frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // No cap applies here, while Unity limits deltaTime by Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static readonly bool[] Held = new bool[3];
        private static readonly bool[] WasHeld = new bool[3];
        private static readonly bool[] Pressed = new bool[3];
        private static readonly bool[] Released = new bool[3];
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> KeysThisFrame = new HashSet<KeyCode>();

        /// <summary>The pointer in screen pixels, set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host: holds a mouse button down from the next frame on, or lets it go.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            Held[button] = down;
        }

        /// <summary>Host: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            KeysDown.Add(key);
        }

        internal static void BeginFrame()
        {
            for (var i = 0; i < Held.Length; i++)
            {
                Pressed[i] = Held[i] && !WasHeld[i];
                Released[i] = !Held[i] && WasHeld[i];
                WasHeld[i] = Held[i];
            }
            KeysThisFrame.Clear();
            KeysThisFrame.UnionWith(KeysDown);
            KeysDown.Clear();
        }

        internal static void Reset()
        {
            Array.Clear(Held, 0, 3);
            Array.Clear(WasHeld, 0, 3);
            Array.Clear(Pressed, 0, 3);
            Array.Clear(Released, 0, 3);
            KeysDown.Clear();
            KeysThisFrame.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetMouseButton(int button) => WasHeld[button];
        public static bool GetMouseButtonDown(int button) => Pressed[button];
        public static bool GetMouseButtonUp(int button) => Released[button];
        public static bool GetKeyDown(KeyCode key) => KeysThisFrame.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible = true;

        /// <summary>The texture last set, null for the system cursor.</summary>
        public static Texture2D current { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static bool fullScreen = true;

        public static Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 }
        };

        public static void SetResolution(int w, int h, bool full)
        {
            // The new size applies at once here, whereas Unity switches resolution only when the
            // current frame ends.
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Ukrainian = 37
    }

    public static class Application
    {
        public static string dataPath = Path.Combine(Path.GetTempPath(), "game", "Data");
        public static string streamingAssetsPath = Path.Combine(Path.GetTempPath(), "game", "Data", "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game", "persistent");
        public static string companyName = "DefaultCompany";
        public static string productName = "Game";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;

        /// <summary>Asked on Quit; any false answer keeps the player running.</summary>
        public static event Func<bool> wantsToQuit;

        /// <summary>Host: true once Quit went through.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Host: the addresses opened, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Quit()
        {
            // Every handler is asked even after one refuses. An allowed quit only sets HasQuit and
            // the process keeps running, unlike Unity, which shuts the player down.
            var handlers = wantsToQuit?.GetInvocationList().Cast<Func<bool>>().ToList() ?? new List<Func<bool>>();
            if (handlers.Select(h => h()).ToList().All(answer => answer))
            {
                HasQuit = true;
            }
        }

        public static void OpenURL(string url)
        {
            // Only recorded and printed here, whereas Unity opens the address with the system's
            // handler.
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        internal static void ResetQuit()
        {
            wantsToQuit = null;
            HasQuit = false;
            OpenedUrls.Clear();
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Key-value preferences kept in a file under persistentDataPath, one "key=value" a line.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains("=")))
                {
                    var at = line.IndexOf('=');
                    values[Uri.UnescapeDataString(line.Substring(0, at))] = Uri.UnescapeDataString(line.Substring(at + 1));
                }
            }
            return values;
        }

        public static string GetString(string key) => Read().TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value)
        {
            // Each SetString rewrites the file at once, which leaves Save with nothing to do.
            // Unity keeps changes in memory until Save or a normal quit writes them.
            var values = Read();
            values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        public static void Save()
        {
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Host: makes an asset loadable by its path under a Resources folder.</summary>
        public static void Register(string path, Object asset)
        {
            Assets[path] = asset;
        }

        public static Object Load(string path) => Assets.TryGetValue(path, out var asset) ? asset : null;

        public static T Load<T>(string path) where T : Object
        {
            var asset = Load(path);
            return asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(object)go.GetComponent(typeof(T)) : asset as T;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The layer's index; a name not known yet gets the next free one, as a project's layer list would.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name the project does not define instead of adding it.
            if (!Names.Contains(layerName))
            {
                Names.Add(layerName);
            }
            return Names.IndexOf(layerName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int buildIndex;
        internal string sceneName;
        /// <summary>
        /// Defaults to false in this stub, while Unity's defaults to true.
        /// </summary>
        public bool allowSceneActivation { get; set; }
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped in this stub, whereas Unity's attribute keeps it in its tooltip
        /// field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped in this stub, whereas Unity's attribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
