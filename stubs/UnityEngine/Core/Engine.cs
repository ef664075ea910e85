// Stand-in for Unity's player loop: the hidden driver that steps frames and runs messages, coroutines, Invoke, Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static Dictionary<string, Type> PrefabScripts = new Dictionary<string, Type>();
        // Scripts that a prefab holds on a hidden child until the code shows it (set by the Player); a blank child made for one starts inactive.
        public static Func<Type, bool> StartsHidden = t => false;
        // Resources path -> what the missing prefab's inspector held, set on its placeholder once made
        public static Dictionary<string, Action<GameObject>> PrefabSetup = new Dictionary<string, Action<GameObject>>();
        internal static string s_FillPrefab;   // the Resources path of the placeholder prefab whose fields are being filled
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();   // awoken, in creation order
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_Delayed = new List<KeyValuePair<Object, double>>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static string s_PendingScene;
        static AsyncOperation s_PendingOp;
        static bool s_InFrame;
        static bool s_HasQuit;

        sealed class Invocation { public MonoBehaviour Target; public string Method; public double At; public int Frame; }

        static string s_DataDir;
        public static string DataDir
        {
            get
            {
                if (s_DataDir == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    s_DataDir = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".towerpuzzle");
                }
                return s_DataDir;
            }
            set { s_DataDir = value; }
        }

        // ---- driver ----
        public static void Reset()
        {
            foreach (GameObject go in s_Roots.ToArray()) MarkDead(go);
            s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear();
            s_Delayed.Clear(); s_Invokes.Clear();
            s_PendingScene = null; s_PendingOp = null; s_InFrame = false;
            QuitRequested = false; s_HasQuit = false;
            s_FillDepth = 0;
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            Device.AnswerPaid = false;
            Device.Calls.Clear();
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        /// <summary>
        /// Called outside a frame, the scene is built at once, unlike Unity, which finishes a
        /// LoadScene in the next frame. Called inside a frame, the load waits until the end of that
        /// frame, after its queued destroys.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (s_InFrame) RequestLoad(name);
            else DoLoad(name, null);
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            var op = new AsyncOperation();
            if (name == null || !s_Scenes.ContainsKey(name))
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            else { s_PendingScene = name; s_PendingOp = op; }
            return op;
        }

        static void DoLoad(string name, AsyncOperation op)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_Roots.ToArray())
                if (!go.m_DontDestroy) DestroyNow(go);
            Time.LevelLoaded();
            build();
            if (op != null) op.m_Done = true;
        }

        public static void Run(float seconds)
        {
            // Frames are counted at a fixed 1/60 s, so Run(0.5f) steps Math.Round(0.5 / (1/60)) =
            // 30 frames. In Unity, frame length varies.
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Step called inside a frame");
            if (s_HasQuit) return;   // no frame runs after the quit
            s_InFrame = true;
            try
            {
                WWW.WaitPending(10000);
                Time.Advance();
                Input.BeginFrame();
                for (int i = 0; i < s_Delayed.Count; i++)
                    if (Time.s_Time >= s_Delayed[i].Value - 1e-6) { s_DestroyQueue.Add(s_Delayed[i].Key); s_Delayed.RemoveAt(i--); }

                MonoBehaviour[] mbs = s_Behaviours.ToArray();
                foreach (MonoBehaviour mb in mbs)
                    if (!mb.m_Destroyed && mb.m_EnableCalled && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
                foreach (MonoBehaviour mb in mbs)
                    if (!mb.m_Destroyed && mb.m_EnableCalled && mb.m_Started) Call(mb, "Update");

                foreach (Invocation inv in s_Invokes.ToArray())
                {
                    if (Time.s_Time < inv.At - 1e-6 || Time.frameCount <= inv.Frame) continue;
                    s_Invokes.Remove(inv);
                    if (Object.Alive(inv.Target) && !Call(inv.Target, inv.Method))
                        Debug.LogError("Trying to Invoke method: " + inv.Target.GetType().Name + "." + inv.Method + " couldn't be called.");
                }
                foreach (Coroutine co in s_Coroutines.ToArray())
                    if (!co.m_Done && !(co.m_Wait is WaitForEndOfFrame) && Ready(co)) Advance(co);

                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (!mb.m_Destroyed && mb.m_EnableCalled && mb.m_Started) Call(mb, "LateUpdate");

                foreach (Coroutine co in s_Coroutines.ToArray())
                    if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Advance(co);

                while (s_DestroyQueue.Count > 0)
                {
                    Object[] q = s_DestroyQueue.ToArray();
                    s_DestroyQueue.Clear();
                    foreach (Object o in q) DestroyNow(o);
                }
                if (QuitRequested)
                {
                    Quit();   // Application.Quit ends the program after the frame in which it was called
                    return;
                }
                if (s_PendingScene != null)
                {
                    string n = s_PendingScene; AsyncOperation op = s_PendingOp;
                    s_PendingScene = null; s_PendingOp = null;
                    DoLoad(n, op);
                }
                s_Coroutines.RemoveAll(c => c.m_Done);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            finally
            {
                Input.EndFrame();
                s_InFrame = false;
            }
        }

        // Unity's quit: OnApplicationQuit on the active behaviours, then every object destroyed (OnDisable, OnDestroy).
        public static void Quit()
        {
            if (s_HasQuit) return;
            s_HasQuit = true;
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnableCalled) Call(mb, "OnApplicationQuit");
            foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
        }

        // Every live scene object, depth-first in hierarchy order.
        public static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in s_Roots) AddTree(r, list);
            return list;
        }
        static void AddTree(GameObject go, List<GameObject> list)
        {
            if (go.m_Destroyed) return;
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) AddTree(c.m_GameObject, list);
        }

        public static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }

        public static GameObject CreatePlaceholder(string name) { return new GameObject(name) { m_Placeholder = true }; }

        public static void HoldKey(KeyCode key) { Input.s_Pending.Add(key); }

        public static void Click(GameObject go)
        {
            if (!Press(go)) return;
            SendMessage(go, "OnClick", null, false, SendMessageOptions.DontRequireReceiver);
            Lift(go);
        }

        // A finger down on the object's screen point: its OnPress(true). NGUI sends no touch to an inactive object or a disabled collider.
        public static bool Press(GameObject go)
        {
            if (!Object.Alive(go) || !go.activeInHierarchy)
            {
                Debug.LogWarning("Click on an inactive or missing object");
                return false;
            }
            if (go.Find(typeof(Collider)) is Collider collider && !collider.enabled)
            {
                Debug.LogWarning("Click on '" + go.name + "', whose collider is disabled");
                return false;
            }
            MoveTo(go);
            Input.s_MouseDown = true;
            SendMessage(go, "OnPress", true, true, SendMessageOptions.DontRequireReceiver);
            Input.s_MouseDown = false;
            return true;
        }

        // The finger over the object's screen point, as the main camera shows it.
        public static void MoveTo(GameObject go) { Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position); }

        // The finger lifted: OnPress(false) to the object pressed.
        public static void Lift(GameObject go)
        {
            Input.s_MouseUp = true;
            SendMessage(go, "OnPress", false, true, SendMessageOptions.DontRequireReceiver);
            Input.s_MouseUp = false;
        }

        public static void SetClip(Animator animator, string clipName) { animator.m_Clip = clipName; }

        public static IList<string> Triggers(Animator animator) { return animator.m_Triggers; }

        public static void FireEvent(GameObject go, string method)
        {
            if (!Object.Alive(go) || go.Find(typeof(Animator)) == null)
            {
                Debug.LogWarning("FireEvent: '" + (Object.Alive(go) ? go.name : "null") + "' holds no Animator");
                return;
            }
            SendMessage(go, method, null, false, SendMessageOptions.RequireReceiver);
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Most derived declaration of any access level; with an argument a one-parameter overload is preferred.
        internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            if (!s_Methods.TryGetValue(type, out var table)) s_Methods[type] = table = new Dictionary<string, MethodInfo>();
            string key = hasArg ? name + "/1" : name;
            if (table.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null) zero = m;
                    else if (n == 1 && one == null) one = m;
                }
                if (zero != null || one != null) { found = hasArg ? one ?? zero : zero ?? one; break; }
            }
            return table[key] = found;
        }

        internal static object Invoke(MethodInfo m, MonoBehaviour mb, object arg, bool hasArg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { hasArg && arg != null && pt.IsInstanceOfType(arg) ? arg : pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && Object.Alive(mb)) StartCoroutine(mb, e, null);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static bool Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, false);
            if (m == null) return false;
            Invoke(m, mb, null, false);
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasArg, SendMessageOptions options)
        {
            if (!Object.Alive(go) || !go.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, hasArg);
                if (m == null) continue;
                found = true;
                Invoke(m, mb, value, hasArg);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- lifecycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.Alive(go)) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (go.m_Placeholder) FillFields(c);
            if (c is MonoBehaviour mb && !c.m_Destroyed && go.activeInHierarchy && go.inScene) SyncBehaviour(mb, true);
            return c;
        }

        internal static void Sync(GameObject go)
        {
            if (!go.m_Destroyed) SyncTree(go, go.activeInHierarchy && go.inScene);
        }

        static void SyncTree(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                SyncBehaviour(mb, active);
                if (go.m_Destroyed) return;
                if (active) active = go.activeInHierarchy;
            }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (!ch.m_Destroyed && ch.m_Parent == go.m_Transform)
                    SyncTree(ch.m_GameObject, active && ch.m_GameObject.m_ActiveSelf);
        }

        // Brings one behaviour in line with its object's activity: Awake once, then OnEnable/OnDisable; coroutines end on deactivation.
        internal static void SyncBehaviour(MonoBehaviour mb, bool active)
        {
            if (active)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    s_Behaviours.Add(mb);
                    Call(mb, "Awake");
                    if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
                }
                if (mb.m_Enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Call(mb, "OnEnable"); }
                else if (!mb.m_Enabled && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
            }
            else
            {
                if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
                if (mb.m_Coroutines > 0) StopCoroutines(mb, null);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            if (t > 0f) s_Delayed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else s_DestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || obj.m_Dying) return;
            if (obj is GameObject go)
            {
                Teardown(go);
                if (go.m_Destroyed) return;
                Transform t = go.m_Transform;
                if (t.m_Parent != null) RemoveRef(t.m_Parent.m_Children, t);
                else RemoveRef(s_Roots, go);
                t.m_Parent = null;
                MarkDead(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                c.m_Dying = true;
                if (c is MonoBehaviour mb) Ending(mb);
                RemoveRef(c.m_GameObject.m_Components, c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void Teardown(GameObject go)
        {
            go.m_Dying = true;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && !mb.m_Dying) { mb.m_Dying = true; Ending(mb); }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (!ch.m_Destroyed && !ch.m_GameObject.m_Dying) Teardown(ch.m_GameObject);
        }

        static void Ending(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
            if (mb.m_Coroutines > 0) StopCoroutines(mb, null);
            if (mb.m_Awoken) Call(mb, "OnDestroy");
            for (int i = s_Invokes.Count - 1; i >= 0; i--)
                if (ReferenceEquals(s_Invokes[i].Target, mb)) s_Invokes.RemoveAt(i);
        }

        static void MarkDead(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform ch in go.m_Transform.m_Children) MarkDead(ch.m_GameObject);
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static List<Object> FindObjects(Type type, bool first)
        {
            var r = new List<Object>();
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                else foreach (Component c in go.m_Components)
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
                if (first && r.Count > 0) break;
            }
            return r;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> s_Scanned = new HashSet<Assembly>();

        // A component type by simple name, from the loaded assemblies that build on this one.
        internal static Type FindType(string name, Type baseType)
        {
            if (!s_Types.TryGetValue(name, out Type r))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!s_Scanned.Add(a) || a != typeof(Object).Assembly && !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == "UnityEngine"))
                        continue;
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                    foreach (Type t in ts)
                        if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && !s_Types.ContainsKey(t.Name))
                            s_Types[t.Name] = t;
                }
                s_Types.TryGetValue(name, out r);
            }
            return r != null && baseType.IsAssignableFrom(r) ? r : null;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null || !Object.Alive(mb)) return null;
            if (!mb.m_GameObject.activeInHierarchy || !mb.m_GameObject.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_Routine = routine, m_Name = name };
            s_Coroutines.Add(co);
            mb.m_Coroutines++;
            Advance(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string name, object value, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, hasArg);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            if (!mb.m_GameObject.activeInHierarchy || !mb.m_GameObject.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasArg ? value : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(mb, args); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); return null; }
            return StartCoroutine(mb, routine, name);
        }

        // name == null stops all of the behaviour's coroutines; otherwise only those started by that name.
        internal static void StopCoroutines(MonoBehaviour mb, string name)
        {
            foreach (Coroutine co in s_Coroutines)
                if (!co.m_Done && ReferenceEquals(co.m_Owner, mb) && (name == null || co.m_Name == name))
                {
                    co.m_Done = true;
                    mb.m_Coroutines--;
                }
        }

        internal static void Invoke(MonoBehaviour mb, string name, float time)
        {
            s_Invokes.Add(new Invocation { Target = mb, Method = name, At = Time.s_Time + time, Frame = Time.frameCount });
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            if (w is WaitForSeconds) return Time.frameCount > co.m_Frame && Time.s_Time >= co.m_Until - 1e-6;
            if (w is Coroutine inner) return inner.m_Done;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            return Time.frameCount > co.m_Frame;
        }

        static void Advance(Coroutine co)
        {
            if (co.m_Done) return;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more)
            {
                co.m_Done = true;
                co.m_Owner.m_Coroutines--;
                Coroutine w = co.m_Waiter;
                co.m_Waiter = null;
                if (w != null && !w.m_Done && ReferenceEquals(w.m_Wait, co)) Advance(w);
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Frame = Time.frameCount;
            co.m_Wait = y is YieldInstruction || y is WWW ? y : null;
            if (y is WaitForSeconds ws) co.m_Until = Time.s_Time + ws.m_Seconds;
            if (y is Coroutine inner && !inner.m_Done) inner.m_Waiter = co;
        }
    }
}
