// A stand-in for the Unity engine: its loop, scenes, input, time, saved settings, UI text and
// gizmos, driven by a host program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's loop: the host registers a builder for each scene and runs the frames.
    /// </summary>
    public static class Engine
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static bool building;
        private static string pending;

        public static string sceneName { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        /// <summary>
        /// Start to the behaviours that have had none, then the host's clicks, then FixedUpdate and
        /// a physics step unless paused, then Update, then a pending scene load.
        /// </summary>
        public static void Frame(Action clicks = null)
        {
            Send(null);
            clicks?.Invoke();
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            if (Time.timeScale > 0)
            {
                Send("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            Send("Update");
            Input.EndFrame();
            if (pending != null)
            {
                Load();
            }
        }

        public static void DrawGizmos()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                Call(behaviour, "OnDrawGizmos");
            }
        }

        internal static void RequestLoad(string name)
        {
            pending = name;
        }

        internal static void Created(GameObject obj)
        {
            if (building)
            {
                scene.Add(obj);
            }
        }

        internal static void Add(GameObject root)
        {
            scene.AddRange(root.Tree());
            foreach (MonoBehaviour behaviour in root.transform.GetComponentsInChildren<MonoBehaviour>())
            {
                Call(behaviour, "Awake");
            }
        }

        internal static void Remove(GameObject root)
        {
            scene.RemoveAll(root.Tree().Contains);
        }

        internal static IEnumerable<GameObject> Active() => scene.Where(o => o.activeInHierarchy);

        private static void Load()
        {
            string name = pending;
            pending = null;
            scene.Clear();
            started.Clear();
            sceneName = name;
            building = true;
            builders[name]();
            building = false;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Sends the message, if any, to every behaviour still active in the scene, Start first if
        /// it has had none.
        /// </summary>
        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (scene.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy)
                {
                    if (started.Add(behaviour))
                    {
                        Call(behaviour, "Start");
                    }
                    if (message != null)
                    {
                        Call(behaviour, message);
                    }
                }
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?
                .Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
    }

    /// <summary>
    /// The host sets the axes and the keys held; a key pressed is down for one frame.
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void Press(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        public static void ReleaseAll()
        {
            axes.Clear();
            held.Clear();
            down.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>
    /// Kept in memory for as long as the program runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    /// <summary>
    /// A plain stand-in for the editor's renderer: writes what it is asked to draw.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Console.WriteLine("line {0} {1} {2}", from, to, color);
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sphere {0} {1} {2}", center, radius, color));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is loaded at the end of this frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
