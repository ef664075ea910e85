// Stand-in for Unity's Resources and its asset types (TextAsset, Texture2D, Material, AudioClip, Font, AnimationClip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // Files come from the Resources folder beside the program; a missing path gives a blank placeholder asset.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] s_TextExt = { ".xml", ".txt", ".bytes", ".json", ".csv" };
        static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };

        internal static void Clear() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type kind = systemTypeInstance == null || systemTypeInstance == typeof(Object) ? null : systemTypeInstance;
            string file = FindFile(path);
            if (file != null)
            {
                string fkey = path + "|file";
                if (!s_Cache.TryGetValue(fkey, out Object a) || !Object.Alive(a)) s_Cache[fkey] = a = LoadFile(file, path);
                return kind == null || kind.IsInstanceOfType(a) ? a : null;
            }
            kind = kind ?? Infer(path);
            if (kind == typeof(Texture)) kind = typeof(Texture2D);
            string key = path + "|" + kind.FullName;
            if (s_Cache.TryGetValue(key, out Object o) && Object.Alive(o)) return o;
            o = Placeholder(path, kind);
            if (o != null) s_Cache[key] = o;
            return o;
        }
        /// <summary>
        /// Nothing is unloaded and the operation is finished at once; Unity frees unreferenced
        /// assets and completes the operation asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }

        // The kind src/ expects at the call sites of an untyped Load.
        static Type Infer(string path)
        {
            if (path.StartsWith("Xml/", StringComparison.OrdinalIgnoreCase)) return typeof(TextAsset);
            if (path.StartsWith("Music/", StringComparison.OrdinalIgnoreCase)) return typeof(AudioClip);
            if (path.StartsWith("Stage/", StringComparison.OrdinalIgnoreCase) || path.StartsWith("DefenceBG/DefenceBGP", StringComparison.OrdinalIgnoreCase))
                return typeof(Texture2D);
            return typeof(GameObject);
        }

        static string LastPart(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                    && (Array.IndexOf(s_TextExt, ext) >= 0 || Array.IndexOf(s_ImageExt, ext) >= 0))
                    return f;
            }
            return null;
        }

        static Object LoadFile(string file, string path)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (Array.IndexOf(s_ImageExt, Path.GetExtension(file).ToLowerInvariant()) >= 0)
            {
                var tex = new Texture2D(2, 2) { m_Name = LastPart(path) };
                tex.LoadImage(bytes);
                return tex;
            }
            return new TextAsset(bytes) { m_Name = LastPart(path) };
        }

        static Object Placeholder(string path, Type kind)
        {
            string name = LastPart(path);
            if (kind == typeof(TextAsset) && path.StartsWith("Xml/", StringComparison.OrdinalIgnoreCase)) return null;
            if (kind == typeof(GameObject) || typeof(Component).IsAssignableFrom(kind))
            {
                GameObject go = Engine.NewAsset(name);
                if (!Engine.PrefabScripts.TryGetValue(path, out Type script)) script = Engine.FindType(name, typeof(MonoBehaviour));
                Engine.s_FillPrefab = path;   // a field of abstract type gets the script the table names for "PATH/field"
                try { if (script != null) go.AddComponent(script); } finally { Engine.s_FillPrefab = null; }
                if (Engine.PrefabSetup.TryGetValue(path, out Action<GameObject> setup)) setup(go);
                return kind == typeof(GameObject) ? go : (Object)go.GetComponent(kind);
            }
            if (kind.IsAbstract || !typeof(Object).IsAssignableFrom(kind)) return null;
            var o = (Object)Activator.CreateInstance(kind, true);
            o.m_Name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        readonly string m_Text;
        internal TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
            m_Text = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
        }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return m_Text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_Width = 2, m_Height = 2;
        internal Texture() { }
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        /// <summary>
        /// format and mipmap are ignored and only the size is kept; Unity creates a texture of that
        /// format, with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Reads the size from a PNG or JPEG header; the pixels themselves are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        m_Height = data[i + 5] << 8 | data[i + 6];
                        m_Width = data[i + 7] << 8 | data[i + 8];
                        return true;
                    }
                    i += 2 + (data[i + 2] << 8 | data[i + 3]);
                }
                return true;
            }
            return false;
        }
    }

    public class Material : Object
    {
        internal Material() { }
        /// <summary>
        /// Only the name, main texture, render queue and color are copied; Unity's copy keeps the
        /// source's shader and all of its property values.
        /// </summary>
        public Material(Material source) { m_Name = source.m_Name; mainTexture = source.mainTexture; renderQueue = source.renderQueue; color = source.color; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 3000;
        public Color color { get; set; } = Color.white;
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>
        /// Always 0 seconds, whatever the file; Unity gives the clip's real duration, so code that
        /// waits out a clip's length does not wait here.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public sealed class Font : Object { internal Font() { } }

    public sealed class AnimationClip : Object { internal AnimationClip() { } }
}
