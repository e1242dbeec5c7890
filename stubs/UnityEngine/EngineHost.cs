// Stand-in for the Unity engine's player loop: the one host-facing class beyond Unity's API.
// It keeps the scene's objects, sends the messages Unity sends (found by name, private ones too),
// runs coroutines and 2D triggers, loads the scenes and prefabs the host registers, and takes the
// host's frame step, touches, keys and application pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
            public bool done;
        }

        private static List<GameObject> objects = new List<GameObject>();
        private static List<Component> components = new List<Component>();
        private static List<Routine> routines = new List<Routine>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static int building;
        private static int templates;
        private static string pendingScene;
        private static int frame;
        /// <summary>Game time; with no time scale it is also the unscaled time.</summary>
        private static double time;
        internal static Touch[] touches = new Touch[0];
        internal static KeyCode[] keys = new KeyCode[0];

        #region host API
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds a template that never gets messages; Resources.Load finds it by name.</summary>
        public static GameObject RegisterPrefab(string name, Func<GameObject> build)
        {
            templates++;
            try
            {
                return prefabs[name] = build();
            }
            finally
            {
                templates--;
            }
        }

        /// <summary>Loads a scene at once, as the player does at launch.</summary>
        public static void LoadSceneNow(string name)
        {
            pendingScene = name;
            LoadPendingScene();
        }

        /// <summary>Feeds the touches and held keys of the next frame only.</summary>
        public static void Feed(Touch[] frameTouches, KeyCode[] frameKeys)
        {
            touches = frameTouches ?? new Touch[0];
            keys = frameKeys ?? new KeyCode[0];
        }

        public static void SendApplicationPause(bool pause)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
                Send(behaviour, "OnApplicationPause", pause);
        }

        /// <summary>Live components of a type on active objects, in creation order.</summary>
        public static List<T> FindAll<T>() where T : Component
        {
            return components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
        }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            time += deltaTime;

            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && Live(behaviour))
                    Send(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToList())
            {
                if (!routine.done && routine.frame < frame && time >= routine.until)
                    Advance(routine);
            }
            routines.RemoveAll(r => r.done);
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && Live(behaviour))
                    Send(behaviour, "LateUpdate");
            }
            // Triggers are checked once per frame after LateUpdate here, while Unity's 2D physics
            // reports them in its fixed-step phase before Update.
            StepTriggers();

            touches = new Touch[0];
            keys = new KeyCode[0];
            if (pendingScene != null)
                LoadPendingScene();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
        #endregion

        #region objects
        internal static void Register(GameObject gameObject)
        {
            if (templates > 0)
                gameObject.template = true;
            else
                objects.Add(gameObject);
        }

        internal static void Added(Component component, bool wake)
        {
            if (component.gameObject.template)
                return;
            components.Add(component);
            if (wake && building == 0 && component is MonoBehaviour behaviour && component.gameObject.activeInHierarchy)
                Enable(behaviour);
        }

        internal static void SetActive(GameObject gameObject, bool value)
        {
            if (gameObject.active == value)
                return;
            List<GameObject> tree = Tree(gameObject);
            List<bool> before = tree.Select(o => o.activeInHierarchy).ToList();
            gameObject.active = value;
            if (building > 0 || gameObject.template)
                return;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] == tree[i].activeInHierarchy)
                    continue;
                foreach (MonoBehaviour behaviour in tree[i].components.OfType<MonoBehaviour>().ToList())
                {
                    if (value)
                        Enable(behaviour);
                    else
                        Disable(behaviour);
                }
            }
        }

        private static void Enable(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnEnable");
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.awoken && behaviour.enabled)
                Send(behaviour, "OnDisable");
            foreach (Routine routine in routines.Where(r => r.owner == (object)behaviour))
                routine.done = true;
        }

        internal static void DestroyObject(GameObject gameObject)
        {
            if (gameObject.destroyed)
                return;
            foreach (GameObject part in Tree(gameObject))
            {
                foreach (Component component in part.components.ToList())
                    DestroyComponent(component);
                part.destroyed = true;
            }
            gameObject.transform.SetParent(null, false);
        }

        internal static void DestroyComponent(Component component)
        {
            if (component.destroyed)
                return;
            if (component is MonoBehaviour behaviour && !component.gameObject.template)
            {
                if (component.gameObject.activeInHierarchy)
                    Disable(behaviour);
                if (behaviour.awoken)
                    Send(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        private static List<GameObject> Tree(GameObject root)
        {
            List<GameObject> tree = new List<GameObject> { root };
            foreach (Transform child in root.transform.children.ToList())
                tree.AddRange(Tree(child.gameObject));
            return tree;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return components.OfType<MonoBehaviour>().Where(Live).ToList();
        }

        private static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>A deep copy: new script instances with their serialized fields, references into the copied hierarchy remapped.</summary>
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            building++;
            GameObject copy;
            try
            {
                copy = Copy(source, parent, map, pairs);
                copy.name = source.name + "(Clone)";
                foreach ((Component from, Component to) in pairs)
                    CopyFields(from, to, map);
            }
            finally
            {
                building--;
            }
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            if (building == 0 && !copy.template)
                Wake(Tree(copy));
            return (T)map[original];
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            copy.transform.SetParent(parent, false);
            foreach (Component component in source.components.Skip(1))
            {
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                Added(added, false);
                map[component] = added;
                pairs.Add((component, added));
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            if (from is Behaviour behaviour)
                ((Behaviour)to).enabled = behaviour.enabled;
            for (Type type = from.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Behaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields of every type are copied here, dictionaries included, while
                    // Unity copies only the fields it can serialize and leaves the others at their
                    // initial values in the clone.
                    if (field.IsInitOnly || (script && !field.IsPublic && !field.IsDefined(typeof(SerializeField))))
                        continue;
                    object value = field.GetValue(from);
                    // UnityEvent fields are skipped, so the copy keeps whatever its field
                    // initializer built, while Unity copies the persistent listeners.
                    if (value is Events.UnityEventBase)
                        continue;
                    field.SetValue(to, Remap(value, map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object reference)
                return map.TryGetValue(reference, out Object copy) ? copy : reference;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // Any other object, a plain class instance included, ends up shared by the original
            // and the copy, while Unity gives the copy its own instance of a serializable class.
            return value;
        }

        private static void Wake(List<GameObject> created)
        {
            foreach (GameObject gameObject in created)
            {
                if (gameObject.destroyed || !gameObject.activeInHierarchy)
                    continue;
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                    Enable(behaviour);
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject gameObject in objects.ToList())
            {
                if (!gameObject.transform.root.gameObject.kept)
                    DestroyObject(gameObject);
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            int first = objects.Count;
            building++;
            try
            {
                scenes[name]();
            }
            finally
            {
                building--;
            }
            Wake(objects.Skip(first).ToList());
        }
        #endregion

        #region messages and coroutines
        private static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            string key = type.FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }
                methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(behaviour, arguments);
                if (result is IEnumerator routine)
                    StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogError("Exception in " + type.Name + "." + message + ": " + exception.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            foreach (Routine routine in routines.Where(r => r.owner == (object)owner && r.body == body))
                routine.done = true;
        }

        private static void Advance(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    routine.done = true;
                    return;
                }
            }
            catch (Exception exception)
            {
                routine.done = true;
                Debug.LogError("Exception in coroutine of " + routine.owner.GetType().Name + ": " + exception);
                return;
            }
            routine.frame = frame;
            // Any other yielded value, a nested IEnumerator or a Coroutine included, waits one
            // frame here, while Unity waits for the nested routine to finish.
            if (routine.body.Current is WaitForSeconds wait)
                routine.until = time + wait.seconds;
            else if (routine.body.Current is WaitForSecondsRealtime realtimeWait)
                routine.until = time + realtimeWait.seconds;
            else
                routine.until = 0.0;
        }
        #endregion

        #region physics
        private static void StepTriggers()
        {
            List<Collider2D> colliders = EnabledColliders();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Any two enabled colliders whose boxes overlap send trigger messages here,
                    // with no check for a trigger flag or a Rigidbody2D, both of which Unity
                    // requires.
                    if (colliders[i].bounds.Intersects(colliders[j].bounds))
                        now.Add(colliders[i].id < colliders[j].id ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = contacts;
            contacts = now;
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !before.Contains(p)).ToList())
            {
                SendTrigger(a, "OnTriggerEnter2D", b);
                SendTrigger(b, "OnTriggerEnter2D", a);
            }
            foreach ((Collider2D a, Collider2D b) in before.Where(p => !now.Contains(p)).ToList())
            {
                SendTrigger(a, "OnTriggerExit2D", b);
                SendTrigger(b, "OnTriggerExit2D", a);
            }
        }

        /// <summary>The colliders that take part in triggers and overlap queries.</summary>
        internal static List<Collider2D> EnabledColliders()
        {
            return FindAll<Collider2D>().Where(c => c.enabled).ToList();
        }

        private static void SendTrigger(Collider2D self, string message, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                // Only live scripts get trigger messages here, while Unity sends them to disabled
                // scripts too.
                if (Live(behaviour))
                    Send(behaviour, message, other);
            }
        }
        #endregion
    }
}
