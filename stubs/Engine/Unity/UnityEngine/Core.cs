// Stand-in for Unity's UnityEngine: objects, components, the frame loop, coroutines, logging, settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine in plain .NET: objects live in a static list, lifecycle methods are
    /// found and called by reflection, and time, coroutines and pending destroys advance only when
    /// the host pumps a frame.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            var xNull = ReferenceEquals(x, null) || x.destroyed;
            var yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the bare name, unlike Unity, whose ToString gives the name followed by the
            // type in parentheses.
            return name;
        }

        public static void Destroy(Object obj)
        {
            PlayerLoop.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.scene = SceneManagement.SceneManager.dontDestroyOnLoad;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        /// <summary>
        /// worldPositionStays is ignored here, unlike Unity, which uses it to choose whether a
        /// parented clone keeps its world position or its local one.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original is GameObject go)
            {
                return GameObject.Clone(go, parent) as T;
            }
            if (original is Component c)
            {
                var clone = GameObject.Clone(c.gameObject, parent);
                var index = c.gameObject.components.IndexOf(c);
                return clone.components[index] as T;
            }
            // Other objects, such as ScriptableObjects, get a shallow member copy that keeps the
            // original's name, unlike Unity, which copies through serialization and appends
            // (Clone) to the name.
            return (T)original.Copy();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.all.ToList())
            {
                if (go.activeInHierarchy)
                {
                    var c = go.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal SceneManagement.Scene scene;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManagement.SceneManager.GetActiveScene();
            all.Add(this);
            // Each object starts with a RectTransform, unlike Unity, which gives a plain Transform
            // and a RectTransform only to UI objects.
            AddComponent(typeof(RectTransform));
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return active && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            var before = Behaviours(true).Where(b => b.isActiveAndEnabled).ToList();
            active = value;
            if (value)
            {
                PlayerLoop.Activate(this);
            }
            else
            {
                foreach (var b in before)
                {
                    PlayerLoop.Disable(b);
                }
            }
        }

        internal IEnumerable<Behaviour> Behaviours(bool deep)
        {
            foreach (var c in deep ? GetComponentsInChildren<Behaviour>(true) : GetComponents<Behaviour>())
            {
                yield return c;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToList())
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, unlike Unity, which also treats a name containing '/'
            // as a path down the hierarchy.
            return all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>())
            {
                foreach (var f in Fields(c.GetType()))
                {
                    var v = f.GetValue(c);
                    if (v != null && map.TryGetValue(v, out var mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                }
            }
            clone.transform.SetParent(parent, false);
            foreach (var c in map.Values.OfType<Component>())
            {
                PlayerLoop.Added(c);
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var go = (GameObject)original.Copy();
            typeof(GameObject).GetField(nameof(components), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go, new List<Component>());
            go.scene = SceneManagement.SceneManager.GetActiveScene();
            all.Add(go);
            map[original] = go;
            foreach (var c in original.components)
            {
                // Every field is copied as it stands, private and unserialized ones too, and
                // arrays and other references stay shared apart from the lists and events replaced
                // below, unlike Unity, which copies only serialized fields and gives the clone its
                // own arrays.
                var cc = (Component)c.Copy();
                CopyOwnValues(cc);
                cc.gameObject = go;
                cc.started = false;
                cc.awoken = false;
                go.components.Add(cc);
                map[c] = cc;
            }
            var tr = go.transform;
            tr.children = new List<Transform>();
            foreach (var child in original.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parent = tr;
            }
            return go;
        }

        /// <summary>A clone gets its own events (without the listeners added at run time) and lists.</summary>
        private static void CopyOwnValues(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Events.UnityEventBase)
                    {
                        f.SetValue(c, Activator.CreateInstance(v.GetType(), true));
                    }
                    else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                    }
                }
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public new string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        PlayerLoop.Enable(this);
                    }
                    else
                    {
                        PlayerLoop.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in PlayerLoop.coroutines.Where(c => c.owner == this && c.routine == routine))
            {
                c.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopAll(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// position and localPosition are separate stored values here, and so are rotation and
        /// localEulerAngles, unlike Unity, which derives each from the other through the parent
        /// chain.
        /// </summary>
        public Vector3 localPosition { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 forward
        {
            // Always (0,0,1), whatever the rotation, unlike Unity, whose forward is the rotation
            // applied to the z axis.
            get { return new Vector3(0f, 0f, 1f); }
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            // Undoes only the offset and this object's own scale, unlike Unity, which also undoes
            // rotation and the parents' transforms.
            return new Vector3((p.x - position.x) / localScale.x, (p.y - position.y) / localScale.y, (p.z - position.z) / localScale.z);
        }

        public Transform parent
        {
            get { return parent_; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parent_ == null ? this : parent_.root; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and no position is recomputed, unlike Unity, which adjusts
        /// the local values so that the world pose stays when it is true.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            if (p != null)
            {
                gameObject.scene = p.root.gameObject.scene;
            }
            if (gameObject.activeInHierarchy)
            {
                // Behaviours that are already awake and enabled get OnEnable again when an active
                // object is reparented, unlike Unity, which does not call OnEnable for a move
                // between active parents.
                PlayerLoop.Activate(gameObject);
            }
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parent_ != null)
            {
                parent_.children.Remove(this);
                parent_.children.Insert(Math.Min(index, parent_.children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            // The size is sizeDelta alone, ignoring the anchors and the parent's size; in Unity,
            // sizeDelta equals the size only when the anchors meet at one point.
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Only position is added, unlike Unity, whose world corners also apply rotation and
            // scale from the whole hierarchy.
            var r = rect;
            fourCornersArray[0] = new Vector3(position.x + r.x, position.y + r.y, position.z);
            fourCornersArray[1] = new Vector3(position.x + r.x, position.y + r.y + r.height, position.z);
            fourCornersArray[2] = new Vector3(position.x + r.x + r.width, position.y + r.y + r.height, position.z);
            fourCornersArray[3] = new Vector3(position.x + r.x + r.width, position.y + r.y, position.z);
        }

    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Step treats this like any other unknown yield, so the coroutine resumes in the next frame's
    /// coroutine pass, unlike Unity, which resumes it at the end of the same frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal bool stopped;
        internal bool done;
        internal int startFrame;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }

        public AsyncOperation()
        {
        }

        internal AsyncOperation(bool done)
        {
            isDone = done;
        }
    }

    /// <summary>
    /// The stand-in's frame loop: Awake when a component is added, OnEnable, Start before the first
    /// Update, Update and LateUpdate each frame, then the coroutines. The host calls
    /// <see cref="StandInHost.PumpFrame"/>; nothing in Unity's API has that name.
    /// </summary>
    internal static class PlayerLoop
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Call(Component c, string method)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, Any | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        var r = m.Invoke(c, null);
                        if (r is IEnumerator e && c is MonoBehaviour mb)
                        {
                            Start(mb, e);
                        }
                    }
                    catch (TargetInvocationException ex)
                    {
                        Debug.LogException(ex.InnerException);
                    }
                    return;
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.activeInHierarchy)
            {
                Awake(c);
            }
        }

        private static void Awake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour)
            {
                Call(c, "Awake");
                if (((Behaviour)c).isActiveAndEnabled)
                {
                    Call(c, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.GetComponentsInChildren<Component>(false))
            {
                if (!c.awoken)
                {
                    Awake(c);
                }
                else if (c is MonoBehaviour b && b.isActiveAndEnabled)
                {
                    Call(c, "OnEnable");
                }
            }
        }

        internal static void Enable(Behaviour b)
        {
            if (!b.awoken)
            {
                Awake(b);
            }
            else if (b is MonoBehaviour)
            {
                Call(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour)
            {
                Call(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy)
            {
                StopAll(b as MonoBehaviour);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner))
            {
                c.stopped = true;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine, startFrame = Time.frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= co.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine until it yields something that is not ready yet.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.stopped && !co.done)
            {
                if (!Ready(co))
                {
                    return;
                }
                co.waiting = null;
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                if (top is CustomYieldInstruction)
                {
                    return;
                }
                var y = top.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.waiting = w;
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case Coroutine _:
                    case AsyncOperation _:
                        co.waiting = y;
                        continue;
                    default:
                        return;
                }
            }
        }

        internal static void Frame()
        {
            Time.Advance();
            foreach (var go in GameObject.all.ToList())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var b in go.GetComponents<MonoBehaviour>())
                {
                    if (b.isActiveAndEnabled && b.awoken && !b.started)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                }
            }
            foreach (var method in new[] { "Update", "LateUpdate" })
            {
                foreach (var go in GameObject.all.ToList())
                {
                    foreach (var b in go.GetComponents<MonoBehaviour>())
                    {
                        if (b.isActiveAndEnabled && b.started)
                        {
                            Call(b, method);
                        }
                    }
                }
            }
            // Coroutines resume here after LateUpdate, unlike Unity, which resumes those waiting
            // on null or WaitForSeconds after Update and before LateUpdate.
            foreach (var co in coroutines.ToList())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.stopped = true;
                }
                // One started in this frame has already run to its first yield.
                if (co.startFrame != Time.frameCount)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
            // A Destroy asked for while destroying (in OnDestroy) is done in the same pass.
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.isActiveAndEnabled)
                        {
                            Call(mb, "OnDisable");
                        }
                        Call(mb, "OnDestroy");
                    }
                    StopAll(c as MonoBehaviour);
                    c.destroyed = true;
                }
                go.transform.parent_?.children.Remove(go.transform);
                GameObject.all.Remove(go);
            }
            else if (obj is Component c)
            {
                // Only OnDestroy is called here, unlike Unity, which first calls OnDisable when
                // the destroyed behaviour was active and enabled.
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
                StopAll(c as MonoBehaviour);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }
    }

    /// <summary>
    /// What the host program (the Unity player's part) calls; it exists only in the stand-in.
    /// </summary>
    public static class StandInHost
    {
        /// <summary>Runs one frame: Start, Update, LateUpdate, coroutines, then pending destroys.</summary>
        public static void PumpFrame()
        {
            PlayerLoop.Frame();
        }

        /// <summary>The folder behind Application.persistentDataPath (PlayerPrefs live there).</summary>
        public static string PersistentDataPath { get; set; } =
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "game-standin");

        /// <summary>The page's URL behind Application.absoluteURL; a desktop player has none.</summary>
        public static string AbsoluteURL { get; set; } = "";
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double last;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance()
        {
            var now = clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = (float)Math.Min(now - last, 0.3333);
            last = now;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
        void Log(string tag, object message);
        void LogError(string tag, object message);
    }

    public class Logger : ILogger
    {
        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType)
        {
            return (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        }

        public void Log(LogType logType, object message)
        {
            if (IsLogTypeAllowed(logType))
            {
                (logType == LogType.Log ? Console.Out : Console.Error).WriteLine((logType == LogType.Log ? "" : logType + ": ") + message);
            }
        }

        public void Log(string tag, object message)
        {
            Log(LogType.Log, tag + ": " + message);
        }

        public void LogError(string tag, object message)
        {
            Log(LogType.Error, tag + ": " + message);
        }

    }

    public static class Debug
    {
        private static readonly Logger logger = new Logger();

        public static ILogger unityLogger
        {
            get { return logger; }
        }

        public static bool isDebugBuild
        {
            // Fixed at true, unlike Unity, which returns true only in the editor and in
            // development builds.
            get { return true; }
        }

        public static void Log(object message)
        {
            logger.Log(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            logger.Log(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            logger.Log(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            logger.Log(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            logger.Log(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            logger.Log(LogType.Exception, exception);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        WebGLPlayer = 17,
        PS4 = 25,
        PSP2 = 26
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>The stand-in runs as the desktop player.</summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static string version { get; internal set; } = "1.0.0";

        public static string absoluteURL
        {
            get { return StandInHost.AbsoluteURL; }
        }

        /// <summary>
        /// The value is only stored: frames run when the host pumps them, and nothing here paces
        /// them by this value, unlike Unity's player, which limits its frame rate by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(StandInHost.PersistentDataPath);
                return StandInHost.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed, unlike Unity, which reports the device's actual connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, unlike Unity, which opens it.
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>Kept as JSON in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every change is written to disk at once, unlike Unity, which keeps changes in memory
            // until Save or a normal quit.
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

    }

    public static class Caching
    {
        public static bool ClearCache()
        {
            // Clears nothing and always reports success, unlike Unity, which deletes the cached
            // asset bundle files.
            return true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing, and the returned operation is already done, unlike Unity's, which
        /// completes after the unused assets are unloaded.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(true);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only constructs the object, unlike Unity, whose CreateInstance also runs the new
            // object's Awake and OnEnable.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    /// <summary>
    /// Unity's serializer rules: public fields and [SerializeField] fields, no properties; enums as
    /// numbers; a missing field keeps the value that the type's constructor gave it.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (var i = info.Properties.Count - 1; i >= 0; i--)
            {
                // Nested types are not checked for [Serializable], and dictionaries go through
                // System.Text.Json as usual, unlike Unity's serializer, which skips fields of
                // non-serializable classes and does not handle dictionaries.
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsStatic || f.IsNotSerialized)
                {
                    info.Properties.RemoveAt(i);
                }
            }
            foreach (var f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (f.IsDefined(typeof(SerializeField), false) && !info.Properties.Any(p => p.Name == f.Name))
                {
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? new JsonSerializerOptions(options) { WriteIndented = true } : options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonSerializer.Deserialize(json, type, options);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, and AddComponent adds only the component asked for, unlike Unity,
        /// which also adds the required component when this one is added.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
