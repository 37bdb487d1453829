// Stand-in for the Unity engine's object model: objects, game objects, components, behaviours,
// transforms, coroutines and the messages Unity sends them. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    /// <summary>
    /// Unity's attribute also takes a RuntimeInitializeLoadType that chooses when the method runs;
    /// this one has no such argument, and Engine.Start runs every marked method in one pass.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return o is null || o.m_Destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Returns the name alone, whereas Unity's Object.ToString adds the type in parentheses
        /// after the name.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>Marks the object for destruction at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.MarkDestroy(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>Copies a game object's whole hierarchy as a new, awake root.</summary>
        public static Object Instantiate(Object original)
        {
            if (original is null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            // Only game objects can be copied here: passing a component throws
            // InvalidCastException, whereas Unity copies that component's game object and returns
            // the matching component of the copy.
            return Cloner.CloneHierarchy((GameObject)original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isAsset;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            isAsset = asset;
            transform = (Transform)AttachComponent(rect ? typeof(RectTransform) : typeof(Transform));
            if (!asset)
                Engine.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return m_Active && !isAsset && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.ActivationChanged(this, was);
        }

        /// <summary>Adds the component without sending it any message.</summary>
        internal Component AttachComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Cloner.FillDefaults(c);
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = AttachComponent(type);
            if (activeInHierarchy)
                Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.m_Destroyed)
                    found.Add(t);
            return found.ToArray();
        }

    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started, m_EnableSent;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy)
                {
                    if (value)
                        Engine.SendEnable(this);
                    else
                        Engine.SendDisable(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running routine: stepped by the frame loop according to what it last yielded.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitingOn;
        internal double resumeAt;
        internal int yieldedFrame;
        internal bool done;

        internal void Step()
        {
            while (true)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    done = true;
                    return;
                }
                waitingOn = routine.Current;
                yieldedFrame = Time.frameCount;
                if (waitingOn is WaitForSeconds wait)
                    resumeAt = Engine.time + wait.seconds - 1e-6;
                else if (waitingOn is IEnumerator nested)
                    waitingOn = owner.StartCoroutine(nested);
                if (waitingOn is Coroutine inner && inner.done)
                    continue;
                return;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitingOn is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (waitingOn is WaitForSeconds)
                return Engine.time >= resumeAt;
            if (waitingOn is Coroutine inner)
                return inner.done;
            return yieldedFrame < Time.frameCount;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1) && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                        method = m;
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, value == null ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines)
                if (c.owner == this && c.methodName == methodName)
                    c.done = true;
        }

    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        [SerializeField] public Vector3 localPosition;

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public int childCount { get { return m_Children.Count; } }
        public Vector3 position
        {
            // Adds local positions up the parent chain with no rotation or scale, unlike Unity,
            // whose world position also applies each parent's rotation and scale; there is also no
            // setter here.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
        }

        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (m_Parent == newParent)
                return;
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                Engine.roots.Remove(gameObject);
            m_Parent = newParent;
            if (newParent != null)
                newParent.m_Children.Add(this);
            else if (!gameObject.isAsset)
                Engine.roots.Add(gameObject);
            if (worldPositionStays)
                localPosition = newParent == null ? world : world - newParent.position;
            Engine.ActivationChanged(gameObject, was);
        }

        List<Transform> Siblings { get { return m_Parent != null ? m_Parent.m_Children : null; } }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            // A root object is left where it is here, whereas Unity's SetSiblingIndex also
            // reorders root objects among the scene's roots.
            if (siblings == null)
                return;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Finds a child by name, or a descendant by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        [Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string path) { return Find(path); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] public Vector2 sizeDelta = new Vector2(100, 100);
        [SerializeField] public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Built only from sizeDelta and pivot, so it matches Unity only when the anchors coincide;
        /// in Unity the rect's size also includes the span between the anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Writes the size straight into sizeDelta, which agrees with Unity only for coincident
        /// anchors; Unity takes the anchor span into account when it sets the size.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space (no rotation or scale).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin);
        }
    }
}
