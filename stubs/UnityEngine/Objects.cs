// Stand-in for the Unity engine: objects, components, messages, the transform hierarchy,
// resources, scenes and the frame step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        // host: every active component of type T
        public static T[] FindObjectsOfType<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Copies the hierarchy, pointing references into the original at their copies.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<object, object>();
            var copy = Copy(original, null, copies);
            foreach (var c in copies.Values.OfType<MonoBehaviour>())
            {
                // Only public fields are copied and remapped in this stub; Unity's Instantiate
                // also copies private fields marked SerializeField.
                foreach (var f in c.GetType().GetFields())
                {
                    if (f.GetValue(c) is object v && copies.TryGetValue(v, out var to))
                    {
                        f.SetValue(c, to);
                    }
                }
            }
            copy.transform.Attach(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is always activated here; in Unity a copy of an inactive original stays
            // inactive.
            copy.SetActive(true);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            // The copy keeps the original's name here, where Unity appends "(Clone)" to the root
            // copy's name.
            var g = new GameObject(original.name) { tag = original.tag, activeSelf = parent != null && original.activeSelf };
            Transform t = g.transform, o = original.transform;
            t.Attach(parent);
            t.localPosition = o.localPosition;
            t.localRotation = o.localRotation;
            t.localScale = o.localScale;
            copies[original] = g;
            copies[o] = t;
            foreach (var c in original.components.Skip(1))
            {
                var n = g.Add(c.GetType());
                foreach (var f in c.GetType().GetFields())
                {
                    f.SetValue(n, f.GetValue(c));
                }
                copies[c] = n;
            }
            foreach (var child in o.children)
            {
                Copy(child.gameObject, t, copies);
            }
            return g;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            Add(typeof(Transform));
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy)
            {
                b.Enable();
            }
            return c;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            // Deactivating sends nothing in this stub; Unity sends OnDisable to the scripts of an
            // object that becomes inactive.
            activeSelf = value;
            if (!was && activeInHierarchy)
            {
                Enable();
            }
        }

        void Enable()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                b.Enable();
            }
            foreach (var t in transform.children.Where(t => t.gameObject.activeSelf).ToArray())
            {
                t.gameObject.Enable();
            }
        }

        internal void Send(string message, object argument)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                b.Send(message, argument);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class Camera : Behaviour
    {
    }

    public class MonoBehaviour : Behaviour
    {
        bool awoken;
        internal bool started;

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        // A message goes by name to a method of the script, private ones too, while its object is active.
        internal void Send(string message, params object[] arguments)
        {
            if (gameObject.activeInHierarchy)
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);
            }
        }
    }

    public enum Space
    {
        Self
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale, 1);
        public Vector3 right => rotation * Vector3.right;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Scale(localPosition, parent.lossyScale, 1);
            set => localPosition = parent == null ? value : Scale(parent.rotation.inverse * (value - parent.position), parent.lossyScale, -1);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : parent.rotation.inverse * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        // Keeps the world position, rotation and scale.
        public void SetParent(Transform p)
        {
            Vector3 s = lossyScale, at = position;
            Quaternion r = rotation;
            Attach(p);
            localScale = p == null ? s : Scale(s, p.lossyScale, -1);
            rotation = r;
            position = at;
        }

        internal void Attach(Transform p)
        {
            parent?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void Rotate(float x, float y, float z) => localRotation *= Quaternion.Euler(x, y, z);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(x, y, z);

        // Multiplies (power 1) or divides (power -1) component by component.
        static Vector3 Scale(Vector3 a, Vector3 b, int power) => new Vector3(a.x * MathF.Pow(b.x, power), a.y * MathF.Pow(b.y, power), a.z * MathF.Pow(b.z, power));
    }

    public static class Resources
    {
        // host: the assets, by path
        public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => assets.GetValueOrDefault(path) as T;
    }

    public static class Application
    {
        // host: set once Quit is called
        public static bool quit;
        public static void Quit() => quit = true;
    }

    // host: the frame step
    public static class Engine
    {
        // Returns whether a scene was loaded at the start of the frame.
        public static bool Frame()
        {
            int scene = SceneManager.due;
            if (scene >= 0)
            {
                SceneManager.due = -1;
                // The old scene's objects are only dropped from the list here, with no OnDisable
                // or OnDestroy, both of which Unity sends when a scene is unloaded.
                GameObject.all.Clear();
                SceneManager.scenes[scene]();
            }
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Send("Start");
                }
                b.Send("Update");
            }
            Physics.Step();
            Input.Next();
            return scene >= 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // host: the builder of each scene, by index
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int due = -1;
        public static void LoadScene(int sceneBuildIndex) => due = sceneBuildIndex;
    }
}
