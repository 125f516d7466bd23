// Stand-in for the Unity engine's objects, components and frame loop: only what src/ calls, and
// the Engine class through which a host (the example player) builds scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality is plain reference comparison, so a destroyed object still differs from null here,
    /// unlike Unity, whose == makes a destroyed object equal null.
    /// </summary>
    public class Object
    {
        public string name;

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }

        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned: a component argument throws InvalidCastException,
            // unlike Unity, which clones the component's game object and returns the copied
            // component.
            GameObject clone = Engine.Clone((GameObject)original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Activate(clone);
            return clone;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.objects.SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool live;

        /// <summary>A new game object is part of the scene, unless the engine makes it a prefab.</summary>
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            AddComponent<Transform>();
            this.live = live;
            if (live) Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (live) Engine.Awake(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SendMessage(string methodName)
        {
            // A message with no receiving method is skipped silently, unlike Unity, whose default
            // SendMessage reports an error.
            foreach (Component c in components.ToList()) Engine.Send(c, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, time));
        }

        /// <summary>Runs to the first yield now, then goes on once a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Whatever is yielded is ignored, so each yield waits exactly one frame, unlike Unity,
            // which honours values such as WaitForSeconds.
            if (routine.MoveNext()) coroutines.Add(routine);
            return new Coroutine();
        }

        /// <summary>
        /// Frame calls this only for enabled behaviours, so invokes and coroutines pause while
        /// disabled, unlike Unity, which keeps running both on a disabled script.
        /// </summary>
        internal void Tick(float dt)
        {
            foreach (IEnumerator routine in coroutines.ToList())
                if (!routine.MoveNext()) coroutines.Remove(routine);
            for (int i = 0; i < invokes.Count; i++)
                invokes[i] = new KeyValuePair<string, float>(invokes[i].Key, invokes[i].Value - dt);
            foreach (var due in invokes.Where(i => i.Value <= 0).ToList())
            {
                invokes.Remove(due);
                Engine.Send(this, due.Key);
            }
        }
    }

    public class Coroutine { }

    /// <summary>Keeps its place and rotation relative to its parent; Translate and Rotate work in local space.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
            // Setting the parent keeps local position and rotation, so the world pose changes,
            // unlike Unity's parent setter, which keeps the world pose.
            set { if (_parent != null) _parent.children.Remove(this); _parent = value; if (value != null) value.children.Add(this); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : _parent.rotation.inverse * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : _parent.rotation.inverse * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public void Translate(Vector3 translation) { position = position + rotation * translation; }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    /// <summary>
    /// The host's side of the engine: the live scene, the prefabs that Resources serves, the frame
    /// loop, the input the host feeds in and the GUI controls drawn in each frame.
    /// </summary>
    public static class Engine
    {
        public static float step = 0.02f;
        public static string prefsFile = "PlayerPrefs.txt";
        public static bool quit;
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        public static readonly HashSet<string> keys = new HashSet<string>();

        // GUI controls: drawn this frame, drawn in the last frame, and what the host did to them.
        internal static List<string[]> controls = new List<string[]>();
        public static List<string[]> lastControls = new List<string[]>();
        public static int press = -1;
        public static readonly Dictionary<int, string> typed = new Dictionary<int, string>();

        static Action scene;
        internal static bool reload;
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Clears everything and builds a scene; LoadLevel builds it again.</summary>
        public static void Load(Action build)
        {
            scene = build;
            quit = false;
            Time.timeScale = 1;
            keys.Clear();
            resources.Clear();
            Clear();
            build();
        }

        /// <summary>A game object that is not in the scene: a prefab for Resources.Load or a field.</summary>
        public static GameObject Prefab(string name, Transform parent = null)
        {
            GameObject prefab = new GameObject(name, false);
            prefab.transform.parent = parent;
            if (parent == null) resources[name] = prefab;
            return prefab;
        }

        public static void Frame()
        {
            controls = new List<string[]>();
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            foreach (MonoBehaviour b in Behaviours()) b.Tick(Time.deltaTime);
            for (int i = 0; i < doomed.Count; i++)
                doomed[i] = new KeyValuePair<Object, float>(doomed[i].Key, doomed[i].Value - Time.deltaTime);
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnGUI");
            foreach (var due in doomed.Where(d => d.Value <= 0).ToList())
            {
                doomed.Remove(due);
                DestroyNow(due.Key);
            }
            lastControls = controls;
            press = -1;
            typed.Clear();
            if (reload)
            {
                reload = false;
                Clear();
                scene();
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        static void Clear()
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(o);
            doomed.Clear();
        }

        internal static void Destroy(Object obj, float t)
        {
            doomed.Add(new KeyValuePair<Object, float>(obj, t));
        }

        static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                if (!objects.Remove(go)) return;
                // Only OnDisable is sent and no OnDestroy, unlike Unity, which calls OnDestroy on
                // each destroyed script.
                foreach (Component c in go.components) Send(c, "OnDisable");
            }
            else if (component != null && component.gameObject.components.Remove(component))
            {
                Send(component, "OnDisable");
            }
        }

        internal static void Awake(Component c)
        {
            Send(c, "Awake");
            Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            go.live = true;
            objects.Add(go);
            foreach (Component c in go.components) Awake(c);
            foreach (Transform child in go.transform.children) Activate(child.gameObject);
        }

        /// <summary>Calls a script's message by name, public or not, if it has one.</summary>
        internal static void Send(object target, string name)
        {
            string key = target.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
                methods[key] = method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null) method.Invoke(target, null);
        }

        /// <summary>Copies a game object with its components and children; references among them point at the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            clone.transform._parent = null;
            foreach (Object copy in map.Values.ToList())
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = field.GetValue(copy) as Object;
                        if (value != null && map.ContainsKey(value)) field.SetValue(copy, map[value]);
                    }
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = (GameObject)original.Copy();
            go.live = false;
            go.components = new List<Component>();
            map[original] = go;
            foreach (Component c in original.components)
            {
                // MemberwiseClone copies every field, private ones included, and shares referenced
                // objects such as lists with the original, unlike Unity, whose copy gives
                // serialized lists their own instances.
                Component copy = (Component)c.Copy();
                MonoBehaviour b = copy as MonoBehaviour;
                if (b != null)
                {
                    b.started = false;
                    b.invokes = new List<KeyValuePair<string, float>>();
                    b.coroutines = new List<IEnumerator>();
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform.children = original.transform.children.Select(child => CloneTree(child.gameObject, map).transform).ToList();
            return go;
        }

        internal static bool Control(string kind, string text)
        {
            controls.Add(new[] { kind, text ?? string.Empty });
            return controls.Count - 1 == press;
        }

        internal static string Field(string kind, string shown, string text)
        {
            Control(kind, shown);
            string typedText;
            return typed.TryGetValue(controls.Count - 1, out typedText) ? typedText : text;
        }
    }
}
