// Stand-in for Unity's Instantiate (deep clone with remapped references) and for the blank placeholders that replace missing scenes and prefabs.
using System;
#pragma warning disable SYSLIB0050
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();
        static int s_FillDepth;

        internal static Object Instantiate(Object original)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, null, map);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (KeyValuePair<object, object> kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            s_Roots.Add(root);
            Sync(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_Name, true) { m_Asset = false, m_Placeholder = src.m_Placeholder, m_Blank = src.m_Blank, m_ActiveSelf = src.m_ActiveSelf };
            go.tag = src.tag;
            Transform t = go.m_Transform, st = src.m_Transform;
            map[src] = go;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in src.m_Transform.m_Children)
                if (!ch.m_Destroyed) CopyTree(ch.m_GameObject, t, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in CopiedFields(t))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        // Stand-in types (this assembly, NGUI, plugins) keep their state in plain fields, so all of it is copied.
        // Other scripts follow Unity's serializer: public or [SerializeField] fields of serializable types only;
        // the rest keep the values the clone's field initializers gave them.
        static FieldInfo[] CopiedFields(Type t)
        {
            if (s_CopyFields.TryGetValue(t, out FieldInfo[] r)) return r;
            bool all = IsStandIn(t);
            var list = new List<FieldInfo>();
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (all || IsSerialized(f) && Serializable(f.FieldType, true)) list.Add(f);
            }
            return s_CopyFields[t] = list.ToArray();
        }

        static bool IsStandIn(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return asm == "UnityEngine" || asm == "NGUI" || asm == "Plugins";
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            if (allowList && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), false);
            if (allowList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
            return !t.IsGenericType && !t.IsInterface && !t.IsAbstract && t != typeof(object) && (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            return v is Object o && map.TryGetValue(o, out object m) ? m : v;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return Remap(v, map);
            Type t = v.GetType();
            // Arrays and lists (below) become new containers whose Object elements are remapped
            // into the clone. Elements that are objects of a [Serializable] class stay shared with
            // the original, whereas Unity gives the clone its own copies.
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var n = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object e in src) n.Add(Remap(e, map));
                return n;
            }
            // Instances of [Serializable] classes of the project are copied by value, as Unity's serializer does.
            if (t.IsClass && Serializable(t, false) && !(v is Delegate) && CopiedFields(t).Length > 0 && !IsStandIn(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in CopiedFields(t)) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) n[e.Key] = Remap(e.Value, map);
                return n;
            }
            return v;
        }

        // ---- placeholders ----
        internal static GameObject NewChild(GameObject parent, string name)
        {
            var go = new GameObject(name, true) { m_Asset = false, m_Placeholder = true, m_Blank = true };
            go.m_Transform.m_Parent = parent.m_Transform;
            parent.m_Transform.m_Children.Add(go.m_Transform);
            return go;
        }

        internal static GameObject NewAsset(string name) { return new GameObject(name, true) { m_Placeholder = true }; }

        static bool Generic(Type t)
        {
            return t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters;
        }

        static Type Family(Type t)
        {
            while (t.BaseType != null && t.BaseType != typeof(MonoBehaviour) && t.BaseType != typeof(Component) && t.BaseType != typeof(Behaviour)) t = t.BaseType;
            return t;
        }

        // GetComponent of a missing component on a placeholder adds it (a Collider is a BoxCollider there).
        internal static Component PlaceholderComponent(GameObject go, Type type)
        {
            if (type == typeof(Collider)) type = typeof(BoxCollider);
            if (!typeof(Component).IsAssignableFrom(type) || Generic(type)) return null;
            // A project script is not added beside one of its own family (a form holds one Form_Base): the code asks which one it holds.
            if (!IsStandIn(type) && go.m_Components.Exists(c => c.GetType() != type && Family(c.GetType()) == Family(type))) return null;
            if (go.m_Blank && go.m_Components.Count == 1 && StartsHidden(type)) go.m_ActiveSelf = false;
            return AddComponent(go, type);
        }

        // Serialized fields left null by the missing prefab get blank objects named after the field.
        static void FillFields(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                FillFields(c, t, c.m_GameObject);
        }

        // A field of a [Serializable] class is never null in Unity: it gets an instance, whose own fields are filled alike.
        static void FillFields(object o, Type t, GameObject owner)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                // Fields marked [HideInInspector] are skipped, although Unity still serializes
                // them. So such an array, list or [Serializable]-class field can stay null here,
                // where Unity would give it an empty or new value.
                if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), false) || f.GetValue(o) != null) continue;
                Type ft = f.FieldType;
                object v = null;
                if (typeof(Object).IsAssignableFrom(ft)) v = MakeFor(ft, f.Name, owner);
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (ft.IsClass && ft != typeof(string) && Serializable(ft, false) && s_FillDepth < 4)
                {
                    v = Activator.CreateInstance(ft, true);
                    s_FillDepth++;
                    try { FillFields(v, ft, owner); }
                    finally { s_FillDepth--; }
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        static bool PrefabName(string n)
        {
            return n.StartsWith("m_Prefab") || n.StartsWith("Ori") || n.StartsWith("m_Ori") || n.StartsWith("m_pf") || n.StartsWith("pf")
                || n.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static object MakeFor(Type ft, string name, GameObject owner)
        {
            bool prefab = PrefabName(name);
            // Unity leaves such a field null. Here a field whose name passes PrefabName gets a
            // parentless asset, and any other field gets a new child of the owner.
            if (ft == typeof(GameObject)) return prefab ? NewAsset(name) : NewChild(owner, name);
            if (ft == typeof(Transform)) return (prefab ? NewAsset(name) : NewChild(owner, name)).m_Transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                Type ct = ft == typeof(Collider) ? typeof(BoxCollider) : ft;
                if (Generic(ct) && s_FillPrefab != null && PrefabScripts.TryGetValue(s_FillPrefab + "/" + name, out Type held)) ct = held;
                if (Generic(ct) || s_FillDepth >= 4) return null;
                GameObject go = prefab || ct.Name == "UIAtlas" || ct.Name == "UIFont" ? NewAsset(name) : NewChild(owner, name);
                if (!go.m_Asset && StartsHidden(ct)) go.m_ActiveSelf = false;
                s_FillDepth++;
                try { return AddComponent(go, ct); }
                finally { s_FillDepth--; }
            }
            Type at = ft == typeof(Texture) ? typeof(Texture2D) : ft;
            if (at.IsAbstract || at == typeof(Object) || at.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var a = (Object)Activator.CreateInstance(at, true);
            a.m_Name = name;
            return a;
        }
    }
}
