// Stand-in for the Unity player loop: messages, activation, the frame loop, deferred Destroy and
// Instantiate's copy of a hierarchy. Not part of Unity's API: the player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by this fixed step, whereas Unity's frame time follows the
        /// real time each frame takes.
        /// </summary>
        public const float FrameSeconds = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<ResourceRequest> requests = new List<ResourceRequest>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static double time;

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The active root objects of the scene.</summary>
        public static IEnumerable<GameObject> RootObjects { get { return roots.Where(r => r.activeInHierarchy).ToList(); } }

        /// <summary>Destroys the whole scene and clears all engine state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList())
                MarkDestroyed(Subtree(root));
            roots.Clear();
            coroutines.Clear();
            requests.Clear();
            pendingDestroy.Clear();
            time = 0;
            Time.frameCount = 0;
            QuitRequested = false;
            Resources.Clear();
            PlayerPrefs.Clear();
            Debug.history.Clear();
            Cursor.Reset();
            Application.externalEvalScripts.Clear();
            Random.InitState(Environment.TickCount);
        }

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] method of the given assembly.</summary>
        public static void Start(Assembly game)
        {
            // Unity calls these methods at the load stage that each attribute names, in no
            // guaranteed order; here they all run at once, in the assembly's type order, when
            // Start is called.
            foreach (Type type in game.GetTypes())
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
                        m.Invoke(null, null);
        }

        /// <summary>Runs frames for the given simulated time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>One frame: Start, Update, coroutines, animators, Destroy, end-of-frame coroutines.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            time += FrameSeconds;

            foreach (ResourceRequest request in requests)
                request.isDone = true;
            requests.Clear();

            // Behaviours that appear during Start are not started yet, so one list serves both
            List<Behaviour> behaviours = Behaviours();
            foreach (Behaviour b in behaviours)
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            // Only Start and Update are sent; Unity also sends FixedUpdate and LateUpdate, which
            // behaviours here never receive.
            foreach (Behaviour b in behaviours)
                if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed)
                    Send(b, "Update");

            StepCoroutines(false);

            foreach (Behaviour b in Behaviours())
                if (b is Animator animator && b.isActiveAndEnabled && !b.m_Destroyed)
                    animator.Advance(FrameSeconds);

            ProcessDestroy();
            StepCoroutines(true);
            coroutines.RemoveAll(c => c.done);
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.Ready(endOfFrame))
                    c.Step();
        }

        static List<Behaviour> Behaviours()
        {
            List<Behaviour> all = new List<Behaviour>();
            foreach (GameObject root in roots.ToList())
                if (root.activeInHierarchy)
                    foreach (GameObject go in Subtree(root))
                        if (go.activeInHierarchy)
                            all.AddRange(go.components.OfType<Behaviour>());
            return all;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.m_Children)
                    list.Add(child.gameObject);
            return list;
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged and the loop goes on.</summary>
        internal static void Send(Component c, string message)
        {
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(c, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
                SendEnable(b);
        }

        internal static void SendEnable(Behaviour b)
        {
            if (b.m_EnableSent)
                return;
            b.m_EnableSent = true;
            Send(b, "OnEnable");
        }

        internal static void SendDisable(Behaviour b)
        {
            if (!b.m_EnableSent)
                return;
            b.m_EnableSent = false;
            Send(b, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to a hierarchy whose activeInHierarchy changed.</summary>
        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now)
                return;
            foreach (GameObject obj in Subtree(go))
            {
                if (now && obj.activeInHierarchy)
                {
                    foreach (Component c in obj.components.ToList())
                        Wake(c);
                }
                else if (!now)
                {
                    foreach (Behaviour b in obj.components.OfType<Behaviour>().ToList())
                        SendDisable(b);
                    foreach (Coroutine c in coroutines)
                        if (ReferenceEquals(c.owner.gameObject, obj))
                            c.done = true;
                }
            }
        }

        internal static void MarkDestroy(Object obj)
        {
            if (obj is null || obj.m_Destroyed || pendingDestroy.Contains(obj))
                return;
            pendingDestroy.Add(obj);
        }

        static void MarkDestroyed(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.components)
                    c.m_Destroyed = true;
            }
        }

        static void ProcessDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.m_Destroyed)
                    continue;
                if (obj is GameObject go)
                {
                    List<GameObject> all = Subtree(go);
                    foreach (GameObject o in all)
                        foreach (Behaviour b in o.components.OfType<Behaviour>().ToList())
                            SendDisable(b);
                    foreach (GameObject o in all)
                        foreach (Component c in o.components.ToList())
                            if (c.m_Awoken)
                                Send(c, "OnDestroy");
                    Transform t = go.transform;
                    if (t.m_Parent != null)
                        t.m_Parent.m_Children.Remove(t);
                    else
                        roots.Remove(go);
                    MarkDestroyed(all);
                    foreach (Coroutine c in coroutines)
                        if (c.owner.m_Destroyed)
                            c.done = true;
                }
                else if (obj is Component c)
                {
                    // A Transform passed to Destroy is removed like any other component, whereas
                    // Unity refuses to destroy a Transform and logs an error.
                    if (c is Behaviour b)
                        SendDisable(b);
                    if (c.m_Awoken)
                        Send(c, "OnDestroy");
                    c.m_Destroyed = true;
                    c.gameObject.components.Remove(c);
                    foreach (Coroutine r in coroutines)
                        if (ReferenceEquals(r.owner, c))
                            r.done = true;
                }
                else
                {
                    obj.m_Destroyed = true;
                }
            }
        }
    }

    /// <summary>
    /// Instantiate's copy: the hierarchy with its components, their serialized fields copied, and
    /// references into the copied hierarchy pointed at the copies.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Shell(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            Engine.roots.Add(copy);
            Engine.ActivationChanged(copy, false);
            return copy;
        }

        static GameObject Shell(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name, true, original.transform is RectTransform);
            copy.isAsset = false;
            copy.m_Active = original.m_Active;
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
                if (!(c is Transform))
                    map[c] = copy.AttachComponent(c.GetType());
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.m_Children.Add(copy.transform);
            }
            foreach (Transform child in original.transform.m_Children)
                Shell(child.gameObject, copy.transform, map);
            return copy;
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>As Unity's serializer does, a new component's serialized strings, lists and serializable classes are never null.</summary>
        internal static void FillDefaults(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                Type type = f.FieldType;
                if (type == typeof(string))
                    f.SetValue(target, "");
                else if (type.IsArray)
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(type));
                else if (IsSerializableClass(type))
                {
                    object value = Activator.CreateInstance(type, true);
                    FillDefaults(value);
                    f.SetValue(target, value);
                }
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (value is Object obj)
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            if (type.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CloneValue(item, map));
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
