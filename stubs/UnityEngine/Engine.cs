// Stand-in for the Unity player loop, Time, Input, Random, Mathf, Debug and SceneManager.
// Engine is the host's side: it registers scene builders, runs frames, holds keys and gamepad
// controls, makes colliders touch and particles hit, as Unity and a player would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using SinputSystems;

namespace UnityEngine
{
    /// <summary>
    /// The host: scenes, frames, input and contacts
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static int frame;
        internal static string sceneName = string.Empty;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;

        /// <summary>
        /// Raised with a scene's name once it is built and its objects are started
        /// </summary>
        public static event Action<string> SceneLoaded;
        static bool building;

        /// <summary>
        /// Registers the code that builds a scene of this name
        /// </summary>
        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Makes an object a template outside the running scene, as a prefab is
        /// </summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.template = true;
            return gameObject;
        }

        /// <summary>
        /// The object at a path of names from a root of the running scene, such as "Robber/BodySprite"
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            GameObject root = objects.Find(o => o.transform.parent == null && !o.template && o.name == parts[0]);
            return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
        }

        /// <summary>
        /// Runs one frame: Start, FixedUpdate, Update, coroutines, destroying, then a scene load that was asked for
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.now += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && Running(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour behaviour in Behaviours().Where(Running))
                {
                    Send(behaviour, message);
                }
            }
            for (List<Coroutine> ready; (ready = coroutines.Where(c => c.Ready).ToList()).Count > 0;)
            {
                foreach (Coroutine coroutine in ready.Where(c => c.Ready))
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            List<Object> destroying = doomed.ToList();
            doomed.Clear();
            destroying.ForEach(Object.DestroyNow);
            Input.down.Clear();
            if (pendingScene != null)
            {
                LoadPendingScene();
            }
        }

        /// <summary>
        /// Runs frames for this much game time
        /// </summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += Time.deltaTime)
            {
                Frame();
            }
        }

        /// <summary>
        /// Holds a key down from the next frame on
        /// </summary>
        public static void Hold(string key)
        {
            if (Input.held.Add(key))
            {
                Input.down.Add(key);
            }
        }

        /// <summary>
        /// Holds a gamepad's control down from the next frame on
        /// </summary>
        public static void Hold(InputDeviceSlot gamepad, string control)
        {
            Hold(gamepad + "/" + control);
        }

        public static void Release(string key)
        {
            Input.held.Remove(key);
        }

        public static void Release(InputDeviceSlot gamepad, string control)
        {
            Release(gamepad + "/" + control);
        }

        /// <summary>
        /// Makes two colliders touch: OnTriggerEnter2D when either is a trigger, else OnCollisionEnter2D,
        /// to each collider's object and its rigidbody's object
        /// </summary>
        public static void Touch(Collider2D a, Collider2D b)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            List<GameObject> toA = Receivers(a);
            List<GameObject> toB = Receivers(b);
            toA.ForEach(o => Send(o, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D(b)));
            toB.ForEach(o => Send(o, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D(a)));
        }

        /// <summary>
        /// Makes a playing particle system's particles hit a collider
        /// </summary>
        public static void Hit(ParticleSystem particles, Collider2D collider)
        {
            if (!particles.isPlaying)
            {
                return;
            }
            particles.hits.Add(collider);
            Receivers(collider).ForEach(o => Send(o, "OnParticleCollision", particles.gameObject));
            particles.hits.Clear();
        }

        internal static List<GameObject> Receivers(Collider2D collider)
        {
            Rigidbody2D body = collider.attachedRigidbody;
            return new[] { collider.gameObject, body?.gameObject }.Where(o => o != null).Distinct().ToList();
        }

        /// <summary>
        /// Sends OnEnable or OnDisable to the behaviours under an object whose state changed, Awake before the first,
        /// and ends the coroutines of behaviours that are no longer active or exist
        /// </summary>
        internal static void Refresh(GameObject root)
        {
            if (building)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in root.Subtree().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (behaviour.gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                bool running = Running(behaviour);
                if (running != behaviour.live)
                {
                    behaviour.live = running;
                    Send(behaviour, running ? "OnEnable" : "OnDisable");
                }
            }
            coroutines.Where(c => c.owner.destroyed || !c.owner.gameObject.activeInHierarchy).ToList().ForEach(c => c.done = true);
        }

        static bool Running(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabledSelf && behaviour.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Send(GameObject gameObject, string message, object argument)
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, argument));
            }
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            objects.Where(o => o.transform.parent == null).ToList().ForEach(Object.DestroyNow);
            objects.Clear();
            coroutines.Clear();
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            sceneName = name;
            objects.Where(o => o.transform.parent == null).ToList().ForEach(Refresh);
            SceneLoaded?.Invoke(name);
        }

        internal static void Load(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            pendingScene = name;
        }
    }

    /// <summary>
    /// Game time: one fixed step a frame
    /// </summary>
    public static class Time
    {
        internal static double now;

        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }

    /// <summary>
    /// Keys held by the host
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly HashSet<string> down = new HashSet<string>();

        public static bool GetKey(string name)
        {
            return held.Contains(name);
        }

        /// <summary>
        /// True only in the frame the key went down
        /// </summary>
        public static bool GetKeyDown(string name)
        {
            return down.Contains(name);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// A whole number from min up to, but not including, max
        /// </summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// At the end of this frame, unloads every object of the current scene and builds the named one
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Load(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName };
        }
    }
}
