// Stand-in for Unity (UnityEngine): the engine's own loop, lifecycle calls, main-thread context and scene loading.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Stand-in only: the host drives the engine through this class.
    public static class EngineLoop
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        // While above 0 (scene builder, Instantiate), Awake/OnEnable wait for the sweep that follows.
        internal static int hold;
        internal static int mainThreadId;
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static MainThreadContext context;
        static Assembly[] initAssemblies = Array.Empty<Assembly>();
        static bool inFrame, sceneLoaded;
        static string pendingScene;

        public static bool QuitRequested { get; internal set; }

        public static void Boot(params Assembly[] assemblies)
        {
            Reset();
            initAssemblies = assemblies;
            RunInitializers(true);
        }

        public static void Reset()
        {
            Transform[] all = Transform.roots.ToArray();
            Transform.roots.Clear();
            components.Clear();
            Coroutines.Clear();
            foreach (Transform t in all)
                Kill(t.gameObject);
            doomed.Clear();
            hold = 0;
            scenes.Clear();
            pendingScene = null;
            sceneLoaded = false;
            initAssemblies = Array.Empty<Assembly>();
            Triggers.Reset();
            Resources.Reset();
            AsyncOperation.Reset();
            Time.Reset();
            Input.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Application.absoluteURL = "";
            QuitRequested = false;
            EventSystems.EventSystem.current = null;
            context?.Abandon();
            context = null;
            Install();
        }

        static void Install()
        {
            if (context == null)
            {
                context = new MainThreadContext();
                mainThreadId = Thread.CurrentThread.ManagedThreadId;
            }
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Frame(float deltaTime)
        {
            Install();
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.Advance();
                foreach (Component c in components.ToArray())
                {
                    if (!c.started && c.enableCalled && !c.destroyed)
                    {
                        c.started = true;
                        Call(c, "Start");
                    }
                }
                // Of the per-frame messages, this loop sends only Start, Update and LateUpdate.
                // Unity also calls FixedUpdate on its own fixed timestep, which this loop does
                // not.
                Phase("Update");
                Coroutines.Step();
                Triggers.Step();
                Phase("LateUpdate");
                context.Run();
                AsyncOperation.FireCompleted();
                RunDestroys();
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    LoadNow(scene);
                    RunDestroys();
                }
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void RunPosted() => context?.Run();

        static void Phase(string method)
        {
            foreach (Component c in components.ToArray())
                if (c.started && c.enableCalled && !c.destroyed)
                    Call(c, method);
        }

        // Finds a lifecycle or message method by name, public or not, declared anywhere up the class chain; the
        // most derived declaration is taken, and invoking it dispatches to the most derived override.
        internal static bool Call(Component c, string method, object arg = null, Type argType = null)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, method, argType), out MethodInfo m))
            {
                Type[] args = argType == null ? Type.EmptyTypes : new[] { argType };
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                methods[(type, method, argType)] = m;
            }
            if (m == null)
                return false;
            try
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, argType == null ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Awaken(Component c)
        {
            if (hold > 0 || c.destroyed)
                return;
            if (!c.awakened)
            {
                c.awakened = true;
                Call(c, "Awake");
            }
            if (!c.enableCalled && c.isOn && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        // Awake then OnEnable per component, in hierarchy order, while the object stays active.
        internal static void Activate(GameObject go)
        {
            if (hold > 0 || go.destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                    return;
                Awaken(c);
            }
            foreach (Transform t in go.transform.children.ToArray())
                Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    Call(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                    Coroutines.StopAll(mb);
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf)
                    Deactivate(t.gameObject);
        }

        internal static void Switch(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive && !now)
                Deactivate(go);
            else if (!wasActive && now)
                Activate(go);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is object && !obj.destroyed)
                doomed.Add((obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            float now = Time.time;
            var due = doomed.Where(d => d.due <= now).ToList();
            doomed.RemoveAll(d => d.due <= now);
            foreach (var d in due)
                DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                CallOnDestroy(go);
                (go.transform._parent?.children ?? Transform.roots).Remove(go.transform);
                Kill(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError($"Can't destroy Transform component of '{obj.name}'.");
            }
            else if (obj is Component c)
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    Call(c, "OnDisable");
                }
                if (c.awakened)
                    Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Kill(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awakened && !c.destroyed)
                    Call(c, "OnDestroy");
            foreach (Transform t in go.transform.children.ToArray())
                CallOnDestroy(t.gameObject);
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.components)
                Kill(c);
            foreach (Transform t in go.transform.children)
                Kill(t.gameObject);
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (!(c is Transform))
                components.Remove(c);
            if (c is MonoBehaviour mb)
                Coroutines.StopAll(mb);
            c.destroyed = true;
        }

        /// <summary>
        /// Unity documents that SceneManager.LoadScene takes effect in the next frame. Here a call
        /// outside a frame loads at once, and a call inside a frame loads before that same frame
        /// returns.
        /// </summary>
        internal static void LoadScene(string name)
        {
            if (inFrame)
                pendingScene = name;
            else
                LoadNow(name);
        }

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (Transform t in Transform.roots.ToArray())
                if (!t.gameObject.keepOnLoad)
                    DestroyNow(t.gameObject);
            hold++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                hold--;
            }
            foreach (Transform t in Transform.roots.ToArray())
                Activate(t.gameObject);
            if (!sceneLoaded)
            {
                sceneLoaded = true;
                RunInitializers(false);
            }
        }

        static void RunInitializers(bool beforeSceneLoad)
        {
            // Every load type other than BeforeSceneLoad falls into the after-scene group here,
            // which runs once after the first scene load since Boot. Unity runs its earlier types,
            // such as SubsystemRegistration and AfterAssembliesLoaded, before BeforeSceneLoad.
            IEnumerable<MethodInfo> found = initAssemblies.SelectMany(Types).Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.GetParameters().Length == 0 && m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } a
                    && (a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) == beforeSceneLoad);
            foreach (MethodInfo m in found.ToList())
            {
                try
                {
                    m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        // Work posted from any thread runs on the main thread during a frame (or RunPosted); Send from the main
        // thread runs inline, from another thread it waits for that.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state, ManualResetEventSlim done)> _queue =
                new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state, null));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                _queue.Enqueue((d, state, done));
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            // Only what was queued when the run began; work posted meanwhile waits for the next run.
            internal void Run()
            {
                for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out var work); n--)
                {
                    try
                    {
                        work.callback(work.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    finally
                    {
                        work.done?.Set();
                    }
                }
            }

            internal void Abandon()
            {
                while (_queue.TryDequeue(out var work))
                    work.done?.Set();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Stand-in only: scenes are built in code by the host under a name.
        public static void RegisterScene(string name, Action build) => EngineLoop.scenes[name] = build;

        // During a frame the load happens at its end; otherwise at once.
        public static void LoadScene(string sceneName) => EngineLoop.LoadScene(sceneName);
    }
}
