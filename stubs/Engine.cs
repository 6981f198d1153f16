// Stand-in for the Unity engine's object model and player loop (UnityEngine): objects, game objects,
// components and transforms, Instantiate and Destroy, the messages Awake, Start and Update,
// coroutines, scene loading, and Engine, the host's calls that register scenes and run a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// A destroyed object tests false, as in Unity.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            // Only this conversion sees destruction. Here a destroyed object is still unequal to
            // null under ==, whereas Unity's overloaded == makes it equal null.
            return obj != null && !obj.destroyed;
        }

        /// <summary>
        /// Copies the whole hierarchy of a game object, or of a component's game object, with every
        /// component's public fields; references inside the hierarchy point at the copies. The copy is
        /// named "name(Clone)" and wakes at once when active.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component) (Object) original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component)
                {
                    foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        // Only public fields are carried over, and a list or any other non-Object
                        // reference is shared between original and copy. Unity deep-copies every
                        // serialized field, private [SerializeField] ones included. Object arrays
                        // are the only collection rebuilt here.
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
                    }
                }
            }

            copy.name = source.name + "(Clone)";
            Engine.Wake(copy);
            return (T) copies[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            copy.transform.parent = parent;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = copy.Attach((Component) Activator.CreateInstance(component.GetType()));
                }
            }

            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }

            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out Object copy))
            {
                return copy;
            }

            if (value is Object[] array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Remap(array[i], copies), i);
                }

                return result;
            }

            return value;
        }

        /// <summary>
        /// Destroys the object now, or after t seconds of frames.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (t > 0)
            {
                Engine.DestroyLater(obj, t);
            }
            else
            {
                // Unity destroys at the end of the current frame, but here a zero delay destroys
                // at once. The object tests false straight away, a game object leaves its parent
                // and the scene immediately, and no OnDestroy is sent.
                obj.Remove();
            }
        }

        /// <summary>
        /// Destroying a component only flags it: it stays in its object's component list, so
        /// GetComponent can still return it. Unity removes it from the object.
        /// </summary>
        internal virtual void Remove()
        {
            destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>())
                .ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform) Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Switching an object on wakes the components under it that have never been active.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T) Attach(new T());
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The components of this object and of those under it, this object's first.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }

            return found.ToArray();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Calls the method of that name on every script of this object, with the value when there is
        /// one, as a button wired to it does.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = behaviour.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1));
                if (method != null)
                {
                    received = true;
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null,
                        value == null ? null : new[] {value}, null);
                }
            }

            // Here a message nobody receives throws, whereas Unity by default only logs an error.
            if (!received)
            {
                throw new MissingMethodException(name, methodName);
            }
        }

        /// <summary>
        /// The first active object of that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            // A name containing slashes is matched as a whole here, whereas Unity treats it as a
            // path through the hierarchy.
            return Engine.objects.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);
        }

        internal override void Remove()
        {
            destroyed = true;
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Remove();
            }

            foreach (Component component in components)
            {
                component.destroyed = true;
            }

            transform.parent?.children.Remove(transform);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// A new parent keeps the object where it is in the world.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            // Only the world position is kept; localScale and localEulerAngles stay unchanged.
            // Unity also adjusts those so that world rotation and scale are kept.
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Only the z angle is applied. Rotations about x and y, which Unity also applies, do not
        /// move points here.
        /// </summary>
        Vector3 TransformPoint(Vector3 point)
        {
            return position + Turn(new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z),
                localEulerAngles.z);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 turned = Turn(point - position, -localEulerAngles.z);
            return new Vector3(turned.x / localScale.x, turned.y / localScale.y, turned.z / localScale.z);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float angle = degrees * Mathf.Deg2Rad;
            return new Vector3(v.x * Mathf.Cos(angle) - v.y * Mathf.Sin(angle),
                v.x * Mathf.Sin(angle) + v.y * Mathf.Cos(angle), v.z);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The player loop and the scene: what the Unity player does, for the host to drive.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<Object, float> doomed = new Dictionary<Object, float>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wait;
        }

        /// <summary>
        /// Registers the loader of a scene under its name, as a build's scene list does.
        /// </summary>
        public static void AddLevel(string name, Action load)
        {
            levels[name] = load;
        }

        /// <summary>
        /// Destroys the current scene's objects, then runs the loader registered under that name.
        /// </summary>
        internal static void LoadLevel(string name)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                if (obj && obj.transform.parent == null)
                {
                    Object.Destroy(obj);
                }
            }

            routines.Clear();
            doomed.Clear();
            levels[name]();
        }

        /// <summary>
        /// Runs one frame of deltaTime seconds: Start for scripts that have not started, Update, then
        /// coroutines and delayed Destroys. A scene loaded during the frame starts on the next one.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Live())
            {
                if (!behaviour.started && behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            foreach (MonoBehaviour behaviour in Live())
            {
                if (behaviour.started && behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    // Only Awake, Start and Update are ever sent. LateUpdate, FixedUpdate,
                    // OnEnable, OnDisable and Unity's other messages are never called.
                    Send(behaviour, "Update");
                }
            }

            foreach (Routine routine in routines.ToArray())
            {
                routine.wait -= deltaTime;
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy ||
                    (routine.wait <= 0 && !Advance(routine)))
                {
                    routines.Remove(routine);
                }
            }

            foreach (Object obj in doomed.Keys.ToArray())
            {
                doomed[obj] -= deltaTime;
                if (doomed[obj] <= 0)
                {
                    doomed.Remove(obj);
                    if (obj)
                    {
                        Object.Destroy(obj);
                    }
                }
            }

            Input.EndFrame();
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<MonoBehaviour>())
                .ToList();
        }

        internal static void Wake(GameObject obj)
        {
            if (!obj || !obj.activeInHierarchy)
            {
                return;
            }

            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.awake)
                {
                    behaviour.awake = true;
                    Send(behaviour, "Awake");
                }
            }

            foreach (Transform child in obj.transform.children.ToArray())
            {
                Wake(child.gameObject);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                messages[key] = method;
            }

            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine {owner = owner, body = body};
            if (Advance(routine))
            {
                routines.Add(routine);
            }
        }

        /// <summary>
        /// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its seconds.
        /// </summary>
        static bool Advance(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                return false;
            }

            // Any other yielded value, a nested IEnumerator included, waits just one frame here,
            // whereas Unity runs the nested routine to its end first.
            routine.wait = routine.body.Current is WaitForSeconds delay ? delay.seconds : 0;
            return true;
        }

        internal static void DestroyLater(Object obj, float seconds)
        {
            doomed[obj] = seconds;
        }
    }
}
