// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_Destroyed && mb.m_Awoken && m_GameObject.activeInHierarchy && m_GameObject.inScene)
                    Engine.SyncBehaviour(mb, true);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnableCalled, m_Started;
        internal int m_Coroutines;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return Engine.StartCoroutine(this, methodName, null, false); }
        public Coroutine StartCoroutine(string methodName, object value) { return Engine.StartCoroutine(this, methodName, value, true); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;           // set when started by name
        internal bool m_Done;
        internal object m_Wait;           // what it waits for (null: next frame)
        internal double m_Until;          // WaitForSeconds deadline in game time
        internal int m_Frame;             // frame in which it last yielded
        internal Coroutine m_Waiter;      // the coroutine waiting for this one
        internal Coroutine() { }
    }

    // Stateless: the deadline is kept by the coroutine, so one instance can be yielded again and again.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// progress only jumps from 0 to 1 when the operation is done, unlike Unity, which reports
        /// values in between while a load runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
    }
}
