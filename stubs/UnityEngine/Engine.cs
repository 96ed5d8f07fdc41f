// Stand-in for Unity's player loop: the host (example/ or a test) calls Engine.Step to run one
// frame. Life cycle by name (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines,
// Invoke, a plain 2D physics step with enter messages, deferred Destroy and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour target;
            internal readonly string method;
            internal float time;
            internal readonly float repeat;

            internal Invocation(MonoBehaviour target, string method, float time, float repeat)
            {
                this.target = target;
                this.method = method;
                this.time = time;
                this.repeat = repeat;
            }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static int frameCount { get; private set; }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            // Physics steps once per frame with the frame's scaled delta, unlike Unity, which by
            // default steps 2D physics on its fixed timestep, zero or more times in a frame.
            Physics2D.Step(Time.deltaTime);
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => !b.started))
            {
                if (behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed) Send(behaviour, "Update");
            }
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                foreach (var coroutine in behaviour.coroutines.ToList())
                {
                    if (!behaviour.destroyed && behaviour.coroutines.Contains(coroutine) &&
                        coroutine.resumeFrame <= frameCount && coroutine.resumeTime <= Time.time)
                        Resume(behaviour, coroutine);
                }
            }
            foreach (var invocation in invokes.Where(i => i.time <= Time.time).ToList())
            {
                if (!invokes.Contains(invocation)) continue;
                if (invocation.repeat < 0) invokes.Remove(invocation);
                else invocation.time += invocation.repeat;
                if (!invocation.target.destroyed) Send(invocation.target, invocation.method);
            }
            foreach (var item in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(item);
                DestroyNow(item.target);
            }
        }

        /// <summary>Runs frames of the given step until the seconds have passed.</summary>
        public static void Run(float seconds, float step = 1f / 60f)
        {
            for (float t = 0f; t < seconds - step / 2; t += step) Step(step);
        }

        /// <summary>What the player sends every script, such as OnApplicationPause(true) or OnApplicationQuit.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var behaviour in Live<MonoBehaviour>()) Send(behaviour, message, args);
        }

        /// <summary>Destroys every object and clears the engine's static state, as a fresh start.</summary>
        public static void Reset()
        {
            foreach (var gameObject in objects) gameObject.destroyed = true;
            foreach (var component in components) component.destroyed = true;
            objects.Clear();
            components.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics2D.touching.Clear();
            frameCount = 0;
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            PlayerPrefs.Unload();
            Input.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.targetFrameRate = -1;
            AudioListener.volume = 1f;
            Social.Active = null;
            Debug.lines.Clear();
            IronSource.Reset();
            Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Tenjin.Reset();
            Purchasing.UnityPurchasing.Reset();
            EasyMobile.Internal.GameServices.AndroidSavedGameClient.cloud.Clear();
        }

        internal static IEnumerable<T> Live<T>() where T : Component => components.OfType<T>().Where(c => !c.destroyed).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls the named message on a behaviour if it has one; an exception is logged, as Unity does.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            var method = FindMethod(target.GetType(), message);
            if (method == null || method.ContainsGenericParameters) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == args.Length ? args : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(Component component)
        {
            if (!(component is Behaviour behaviour) || behaviour.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send(behaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject gameObject, bool nowActive)
        {
            foreach (var component in gameObject.components.ToList())
            {
                if (nowActive) Wake(component);
                else if (component is Behaviour b && b.awoken)
                {
                    if (b.enabled) Send(b, "OnDisable");
                    (b as MonoBehaviour)?.coroutines.Clear();
                }
            }
            foreach (var child in gameObject.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void Resume(MonoBehaviour owner, Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                owner.coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeFrame = frameCount + 1;
            // Only WaitForSeconds delays by time; any other yielded value, a nested IEnumerator or
            // Coroutine included, resumes next frame, whereas Unity waits for a nested coroutine
            // to finish and holds WaitForEndOfFrame until the frame's end.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target is null || target.destroyed) return;
            destroys.Add((target, Time.time + delay));
        }

        private static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            var gameObject = target as GameObject;
            if (gameObject == null)
            {
                // A component destroyed on its own gets no OnDisable or OnDestroy here, unlike
                // Unity, which sends OnDisable to an enabled behaviour and OnDestroy to an awoken
                // one before removing it.
                target.destroyed = true;
                if (target is Component c) c.gameObject.components.Remove(c);
                return;
            }
            if (gameObject.activeInHierarchy) ActiveChanged(gameObject, false);
            var tree = Tree(gameObject).ToList();
            foreach (var behaviour in tree.SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.awoken).ToList())
                Send(behaviour, "OnDestroy");
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (var g in tree)
            {
                g.destroyed = true;
                objects.Remove(g);
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
            }
            invokes.RemoveAll(i => i.target.destroyed);
        }

        /// <summary>
        /// Instantiate: copies the object's whole tree with its components. Public and
        /// [SerializeField] fields are copied (the engine's own components copy all theirs), and
        /// references into the copied tree point at the copies. The copy has no parent.
        /// </summary>
        internal static T Clone<T>(T original, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) copy.transform.localPosition = position.Value;
            if (copy.activeSelf) ActiveChanged(copy, true);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(parent is null ? source.name + "(Clone)" : source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            var t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            if (source.transform is RectTransform rect) ((RectTransform)t).rect = rect.rect;
            if (parent != null) t.SetParent(parent, false);
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                clone.name = copy.name;
                copy.components.Add(clone);
                components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, t, map);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Engine).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked [NonSerialized] or readonly are copied too, unlike
                    // Unity, which does not serialize them and leaves the copy with its own
                    // initial values.
                    if (engineType || field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                // Other values are shared, not copied: an instance of a [Serializable] class, such
                // as the RingsSprites in a public field, ends up as the same object in original
                // and copy, while Unity gives the copy its own; a Dictionary is shared the same
                // way, where Unity leaves the copy's own initial value.
                default:
                    return value;
            }
        }
    }
}
