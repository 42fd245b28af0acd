// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines and Invoke),
// the yield instructions and the component attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized]
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                bool was = isActiveAndEnabled;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && gameObject.live && was != isActiveAndEnabled)
                {
                    StandIn.Call(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        private readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized]
        private readonly List<KeyValuePair<string, double>> invokes = new List<KeyValuePair<string, double>>();

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = StandIn.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("StartCoroutine: " + GetType().Name + " has no coroutine " + methodName + ".");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.live || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            coroutines.ForEach(co => co.done = true);
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, double>(methodName, Time.exactTime + time));
        }

        public void CancelInvoke() => invokes.Clear();

        internal void RunInvokes()
        {
            double now = Time.exactTime + 1e-6;
            List<KeyValuePair<string, double>> due = invokes.FindAll(i => i.Value <= now);
            invokes.RemoveAll(i => i.Value <= now);
            due.Sort((a, b) => a.Value.CompareTo(b.Value));
            foreach (KeyValuePair<string, double> i in due)
            {
                StandIn.Call(this, i.Key);
            }
        }

        internal void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Time.frameCount >= co.readyFrame && Time.exactTime + 1e-6 >= co.readyTime
                    && (co.waitFor == null || co.waitFor.done))
                {
                    Step(co);
                }
            }
        }

        private void Step(Coroutine co)
        {
            bool more = false;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (!more || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            // Only a WaitForSeconds or a yielded Coroutine delays beyond the next frame; anything
            // else, such as a nested IEnumerator or a CustomYieldInstruction, waits one frame,
            // whereas Unity runs a yielded IEnumerator as a nested coroutine and polls a custom
            // instruction.
            WaitForSeconds wait = co.routine.Current as WaitForSeconds;
            co.readyFrame = Time.frameCount + 1;
            co.readyTime = wait == null ? 0 : Time.exactTime + wait.seconds;
            co.waitFor = co.routine.Current as Coroutine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal bool done;
        internal int readyFrame;
        internal double readyTime;
        internal Coroutine waitFor;
    }

    /// <summary>
    /// Without AllowMultiple a class can carry only one RequireComponent here; Unity's attribute
    /// allows several and also takes up to three types in one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is ignored; Unity uses it only for the editor's Add Component menu.
        /// </summary>
        public AddComponentMenu(string menuName)
        {
        }
    }
}
