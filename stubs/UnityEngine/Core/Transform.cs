// Stand-in for Unity's Transform: ordered children, local/world position, rotation and scale, path search.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_Pos;
        Quaternion m_Rot = Quaternion.identity;
        Vector3 m_Scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_Pos; } set { m_Pos = value; } }
        public Quaternion localRotation { get { return m_Rot; } set { m_Rot = value; } }
        public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }
        public Vector3 localEulerAngles { get { return m_Rot.eulerAngles; } set { m_Rot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_Pos : m_Parent.TransformPoint(m_Pos); }
            set { m_Pos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_Rot : m_Parent.rotation * m_Rot; }
            set { m_Rot = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale); }
        }
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = m_Rot * Vector3.Scale(m_Scale, p) + m_Pos;
            return m_Parent == null ? r : m_Parent.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            Vector3 q = Quaternion.Inverse(m_Rot) * (p - m_Pos);
            return new Vector3(Div(q.x, m_Scale.x), Div(q.y, m_Scale.y), Div(q.z, m_Scale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        // Unity 4: setting the parent keeps the world position, rotation and (approximately) scale.
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent || m_Destroyed) return;
            for (Transform a = p; a != null; a = a.m_Parent)
                if (a == this) { Debug.LogError("A transform cannot be its own ancestor"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            GameObject go = m_GameObject;
            bool wasRoot = m_Parent == null;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Engine.s_Roots.Remove(go);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!go.m_Asset || !wasRoot) { go.m_Asset = false; Engine.s_Roots.Add(go); }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_Scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Sync(go);
        }

        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            // On a placeholder, an index past the end creates blank children named Child0, Child1
            // and so on up to that index. Unity throws for any out-of-range index.
            if (index >= m_Children.Count && index >= 0 && m_GameObject.m_Placeholder)
                while (m_Children.Count <= index) Engine.NewChild(m_GameObject, "Child" + m_Children.Count);
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        /// <summary>
        /// Because make is true, a placeholder creates a path step that is missing. Unity returns
        /// null when no child matches.
        /// </summary>
        public Transform Find(string name) { return FindPath(name, true); }
        public Transform FindChild(string name) { return FindPath(name, true); }

        // Each "/" step looks among direct children; on a placeholder a missing step is made blank.
        internal Transform FindPath(string path, bool make)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next == null && make && t.m_GameObject.m_Placeholder) next = Engine.NewChild(t.m_GameObject, part).m_Transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }
}
