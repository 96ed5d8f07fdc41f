// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, ScriptableObject): written from what the game's scripts call, not
// from Unity. Life-cycle messages are found by name, as Unity does; Engine runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, while Unity's Object.ToString adds the type in parentheses, as in
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);

        /// <summary>
        /// The rotation is not passed on to Engine.Clone, whereas Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, position);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        /// <summary>The live components of a type on active objects, oldest first.</summary>
        public static Object[] FindObjectsOfType(Type type) =>
            Engine.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy).ToArray();

        public static void DontDestroyOnLoad(Object target)
        {
            // Only one scene is ever loaded here, so nothing is unloaded.
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance here, whereas Unity calls them when
        /// CreateInstance makes it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in types.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        /// <summary>An active object by name.</summary>
        public static GameObject Find(string name) => Engine.objects.LastOrDefault(o => o.name == name && o.activeInHierarchy);

        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // The name is copied once, so renaming the game object later does not reach the
            // component; in Unity a component's name is always its game object's name.
            component.name = name;
            components.Add(component);
            Engine.components.Add(component);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null), methodName);

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Engine.Resume(this, coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => coroutines.Remove(routine);
        public void StopCoroutine(string methodName) => coroutines.RemoveAll(c => c.methodName == methodName);
        public void StopAllCoroutines() => coroutines.Clear();

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1f));

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == this);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // Rotation plays no part and localEulerAngles is never read, whereas Unity rotates the
            // local offset by each parent's rotation.
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Vector3.Divide(value - _parent.position, _parent.lossyScale);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = newParent is null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
            }
            if (gameObject.activeInHierarchy != was) Engine.ActiveChanged(gameObject, !was);
        }

        /// <summary>
        /// The step is added to localPosition, so a parent's scale multiplies it in world space;
        /// Unity's Translate moves along the object's own axes by the given distance, whatever the
        /// scale.
        /// </summary>
        public void Translate(Vector3 translation) => localPosition += translation;
    }

    public class RectTransform : Transform
    {
        public Rect rect;

        /// <summary>
        /// This is just localPosition: z is dropped on read and set to 0 on write, while Unity
        /// measures anchoredPosition from the anchors' reference point and keeps z.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    /// <summary>What StartCoroutine hands back; Engine resumes it frame by frame.</summary>
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal string methodName;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
