// Unity engine stand-in: the player loop that the start program drives. A scene built in code is
// wired first and brought alive by Begin; each Frame then runs mouse events, Start, Update,
// coroutines, OnGUI, the end of the frame and the pending destroys, at a fixed 1/60 s step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool alive, atEndOfFrame;
        static GameObject pressed;

        /// <summary>What OnGUI drew in the last frame.</summary>
        public static readonly List<string> Labels = new List<string>();
        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>The phone: its storage (what Environment answers) and the app's data folder.</summary>
        public static void Configure(string phone, RuntimePlatform platform, string streamingAssets)
        {
            Application.platform = platform;
            Application.persistentDataPath = System.IO.Path.Combine(phone, "data");
            Application.dataPath = System.IO.Path.Combine(phone, "app");
            Application.streamingAssetsPath = streamingAssets;
            AndroidJavaObject.storage = System.IO.Path.Combine(phone, "storage");
            AndroidJavaObject.mediaStore = System.IO.Path.Combine(phone, "mediastore.txt");
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.Directory.CreateDirectory(AndroidJavaObject.storage);
        }

        public static void MakePrefab(GameObject go) => go.prefab = true;

        public static void Begin()
        {
            alive = true;
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null) Wake(go);
            }
        }

        /// <summary>Pointer input for the next frame: a press (on an object, which gets OnMouseDown; by a mouse, no finger), a move, a release.</summary>
        public static void Press(Vector2[] points, GameObject on, bool mouse)
        {
            Input.points = points;
            Input.mouse = mouse;
            Input.held = Input.down = true;
            pressed = on;
        }

        public static void Move(Vector2[] points) => Input.points = points;

        public static void Release()
        {
            Input.last = Input.mousePosition;
            Input.points = new Vector2[0];
            Input.held = false;
            Input.up = true;
        }

        public static void Tilt(Vector3 acceleration) => Input.acceleration = acceleration;

        /// <summary>
        /// Unity's loop also calls FixedUpdate and LateUpdate, but this loop never does, and every
        /// frame moves time on by the same 1/60 s.
        /// </summary>
        public static void Frame()
        {
            if (Time.frameCount > 0) Time.time += Step;
            Time.frameCount++;
            // The object passed to Press gets OnMouseDown and OnMouseUp, whereas Unity picks the
            // object by casting a ray from the pointer.
            if (pressed != null && Input.down) Send(pressed, "OnMouseDown");
            if (pressed != null && Input.up) Send(pressed, "OnMouseUp");
            WebCamTexture.Tick();
            foreach (var b in Running())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in Running())
            {
                if (b.started && Runs(b)) Call(b, "Update");
            }
            Resume(false);
            Labels.Clear();
            foreach (var b in Running())
            {
                // OnGUI runs once per frame here, whereas Unity calls it several times per frame,
                // once for each GUI event such as layout and repaint.
                if (Runs(b)) Call(b, "OnGUI");
            }
            Resume(true);
            foreach (var d in pendingDestroys.ToArray())
            {
                if (d.at > Time.time + 1e-4f) continue;
                pendingDestroys.Remove(d);
                d.obj.DestroyNow();
            }
            behaviours.RemoveAll(b => b.destroyed);
            if (Input.up) pressed = null;
            Input.down = Input.up = false;
        }

        static MonoBehaviour[] Running() => behaviours.ToArray();

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        static void Send(GameObject go, string message)
        {
            foreach (var b in go.GetComponents<MonoBehaviour>())
            {
                if (Runs(b)) Call(b, message);
            }
        }

        /// <summary>Awake (then OnEnable) for the behaviours that have just come alive in the scene.</summary>
        internal static void Wake(GameObject go)
        {
            if (!alive || !go.activeInHierarchy) return;
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (b.awoken || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Call(b, "Awake");
                Call(b, "OnEnable");
            }
        }

        /// <summary>Calls a script's message; an exception is logged and the loop goes on, as in Unity.</summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(b, null) is IEnumerator e) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs a coroutine to its next yield; a nested enumerator runs to its end first.</summary>
        static void Advance(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.frame = Time.frameCount;
                co.endFrame = atEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static void Resume(bool endOfFrame)
        {
            atEndOfFrame = endOfFrame;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                bool ready = endOfFrame
                    ? co.wait is WaitForEndOfFrame && Time.frameCount >= co.endFrame
                    : co.frame < Time.frameCount && (co.wait == null
                        || co.wait is WaitForSeconds && Time.time + 1e-4f >= co.until
                        || co.wait is Coroutine c && c.done);
                if (ready) Advance(co);
            }
            atEndOfFrame = false;
        }

        internal static string PathOf(GameObject go) => go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>Copies the whole hierarchy: references inside it point to the copies, plain objects are copied too.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, true);
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            else
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType());
            t.localPos = source.transform.localPos;
            t.localRot = source.transform.localRot;
            t.localScl = source.transform.localScl;
            var go = new GameObject(source.name, t) { active = source.active, tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cgo = CopyTree(child.gameObject, map);
                cgo.transform.parentTransform = t;
                t.children.Add(cgo.transform);
            }
            return go;
        }

        static readonly Type[] engineTypes = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool component)
        {
            for (var t = from.GetType(); t != null && !(component && engineTypes.Contains(t)); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object) return v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                map[v] = copy;
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v.GetType().Namespace?.StartsWith("System") == true) return v;
            var plain = RuntimeHelpers.GetUninitializedObject(v.GetType());
            map[v] = plain;
            CopyFields(v, plain, map, false);
            return plain;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame, endFrame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed step, whereas Unity's deltaTime is the time the last frame actually took.
        /// </summary>
        public static float deltaTime => Engine.Step;
        public static int frameCount { get; internal set; }
    }
}
