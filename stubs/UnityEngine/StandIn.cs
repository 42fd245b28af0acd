// Stand-in for the Unity engine: the frame loop, the life cycle of behaviours, end-of-frame
// destruction and scene loading (StandIn is stand-in-only API for the host). Also SceneManager.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static string pendingScene;
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static event Action LateTick;

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Time.Advance();
                Input.Advance();
                ForAll(b => !b.started && b.awoken && b.isActiveAndEnabled, b => b.started = true, "Start");
                ForAll(b => b.started && b.isActiveAndEnabled, null, "Update");
                ForAll(b => true, b => b.RunInvokes(), null);
                ForAll(b => b.gameObject.activeInHierarchy, b => b.RunCoroutines(), null);
                ForAll(b => b.started && b.isActiveAndEnabled, null, "LateUpdate");
                foreach (Action tick in LateTick == null ? new Delegate[0] : LateTick.GetInvocationList())
                {
                    Guard(tick);
                }
                DestroyQueued();
                if (pendingScene != null)
                {
                    LoadPendingScene();
                }
            }
        }

        private static void ForAll(Predicate<MonoBehaviour> when, Action<MonoBehaviour> action, string callback)
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
            {
                Walk(root, false, g => all.AddRange(g.GetComponents<MonoBehaviour>()));
            }
            foreach (MonoBehaviour b in all)
            {
                if (!b.gone && when(b))
                {
                    action?.Invoke(b);
                    Call(b, callback);
                }
            }
        }

        private static void LoadPendingScene()
        {
            Action build;
            string scene = pendingScene;
            pendingScene = null;
            kept.RemoveWhere(g => g.gone);
            roots.FindAll(r => !kept.Contains(r)).ForEach(DestroyNow);
            DestroyQueued();
            if (scenes.TryGetValue(scene, out build))
            {
                Guard(build);
            }
            else
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded: no builder is registered for it.");
            }
        }

        internal static void Quit()
        {
            new List<GameObject>(roots).ForEach(DestroyNow);
            DestroyQueued();
            destroyQueue.Clear();
            pendingScene = null;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.exactTime + delay : 0));
        }

        private static void DestroyQueued()
        {
            Predicate<KeyValuePair<Object, double>> due = d => d.Value <= Time.exactTime + 1e-6;
            for (int i = destroyQueue.FindIndex(due); i >= 0; i = destroyQueue.FindIndex(due))
            {
                Object o = destroyQueue[i].Key;
                destroyQueue.RemoveAt(i);
                DestroyNow(o);
            }
        }

        private static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here, whereas Unity logs an error and
            // leaves it in place.
            if (o.gone || o is Transform)
            {
                return;
            }
            Component c = o as Component;
            GameObject go = o as GameObject;
            if ((object)c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && mb.awoken && mb.gameObject.live)
                {
                    DestroyBehaviour(mb, mb.isActiveAndEnabled);
                }
                c.gameObject.components.Remove(c);
            }
            else if ((object)go != null)
            {
                if (go.live && go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                if (go.live)
                {
                    Walk(go, false, g => ForBehaviours(g, b => b.awoken, b => DestroyBehaviour(b, false)));
                }
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.children.Remove(go.transform);
                    go.transform.m_Parent = null;
                }
                roots.Remove(go);
                Walk(go, false, g =>
                {
                    g.gone = true;
                    g.components.ForEach(x => x.gone = true);
                });
            }
            o.gone = true;
        }

        private static void DestroyBehaviour(MonoBehaviour b, bool disable)
        {
            if (disable)
            {
                Call(b, "OnDisable");
            }
            Call(b, "OnDestroy");
            b.StopAllCoroutines();
            b.CancelInvoke();
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.live && !go.gone && was != go.activeInHierarchy)
            {
                if (was)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            Walk(go, true, g => ForBehaviours(g, b => g.activeInHierarchy, Wake));
        }

        private static void Deactivate(GameObject go)
        {
            Walk(go, true, g => ForBehaviours(g, b => true, b =>
            {
                if (b.awoken && b.enabled)
                {
                    Call(b, "OnDisable");
                }
                b.StopAllCoroutines();
            }));
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.gone && b.isActiveAndEnabled)
            {
                Call(b, "OnEnable");
            }
        }

        private static void ForBehaviours(GameObject go, Predicate<MonoBehaviour> when, Action<MonoBehaviour> action)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (!b.gone && when(b))
                {
                    action(b);
                }
            }
        }

        internal static void Walk(GameObject go, bool activeOnly, Action<GameObject> action)
        {
            action(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!activeOnly || child.gameObject.activeSelf)
                {
                    Walk(child.gameObject, activeOnly, action);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = name == null ? null : FindMethod(b.GetType(), name);
            if (m != null)
            {
                // A callback such as Start that returns IEnumerator is invoked, but its result is
                // dropped, so its body never runs; Unity would run such a callback as a coroutine.
                Guard(() => m.Invoke(b, null));
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => StandIn.pendingScene = sceneName;
    }
}
