// A stand-in for the Unity engine, not Unity: only the members that the scripts in src/ use,
// plus Engine, the entry through which a host builds a scene and runs its frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's part: the scene of game objects, and frames that run its behaviours and
    /// coroutines.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        private static List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Replaces the scene with an empty one; new game objects join it.</summary>
        public static void NewScene()
        {
            scene.Clear();
            coroutines.Clear();
            Input.held.Clear();
            Input.last.Clear();
        }

        /// <summary>Runs one frame of the given length of game time with the given keys held.</summary>
        public static void Frame(float seconds, params KeyCode[] held)
        {
            Time.deltaTime = seconds;
            Input.last = Input.held;
            Input.held = new HashSet<KeyCode>(held);
            List<Coroutine> running = coroutines.ToList();
            List<MonoBehaviour> active = scene.Where(g => g.activeSelf)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in active.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("OnEnable");
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in active.Where(b => b.gameObject.activeSelf))
            {
                behaviour.Call("Update");
            }
            foreach (Coroutine coroutine in running.Where(coroutines.Contains))
            {
                coroutine.wait -= seconds;
                if (coroutine.wait <= 0 && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        internal static void Start(IEnumerator routine, MonoBehaviour owner)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = owner };
            if (Step(coroutine))
            {
                coroutines.Add(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner)
        {
            coroutines.RemoveAll(c => c.owner == owner);
        }

        // Runs a coroutine to its next yield; false when it has ended.
        private static bool Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                return false;
            }
            coroutine.wait = coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f;
            return true;
        }

        private class Coroutine
        {
            public IEnumerator routine;
            public float wait;
            public MonoBehaviour owner;
        }
    }

    /// <summary>Base of the engine's objects; finds components in the scene.</summary>
    public class Object
    {
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>A part attached to a game object.</summary>
    public class Component : Object
    {
        public GameObject gameObject;
    }

    /// <summary>A script: its Start, Update, OnEnable and OnDisable are called by the frames.</summary>
    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Start(routine, this);
        }

        public void StopAllCoroutines()
        {
            Engine.Stop(this);
        }

        // The scripts' Start, Update, OnEnable and OnDisable are private, so they are found by name.
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>An object of the scene that holds components and can be set inactive.</summary>
    public class GameObject : Object
    {
        public string name;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.started))
            {
                behaviour.Call(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    /// <summary>The keys that the scripts read.</summary>
    public enum KeyCode
    {
        E,
        T,
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow
    }

    /// <summary>The keys held in this frame, against the last one.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> last = new HashSet<KeyCode>();

        public static bool anyKeyDown => held.Any(key => !last.Contains(key));

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);

        public static bool GetKeyUp(KeyCode key) => last.Contains(key) && !held.Contains(key);
    }

    /// <summary>The length of the current frame in game time.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Yielded by a coroutine to wait that much game time.</summary>
    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Math helpers.</summary>
    public static class Mathf
    {
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    }

    /// <summary>Random numbers over System.Random.</summary>
    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    /// <summary>A colour; only white is used.</summary>
    public struct Color
    {
        public float r, g, b, a;

        public static Color white => new Color { r = 1f, g = 1f, b = 1f, a = 1f };
    }

    /// <summary>Logs to standard output and errors to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);

        public static void LogError(object message) => System.Console.Error.WriteLine(message);
    }
}

namespace UnityEngine.UI
{
    /// <summary>An image with a fill amount, shown as a bar.</summary>
    public class Image : Component
    {
        public float fillAmount = 1f;
    }

    /// <summary>A text on screen.</summary>
    public class Text : Component
    {
        public string text;
        public Color color;
    }
}
