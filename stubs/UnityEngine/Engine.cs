// The engine stand-in's frame loop: what the Unity player does for a scene. The host (example/ and
// the tests) registers scene builders, loads a scene and steps frames; this class runs the
// components' messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable),
// coroutines, invoked methods and deferred destruction in Unity's order. It is not Unity API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        // What each phase of the frame visits, kept as components come and go (so that a frame does
        // not scan every component): the behaviours that have each per-frame message, those not
        // started yet, those with invoked methods, and the engine's own components that update.
        static readonly string[] frameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        static readonly List<MessageTarget>[] messageTargets = { new List<MessageTarget>(), new List<MessageTarget>(), new List<MessageTarget>(), new List<MessageTarget>() };
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> invokers = new List<MonoBehaviour>();
        static readonly List<Component> engineUpdaters = new List<Component>();
        static readonly Dictionary<Type, bool> updatesInEngine = new Dictionary<Type, bool>();
        static bool listsNeedCompact;
        static int pass;
        static bool inPass;
        static string pendingScene;
        static bool loading;
        static float fixedAccumulator;

        /// <summary>Seconds of unscaled time that one frame takes.</summary>
        public static float frameTime = 0.02f;

        /// <summary>Name of the scene that is loaded now.</summary>
        public static string ActiveScene { get; private set; } = "";

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>How many errors and exceptions have been logged since the start.</summary>
        public static int ErrorCount
        {
            get { return Debug.errorCount; }
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return name != null && sceneBuilders.ContainsKey(name);
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Ends the current scene and builds the named one at once.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            ClearComponents();
            destroyQueue.Clear();
            ActiveScene = name;
            Time.OnSceneLoaded();
            loading = true;
            try
            {
                sceneBuilders[name]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy) AwakenComponents(go);
            }
        }

        /// <summary>Starts the program over: no scene, time at zero, no input, settings read again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            ClearComponents();
            destroyQueue.Clear();
            PhysicsWorld.Reset();
            pendingScene = null;
            fixedAccumulator = 0f;
            ActiveScene = "";
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Cursor.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            SystemInfo.reportedFrequency = null;
            PlayerPrefs.Reload();
        }

        /// <summary>Host: names a layer (0 to 31), as the project's layer settings do; LayerMask looks names up here.</summary>
        public static void SetLayerName(int layer, string name)
        {
            PhysicsLayers.SetName(layer, name);
        }

        /// <summary>Host: seeds UnityEngine.Random, so that a run can be repeated exactly.</summary>
        public static void SeedRandom(int seed)
        {
            Random.Seed(seed);
        }

        /// <summary>Host: the processor clock that SystemInfo reports from now on, in place of this machine's.</summary>
        public static void SetProcessorFrequency(int mhz)
        {
            SystemInfo.reportedFrequency = mhz;
        }

        /// <summary>Makes a GameObject that is an asset (a prefab): it is in no scene and runs nothing.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (pendingScene != null) LoadScene(pendingScene);
            CompactLists();
            Time.BeginFrame(frameTime);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                CallAll(0);
                PhysicsWorld.Step(Time.fixedDeltaTime);
                Coroutines.Resume(true);
                Time.EndFixed();
            }
            CallAll(1);
            RunInvocations();
            Coroutines.Resume(false);
            UpdateEngineComponents();
            CallAll(2);
            // OnGUI is called once a frame here; Unity calls it once per GUI event, so at least
            // twice a frame, for layout and for repaint.
            CallAll(3);
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void RunSeconds(float seconds)
        {
            Run(Mathf.CeilToInt(seconds / frameTime - 1e-4f));
        }

        /// <summary>The live GameObjects of the scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => !go.destroyed && !go.isAsset).ToArray();
        }

        /// <summary>The live components of the scene, in the order they were made.</summary>
        public static IEnumerable<T> SceneComponents<T>()
        {
            return components.Where(c => !Gone(c)).OfType<T>().ToArray();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            foreach (Component c in go.components)
            {
                if (!(c is Transform)) Track(c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.owner.isAsset) return;
            Track(c);
            if (!loading && c.owner.activeInHierarchy) Awaken(c);
        }

        /// <summary>A component joins the scene: it goes on the lists of the frame phases that concern it.</summary>
        static void Track(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                if (!mb.started) unstarted.Add(mb);
                for (int i = 0; i < frameMessages.Length; i++)
                {
                    MessageTarget target = MessageTarget.For(mb, frameMessages[i]);
                    if (target != null) messageTargets[i].Add(target);
                }
                if (mb.invocations.Count > 0) NoteInvocations(mb);
            }
            if (UpdatesInEngine(c.GetType())) engineUpdaters.Add(c);
        }

        static bool UpdatesInEngine(Type type)
        {
            if (!updatesInEngine.TryGetValue(type, out bool updates))
            {
                MethodInfo method = type.GetMethod("EngineUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
                updates = method != null && method.DeclaringType != typeof(Component);
                updatesInEngine[type] = updates;
            }
            return updates;
        }

        /// <summary>The behaviour has methods to invoke; RunInvocations visits it until it has none.</summary>
        internal static void NoteInvocations(MonoBehaviour mb)
        {
            if (mb.listedAsInvoker || mb.owner == null || mb.owner.isAsset) return;
            mb.listedAsInvoker = true;
            invokers.Add(mb);
        }

        static bool Gone(Component c)
        {
            return c.destroyed || c.owner == null || c.owner.isAsset;
        }

        static void ClearComponents()
        {
            components.Clear();
            foreach (List<MessageTarget> list in messageTargets) list.Clear();
            unstarted.Clear();
            foreach (MonoBehaviour mb in invokers) mb.listedAsInvoker = false;
            invokers.Clear();
            engineUpdaters.Clear();
            listsNeedCompact = false;
        }

        /// <summary>Drops the components that were destroyed or moved into an asset since the last frame.</summary>
        static void CompactLists()
        {
            if (!listsNeedCompact) return;
            listsNeedCompact = false;
            objects.RemoveAll(go => go.destroyed || go.isAsset);
            components.RemoveAll(Gone);
            foreach (List<MessageTarget> list in messageTargets) list.RemoveAll(t => Gone(t.behaviour));
            unstarted.RemoveAll(Gone);
            engineUpdaters.RemoveAll(Gone);
        }

        /// <summary>Puts a hierarchy that was built as an asset into the scene and wakes it.</summary>
        internal static void AddToScene(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = false;
                Register(t.gameObject);
            }
            if (!loading && root.activeInHierarchy) AwakenComponents(root);
        }

        static void AwakenComponents(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                GameObject go = t.gameObject;
                foreach (Component c in go.components.ToArray())
                {
                    if (!go.activeInHierarchy || c.destroyed) continue;
                    if (!c.awoken) Awaken(c);
                    else if ((!(c is Behaviour b) || b.enabled) && !c.enableCalled) CallEnable(c);
                }
            }
        }

        static void Awaken(Component c)
        {
            c.awoken = true;
            c.EngineAwake();
            if (c is MonoBehaviour) Messages.Call(c, "Awake");
            if (!c.destroyed && c.owner.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) CallEnable(c);
        }

        static void CallEnable(Component c)
        {
            c.enableCalled = true;
            c.enabledInPass = inPass ? pass : 0;
            c.EngineEnable();
            if (c is MonoBehaviour) Messages.Call(c, "OnEnable");
        }

        static void CallDisable(Component c)
        {
            c.enableCalled = false;
            c.EngineDisable();
            if (c is MonoBehaviour) Messages.Call(c, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || go.isAsset || loading) return;
            if (now)
            {
                AwakenComponents(go);
                return;
            }
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c.enableCalled) CallDisable(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            if (!go.isAsset && go.transform.root.gameObject.isAsset)
            {
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.isAsset = true;
                    listsNeedCompact = true;
                }
                return;
            }
            ActiveChanged(go, wasActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || b.owner.isAsset || loading || !b.awoken || !b.owner.activeInHierarchy) return;
            if (b.enabled && !b.enableCalled) CallEnable(b);
            else if (!b.enabled && b.enableCalled) CallDisable(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.time + 1e-5f).ToArray();
            destroyQueue.RemoveAll(p => p.Value <= Time.time + 1e-5f);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                listsNeedCompact = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.enableCalled) CallDisable(c);
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (c.awoken) Messages.Call(c, "OnDestroy");
            }
            c.EngineDestroy();
            c.destroyed = true;
            listsNeedCompact = true;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.started && mb.enabled && !mb.owner.isAsset && mb.owner.activeInHierarchy;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                // Start may make new behaviours; they are appended and started in this pass.
                for (int i = 0; i < unstarted.Count; i++)
                {
                    MonoBehaviour mb = unstarted[i];
                    if (mb.started || Gone(mb) || !mb.awoken || !mb.enabled || !mb.owner.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    Messages.Call(mb, "Start");
                }
                unstarted.RemoveAll(mb => mb.started || Gone(mb));
            }
        }

        static void CallAll(int message)
        {
            List<MessageTarget> targets = messageTargets[message];
            // Behaviours made or enabled during this pass are not called until the next frame.
            int count = targets.Count;
            pass++;
            inPass = true;
            try
            {
                for (int i = 0; i < count && i < targets.Count; i++)
                {
                    MessageTarget target = targets[i];
                    if (Runs(target.behaviour) && target.behaviour.enabledInPass != pass) target.Invoke();
                }
            }
            finally
            {
                inPass = false;
            }
        }

        /// <summary>The engine's own per-frame work (animation, sound, navigation), after the coroutines.</summary>
        static void UpdateEngineComponents()
        {
            int count = engineUpdaters.Count;
            for (int i = 0; i < count && i < engineUpdaters.Count; i++)
            {
                Component c = engineUpdaters[i];
                if (Gone(c) || !c.enableCalled && c is Behaviour || !c.owner.activeInHierarchy) continue;
                c.EngineUpdate();
            }
        }

        static void RunInvocations()
        {
            int count = invokers.Count;
            for (int i = 0; i < count && i < invokers.Count; i++)
            {
                MonoBehaviour mb = invokers[i];
                if (mb.destroyed || !mb.owner.activeInHierarchy || mb.invocations.Count == 0) continue;
                foreach (Invocation call in mb.invocations.ToArray())
                {
                    if (Time.time < call.dueTime || !mb.invocations.Contains(call)) continue;
                    if (call.repeatRate > 0f) call.dueTime += call.repeatRate;
                    else mb.invocations.Remove(call);
                    Messages.Call(mb, call.methodName);
                }
            }
            invokers.RemoveAll(mb =>
            {
                if (mb.invocations.Count > 0 && !Gone(mb)) return false;
                mb.listedAsInvoker = false;
                return true;
            });
        }
    }

    /// <summary>A behaviour and its method for one per-frame message, called through a delegate.</summary>
    internal sealed class MessageTarget
    {
        public readonly MonoBehaviour behaviour;
        readonly Action call;
        readonly string name;

        MessageTarget(MonoBehaviour behaviour, string name, Action call)
        {
            this.behaviour = behaviour;
            this.name = name;
            this.call = call;
        }

        /// <summary>The target for the message, or null when the behaviour's type has no such method.</summary>
        public static MessageTarget For(MonoBehaviour mb, string name)
        {
            MethodInfo method = Messages.Find(mb.GetType(), name);
            if (method == null) return null;
            Action call = method.GetParameters().Length == 0 && method.ReturnType == typeof(void)
                ? (Action)Delegate.CreateDelegate(typeof(Action), mb, method)
                : null;
            return new MessageTarget(mb, name, call);
        }

        public void Invoke()
        {
            if (call == null)
            {
                Messages.Call(behaviour, name);
                return;
            }
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Finds and calls message methods by name, private ones too, as Unity does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        public static bool Call(Component target, string name, object arg = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null) return false;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        public static bool Send(GameObject go, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                received |= Call(mb, name, arg);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
            return received;
        }
    }
}
