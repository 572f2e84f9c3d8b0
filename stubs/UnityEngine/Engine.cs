// Stand-in for Unity's player loop: lifecycle, message dispatch, coroutines, destroy, clone, Time, Debug, and the host-facing EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Wait wait;
        internal double resumeAt;
        internal int yieldFrame;
        internal Coroutine waitingOn;

        internal enum Wait { Running, NextFrame, Seconds, EndOfFrame, Nested }
    }

    public static class Time
    {
        private static float scale = 1f;

        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Equals deltaTime here; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here; in Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Engine.Write(LogType.Log, message); }
        public static void LogWarning(object message) { Engine.Write(LogType.Warning, message); }
        public static void LogError(object message) { Engine.Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Engine.Write(LogType.Exception, exception); }
    }

    /// <summary>
    /// The host's side of the engine (the Unity player's part): frame stepping, scenes, clicks, settings,
    /// captured log. Game code never calls this.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>Default frame length in seconds (unscaled).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Every log line ("Log: ...", "Warning: ...", "Error: ...", "Exception: ..."), oldest first.</summary>
        public static readonly List<string> Log = new List<string>();

        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.dataPathOverride = value; }
        }

        public static GameObject[] AllObjects { get { return Engine.Objects.Where(g => !g.destroyed).ToArray(); } }

        /// <summary>Destroys every object and clears scenes, coroutines, time, input and log.</summary>
        public static void Reset() { Engine.Reset(); }

        /// <summary>Registers the builder that LoadScene(name) runs (the stand-in for the scene's data).</summary>
        public static void RegisterScene(string name, Action builder) { SceneManagement.SceneManager.builders[name] = builder; }

        public static void Frame() { Engine.Frame(FrameTime); }

        /// <summary>Runs frames of FrameTime covering the given seconds (unscaled).</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < n; i++)
            {
                Engine.Frame(FrameTime);
            }
        }

        /// <summary>
        /// A prefab: an object outside the scene (no lifecycle, never found) whose clones are active.
        /// With a parent, a child of a prefab; components are added after parenting.
        /// </summary>
        public static GameObject NewPrefab(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, parent != null);
            if (parent == null)
            {
                go.isAsset = true;
            }
            else
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>The first active object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// Taps the first active object of that name with an enabled Collider2D: OnMouseEnter, OnMouseDown,
        /// OnMouseUp, OnMouseUpAsButton, OnMouseExit now; mouse button 0 reads as released during the next frame.
        /// </summary>
        public static bool Click(string name)
        {
            GameObject target = Touchable(name);
            if (target == null)
            {
                return false;
            }
            Input.mousePositionRaw = Camera.main.WorldToScreenPoint(target.transform.position);
            target.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
            Input.pendingMouseUp.Add(0);
            return true;
        }

        /// <summary>
        /// Swipes across the first such object by dx world units: OnMouseDown, a frame, then
        /// OnMouseDrag and OnMouseUp at the end point.
        /// </summary>
        public static bool Drag(string name, float dx)
        {
            GameObject target = Touchable(name);
            if (target == null)
            {
                return false;
            }
            Vector3 start = target.transform.position;
            Input.mousePositionRaw = Camera.main.WorldToScreenPoint(start);
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            Frame();
            Input.mousePositionRaw = Camera.main.WorldToScreenPoint(start + new Vector3(dx, 0f, 0f));
            target.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            return true;
        }

        private static GameObject Touchable(string name)
        {
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponents<Collider2D>().Any(c => c.enabled));
        }

        /// <summary>Presses and releases a key (the Android back key is Escape): Input.GetKeyUp reads it during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.pendingKeyUp.Add(key); }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to every live script.</summary>
        public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", true, paused); }

        /// <summary>The app is closed: OnApplicationQuit to every live script.</summary>
        public static void Quit() { Engine.SendToAll("OnApplicationQuit", false, null); }

        /// <summary>Whether the game called Application.Quit.</summary>
        public static bool QuitRequested { get { return Application.quitRequested; } }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static double time;
        internal static int frame;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> methodCache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (EngineHost.Log)
            {
                EngineHost.Log.Add(type + ": " + text);
            }
            if (type == LogType.Error || type == LogType.Exception)
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            else
            {
                Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
        }

        internal static void Reset()
        {
            DestroyRoots();
            Objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            SceneManagement.SceneManager.builders.Clear();
            SceneManagement.SceneManager.pending.Clear();
            time = 0;
            frame = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Input.Reset();
            Camera.defaultCamera = null;
            Resources.cache.Clear();
            EngineHost.Log.Clear();
        }

        /// <summary>Destroys every root object (with its children) now.</summary>
        internal static void DestroyRoots()
        {
            foreach (GameObject go in Objects.Where(g => !g.destroyed && g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
        }

        // ---- hierarchy and activation ----

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            if (go.destroyed)
            {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                AddSubtree(child.gameObject, list);
            }
        }

        internal static void ApplyActivation(List<GameObject> subtree, bool[] was)
        {
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject go = subtree[i];
                bool now = go.activeInHierarchy;
                if (go.destroyed || now == was[i])
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (now)
                    {
                        if (!go.activeInHierarchy)
                        {
                            break;
                        }
                        Activate(c);
                    }
                    else
                    {
                        Deactivate(c);
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
            }
            Behaviour b = c as Behaviour;
            if (b != null && !b.destroyed && b.enabled && !b.enableCalled && c.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                b.EngineEnable();
            }
        }

        private static void Deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enableCalled)
            {
                b.enableCalled = false;
                b.EngineDisable();
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(co => co.owner == mb);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> subtree = Subtree(go);
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Deactivate(c);
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed)
                        {
                            c.EngineDestroy();
                        }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    Objects.Remove(g);
                }
                Transform p = go.transform.parentRaw;
                if (p != null)
                {
                    p.children.Remove(go.transform);
                }
            }
            else if (comp != null)
            {
                Deactivate(comp);
                if (comp.awoken)
                {
                    comp.EngineDestroy();
                }
                comp.destroyed = true;
                if (comp.gameObject != null)
                {
                    comp.gameObject.components.Remove(comp);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // ---- messages ----

        internal static List<MethodInfo> Methods(Type type, string name)
        {
            Dictionary<string, List<MethodInfo>> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, List<MethodInfo>>();
                for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            List<MethodInfo> list;
                            if (!byName.TryGetValue(m.Name, out list))
                            {
                                byName[m.Name] = list = new List<MethodInfo>();
                            }
                            list.Add(m);
                        }
                    }
                }
                methodCache[type] = byName;
            }
            List<MethodInfo> found;
            return byName.TryGetValue(name, out found) ? found : null;
        }

        private static bool Accepts(Type p, object value)
        {
            return value == null ? (!p.IsValueType || Nullable.GetUnderlyingType(p) != null) : p.IsInstanceOfType(value);
        }

        /// <summary>The method a message with (or without) that argument would call.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool hasArg, object value)
        {
            List<MethodInfo> list = Methods(type, name);
            if (list == null)
            {
                return null;
            }
            if (hasArg)
            {
                MethodInfo one = list.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
                if (one != null)
                {
                    return one;
                }
            }
            return list.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        /// <summary>Lifecycle message: a parameterless method of that name, if any.</summary>
        internal static void Call(object target, string name)
        {
            List<MethodInfo> list = Methods(target.GetType(), name);
            MethodInfo m = list == null ? null : list.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null)
            {
                Run(target, m, new object[0], name);
            }
        }

        /// <summary>Calls a message method; false when the target has no method of that name.</summary>
        internal static bool Invoke(object target, string name, bool hasArg, object value, AnimationEvent evt = null)
        {
            List<MethodInfo> list = Methods(target.GetType(), name);
            if (list == null)
            {
                return false;
            }
            MethodInfo m = null;
            object[] args = new object[0];
            if (evt != null)
            {
                foreach (MethodInfo x in list.Where(x => x.GetParameters().Length == 1))
                {
                    object a = evt.ArgumentFor(x.GetParameters()[0].ParameterType);
                    if (Accepts(x.GetParameters()[0].ParameterType, a))
                    {
                        m = x;
                        args = new[] { a };
                        break;
                    }
                }
                m = m ?? list.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            else
            {
                m = FindMethod(target.GetType(), name, hasArg, value);
                if (m != null && m.GetParameters().Length == 1)
                {
                    args = new[] { value };
                }
            }
            if (m == null)
            {
                Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name
                    + (hasArg ? ": the parameter does not match." : ": calling function " + name + " with no parameters but the function requires 1."));
                return true;
            }
            Run(target, m, args, name);
            return true;
        }

        private static void Run(object target, MethodInfo m, object[] args, string name)
        {
            try
            {
                IEnumerator routine = m.Invoke(target, args) as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    StartCoroutine(mb, routine, name);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Calls the message on each live script of the object; false when none has a method of that name.</summary>
        internal static bool Deliver(GameObject target, string name, bool hasArg, object value, AnimationEvent evt = null)
        {
            bool received = false;
            foreach (Component c in target.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Invoke(c, name, hasArg, value, evt);
                }
            }
            return received;
        }

        internal static void Send(GameObject go, string name, bool hasArg, object value, SendMessageOptions options, bool broadcast)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (GameObject target in broadcast ? Subtree(go) : new List<GameObject> { go })
            {
                if (target.activeInHierarchy)
                {
                    received |= Deliver(target, name, hasArg, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver! (object '" + go.name + "')");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '"
                    + (ReferenceEquals(owner, null) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.wait = Coroutine.Wait.Running;
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(new List<Coroutine> { c });
                    return;
                }
                object y = c.routine.Current;
                if (y is IEnumerator)
                {
                    y = StartCoroutine(c.owner, (IEnumerator)y, null);
                    if (c.done)
                    {
                        return;
                    }
                }
                Coroutine nested = y as Coroutine;
                if (nested != null)
                {
                    if (nested.done)
                    {
                        continue;
                    }
                    c.wait = Coroutine.Wait.Nested;
                    c.waitingOn = nested;
                    return;
                }
                // Resumed in the order they yielded, as Unity does: a routine started by another
                // and yielding first also resumes first.
                coroutines.Remove(c);
                coroutines.Add(c);
                c.yieldFrame = frame;
                if (y is WaitForSeconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeAt = time + ((WaitForSeconds)y).seconds;
                }
                else
                {
                    c.wait = y is WaitForEndOfFrame ? Coroutine.Wait.EndOfFrame : Coroutine.Wait.NextFrame;
                }
                return;
            }
        }

        private static void Finish(List<Coroutine> ended)
        {
            foreach (Coroutine c in ended)
            {
                c.done = true;
                coroutines.Remove(c);
            }
            foreach (Coroutine c in ended)
            {
                foreach (Coroutine w in coroutines.Where(w => w.waitingOn == c).ToList())
                {
                    if (!w.done && w.waitingOn == c)
                    {
                        w.waitingOn = null;
                        Step(w);
                    }
                }
            }
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            List<Coroutine> stop = coroutines.Where(c => !c.done && which(c)).ToList();
            if (stop.Count > 0)
            {
                Finish(stop);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            List<Coroutine> ready = coroutines.Where(c => !c.done && (endOfFrame
                ? c.wait == Coroutine.Wait.EndOfFrame
                : c.yieldFrame < frame && (c.wait == Coroutine.Wait.NextFrame || (c.wait == Coroutine.Wait.Seconds && time >= c.resumeAt - 1e-6)))).ToList();
            foreach (Coroutine c in ready)
            {
                if (!c.done)
                {
                    Step(c);
                }
            }
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null)
            {
                Object copy = (Object)Serialization.New(original.GetType());
                Serialization.CopyFields(original, copy, o => o);
                copy.name = original.name + "(Clone)";
                ScriptableObject.Wake(copy);
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> sources = Subtree(src);
            List<GameObject> clones = new List<GameObject>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            foreach (GameObject s in sources)
            {
                GameObject d = new GameObject(s.name, true);
                d.activeRaw = s.activeSelf;
                d.tag = s.tag;
                d.layer = s.layer;
                map[s] = d;
                clones.Add(d);
                if (s != src)
                {
                    Transform p = (Transform)map[s.transform.parentRaw];
                    d.transform.parentRaw = p;
                    p.children.Add(d.transform);
                }
                foreach (Component c in s.components)
                {
                    if (c.destroyed)
                    {
                        continue;
                    }
                    Component cc = c is Transform ? d.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                    if (!(c is Transform))
                    {
                        cc.m_GameObject = d;
                        d.components.Add(cc);
                    }
                    map[c] = cc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                }
            }
            Func<Object, Object> remap = o =>
            {
                Object r;
                return map.TryGetValue(o, out r) ? r : o;
            };
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                Serialization.CopyFields(p.Key, p.Value, remap);
            }
            GameObject root = clones[0];
            root.name = src.name + "(Clone)";
            if (place)
            {
                root.transform.localPosition = position;
                root.transform.localRotation = rotation;
            }
            ApplyActivation(clones, new bool[clones.Count]);
            return map[original];
        }

        // ---- frame ----

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.components.OfType<MonoBehaviour>().Where(b => b.enableCalled && !b.destroyed));
                }
            }
            return list;
        }

        /// <summary>A per-frame message to every started, enabled behaviour on an active object.</summary>
        private static void CallStarted(string message)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b.started && b.enableCalled && !b.destroyed)
                {
                    Call(b, message);
                }
            }
        }

        /// <summary>A message to every enabled script on an active object, as the player sends app events.</summary>
        internal static void SendToAll(string name, bool hasArg, object value)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                Invoke(b, name, hasArg, value);
            }
        }

        internal static void Frame(float dt)
        {
            frame++;
            // No cap applies, so a long frame gives a long deltaTime; Unity limits deltaTime to
            // Time.maximumDeltaTime, a third of a second by default.
            Time.deltaTime = dt * Time.timeScale;
            time += Time.deltaTime;
            Input.BeginFrame();
            SceneManagement.SceneManager.LoadPending();

            for (int pass = 0; pass < 4; pass++)
            {
                List<MonoBehaviour> fresh = LiveBehaviours().Where(b => !b.started).ToList();
                if (fresh.Count == 0)
                {
                    break;
                }
                foreach (MonoBehaviour b in fresh)
                {
                    if (!b.started && b.enableCalled && !b.destroyed)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                }
            }
            // No FixedUpdate or physics step runs in this loop; Unity calls FixedUpdate on its
            // fixed timestep ahead of Update.
            CallStarted("Update");
            RunCoroutines(false);
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Animation a in go.components.OfType<Animation>().ToArray())
                    {
                        if (a.enableCalled && !a.destroyed)
                        {
                            a.Advance(Time.deltaTime);
                        }
                    }
                }
            }
            CallStarted("LateUpdate");
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
        }
    }
}
