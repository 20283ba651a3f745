// Stand-in for the Unity engine, the host of the scripts in src/: not the engine, only the members
// that the project calls, plus Host.runFrame(), through which the program playing the host's part
// runs one frame. There are no scenes, transforms or asset files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == compares as the engine does; Equals stays the default
    /// <summary>
    /// Base of engine objects; a destroyed one compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// Destroys the object at the end of the first frame after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Host.destroy(obj, t);
        }

        /// <summary>
        /// Makes a live copy of a GameObject: the same components, newly made and awake. The stand-in
        /// has no transforms, so parent is not applied.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject copy = new GameObject(original.name);
            foreach (Component component in ((GameObject)(Object)original).components) {
                copy.addComponent(component.GetType());
            }
            return (T)(Object)copy;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }
#pragma warning restore CS0660, CS0661

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield now; each later step waits one frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) {
                Host.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly bool live;

        public GameObject(string name) : this(name, true)
        {
        }

        /// <summary>
        /// A GameObject that is not live is a prefab: it takes no part in frames and wakes nothing.
        /// </summary>
        internal GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            if (live) {
                Host.objects.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)addComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components) {
                if (component is T) {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Adds a component and, on a live object, calls its Awake, private or not, as the engine does.
        /// </summary>
        internal Component addComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (live) {
                Host.call(component, "Awake");
            }
            return component;
        }
    }

    public static class Application
    {
        /// <summary>
        /// The folder of the game's files; the host sets it.
        /// </summary>
        public static string persistentDataPath { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// There are no asset files: the prefab at a path is a GameObject carrying the MonoBehaviour
        /// whose class is named by the path's last segment, its fields at their defaults.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                Type type = assembly.GetType(name);
                if (type != null && type.IsSubclassOf(typeof(MonoBehaviour))) {
                    GameObject prefab = new GameObject(name, false);
                    prefab.addComponent(type);
                    return prefab as T;
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// The host's frame loop, which the engine runs and a program standing in for it calls.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        private static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Runs one frame: Update() on each live behaviour that has one, then one step of each
        /// coroutine started before this frame, then the destructions that are due.
        /// </summary>
        public static void runFrame()
        {
            KeyValuePair<MonoBehaviour, IEnumerator>[] running = coroutines.ToArray();
            foreach (GameObject obj in objects.ToArray()) {
                foreach (Component component in obj.components.ToArray()) {
                    if (!component.destroyed) {
                        call(component, "Update");
                    }
                }
            }
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in running) {
                if (routine.Key.destroyed || !routine.Value.MoveNext()) {
                    coroutines.Remove(routine);
                }
            }
            foreach (KeyValuePair<Object, double> entry in doomed.ToArray()) {
                if (entry.Value <= clock.Elapsed.TotalSeconds) {
                    doomed.Remove(entry);
                    GameObject obj = entry.Key as GameObject;
                    if (obj != null) {
                        obj.components.ForEach(component => component.destroyed = true);
                        objects.Remove(obj);
                    }
                    entry.Key.destroyed = true;
                }
            }
        }

        internal static void destroy(Object obj, float t)
        {
            doomed.Add(new KeyValuePair<Object, double>(obj, clock.Elapsed.TotalSeconds + t));
        }

        internal static void call(Component component, string method)
        {
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info != null) {
                info.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }
}
