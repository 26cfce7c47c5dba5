// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour:
// only the members that the game's scripts call, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns: a name, copying and destroying. A destroyed object equals null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        string objectName;

        /// <summary>
        /// The name of the object
        /// </summary>
        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies a GameObject with its children and its components' public field values
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies a GameObject under a parent, keeping the original's local position
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original, parent);
            Engine.Refresh(copy);
            return copy;
        }

        /// <summary>
        /// Copies a GameObject and places it at a world position and rotation
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Refresh(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            // The copy keeps the original's name, unlike Unity, which appends "(Clone)".
            var copy = new GameObject(original.name);
            copy.layer = original.layer;
            copy.activeSelf = original.activeSelf;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Skip(1))
            {
                Component added = copy.Add(component.GetType());
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    // Every public field is copied and private fields never are, unlike Unity,
                    // which copies serialized fields, private ones marked SerializeField included.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(added, field.GetValue(component));
                    }
                }
                if (added is Behaviour behaviour)
                {
                    behaviour.enabledSelf = ((Behaviour)component).enabledSelf;
                }
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Destroys a GameObject with its children, or one component, at the end of the frame. Null does nothing.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.doomed.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (GameObject part in gameObject.Subtree())
                {
                    part.destroyed = true;
                    part.components.ForEach(c => c.destroyed = true);
                    Engine.objects.Remove(part);
                }
                Engine.Refresh(gameObject);
                gameObject.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                Engine.Refresh(component.gameObject);
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    /// <summary>
    /// An object of the scene: a name, a layer, a transform and its components
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// A template outside the running scene (a prefab): never active
        /// </summary>
        internal bool template;

        /// <summary>
        /// The physics layer
        /// </summary>
        public int layer;

        /// <summary>
        /// The transform, always the first component
        /// </summary>
        public Transform transform { get; private set; }

        /// <summary>
        /// Whether this object itself is set active
        /// </summary>
        public bool activeSelf { get; internal set; } = true;

        /// <summary>
        /// Whether this object and all of its parents are active
        /// </summary>
        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null ? !template : transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Makes an object in the current scene; a RectTransform among the types becomes its transform
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                Add(type);
            }
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Activates or deactivates the object, sending OnEnable or OnDisable down its hierarchy
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Add(typeof(T));
            Engine.Refresh(this);
            return component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The first T on this object, else on its children, depth first
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too, unlike Unity's default, which skips components
            // on inactive objects.
            return Subtree().SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        }

        /// <summary>
        /// The first T on this object, else on its parents
        /// </summary>
        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        internal IEnumerable<GameObject> Subtree()
        {
            return new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Subtree()));
        }
    }

    /// <summary>
    /// A part of a GameObject
    /// </summary>
    public class Component : Object
    {
        /// <summary>
        /// The object this component is on
        /// </summary>
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>
        /// A component's name is its object's
        /// </summary>
        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        /// <summary>
        /// Enabling or disabling sends OnEnable or OnDisable to an active MonoBehaviour
        /// </summary>
        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                enabledSelf = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    /// <summary>
    /// A game script: its messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, contacts) are called by name
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield, then on the frames as it asks
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This starts even on an inactive object, unlike Unity, which refuses it with an
            // error.
            var coroutine = new Coroutine(routine, this);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>
        /// Ends one coroutine
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        /// <summary>
        /// Ends every coroutine started on this behaviour
        /// </summary>
        public void StopAllCoroutines()
        {
            Engine.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.done = true);
        }
    }

    /// <summary>
    /// A running coroutine
    /// </summary>
    public class Coroutine
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done;
        internal int wakeFrame;
        internal double wakeTime;
        internal Coroutine waitFor;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.routine = routine;
            this.owner = owner;
        }

        internal bool Ready
        {
            // A coroutine keeps running after its object is deactivated or destroyed, unlike
            // Unity, which stops it then.
            get { return !done && Engine.frame >= wakeFrame && Time.now >= wakeTime - 1e-6 && (waitFor == null || waitFor.done); }
        }

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            waitFor = routine.Current as Coroutine;
            wakeFrame = waitFor == null ? Engine.frame + 1 : 0;
            wakeTime = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }
    }

    /// <summary>
    /// Yielded by a coroutine to wait game time
    /// </summary>
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
