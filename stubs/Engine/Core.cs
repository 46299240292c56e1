// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with fake-null after Destroy, activation, tags, Find and cloning.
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
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        // A component made with new, not AddComponent, has no object behind it and compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed || o is Component { go: null };
        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroyQueue.Add((obj, Time.time + t)); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.persistent = true;
        }
        static IEnumerable<Component> SceneComponents() => Engine.SceneObjects().SelectMany(g => g.comps).Where(c => !c.destroyed);
        public static Object FindObjectOfType(Type type) => SceneComponents().FirstOrDefault(type.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => SceneComponents().OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Engine.Clone(srcGo, parent, map);
            clone.name = srcGo.name + "(Clone)";
            Engine.Activate(clone);
            return (T)map[original];
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var c = Instantiate(original, parent);
            var t = (c as GameObject)?.transform ?? (c as Component).transform;
            t.position = position; t.rotation = rotation;
            return c;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool persistent, asset, activeFlag = true;
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform)) { }
        /// <summary>Stand-in: a UI object gets a RectTransform, as Unity's canvases give it.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(tt);
            transform.go = this;
            comps.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            var before = Engine.Subtree(this).Select(g => (g, g.activeInHierarchy)).ToList();
            activeFlag = value;
            foreach (var (g, was) in before)
                if (g.activeInHierarchy && !was) Engine.ActivateOne(g);
                else if (!g.activeInHierarchy && was) Engine.DeactivateOne(g);
        }

        public Component AddComponent(Type type)
        {
            // The components a type requires are added first, as Unity does.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => comps.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => comps.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Engine.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps).Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && found != null) return found;
            return default;
        }

        public void SendMessage(string methodName, object value)
        {
            bool any = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToList())
                any |= Engine.Call(mb, methodName, value, true);
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.name == name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tag == tag).ToArray();
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // A primitive has the default material, which has a shader.
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy) Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, value == null ? null : new[] { value }));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines.Where(c => c.owner == this)) c.done = true; }
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            bool was = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (go.activeInHierarchy != was) foreach (var g in Engine.Subtree(go)) if (g.activeInHierarchy) Engine.ActivateOne(g); else Engine.DeactivateOne(g);
        }
        public Transform root => parentT == null ? this : parentT.root;
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT == null ? value : Vector3.Scale(Inverse(parentT.lossyScale), Quaternion.Inverse(parentT.rotation) * (value - parentT.position));
        }
        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public int childCount => children.Count(c => !c.destroyed);
        public Transform GetChild(int index) => children.Where(c => !c.destroyed).ElementAt(index);
        public IEnumerator GetEnumerator() => children.Where(c => !c.destroyed).ToList().GetEnumerator();
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
