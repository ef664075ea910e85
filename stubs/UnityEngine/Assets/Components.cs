// Stand-in for Unity's rendering, physics, animation and audio components: data holders with no output.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material { m_Name = "Default-Material (Instance)" }); }
            set { m_Material = value; }
        }
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    // The nearest enabled BoxCollider on an active object that the ray passes through; its box is center +- size/2 in the object's own space.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy || !(go.Find(typeof(BoxCollider)) is BoxCollider box) || !box.enabled) continue;
                Transform t = go.transform;
                Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
                float enter = 0f, exit = float.PositiveInfinity;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (d[i] == 0f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) exit = -1f;
                        continue;
                    }
                    float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                // the ray's parameter is the world distance, as the direction is a unit vector
                if (enter > exit || hitInfo.collider != null && enter >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * enter, distance = enter };
            }
            return hitInfo.collider != null;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float aspect { get; set; } = Screen.width / (float)Screen.height;
        public float orthographicSize { get; set; } = 1f;
        public float depth { get; set; }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components)
                        if (c is Camera cam && !cam.m_Destroyed && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>
        /// The ray is always built as for an orthographic camera: it starts at the screen point on
        /// the camera's plane and runs along its forward axis. Unity casts from the eye through
        /// that point when the camera uses perspective.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            float dx = (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float dy = (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return new Ray(t.position + t.right * dx + t.up * dy, t.forward);
        }

        // Where a world position shows on the screen, the inverse of ScreenPointToRay (z is its depth); Engine.Click puts the finger there.
        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            return new Vector3((Vector3.Dot(d, t.right) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                (Vector3.Dot(d, t.up) / (2f * orthographicSize) + 0.5f) * Screen.height, Vector3.Dot(d, t.forward));
        }
    }

    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    // Keeps parameters and a log of triggers; the playing clip is whatever Engine.SetClip last named.
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        internal readonly List<string> m_Triggers = new List<string>();
        internal string m_Clip;
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out object v) && v is bool b && b; }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out object v) && v is int i ? i : 0; }
        /// <summary>
        /// layerIndex is ignored, so every layer reports the same clip at full weight; in Unity
        /// each layer has its own state.
        /// </summary>
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            if (m_Clip == null) return new AnimationInfo[0];
            return new[] { new AnimationInfo { clip = new AnimationClip { m_Name = m_Clip }, weight = 1f } };
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, even after a clip would have ended; Unity
        /// clears it when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing and never reports a click; Unity draws the button and returns true on the
        /// frame it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}
