// Stand-in for UnityEngine's rendering, animation and audio components (Camera, Canvas, CanvasGroup, Renderer, particles,
// Animator, AudioSource): headless, they keep their state and draw or play nothing; Camera does the projection arithmetic.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                        foreach (var c in g.comps) if (c is Camera k && k.enabled) return k;
                return null;
            }
        }
        float? _aspect;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float aspect { get => _aspect ?? (float)Screen.width / Screen.height; set => _aspect = value; }
        public TransparencySortMode transparencySortMode { get; set; }
        // Half width and height of the view at distance z in front of the camera.
        Vector2 Half(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = Half(p.z);
            return new Vector3(0.5f + 0.5f * p.x / h.x, 0.5f + 0.5f * p.y / h.y, p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var h = Half(position.z);
            var p = new Vector3((position.x * 2 / Screen.width - 1) * h.x, (position.y * 2 / Screen.height - 1) * h.y, position.z);
            return transform.position + transform.rotation * p;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component { public Material material { get; set; } }
    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public void Play(string stateName, int layer) => states[layer] = stateName;
        /// <summary>
        /// Any parameter name is accepted and stored, whereas Unity's Animator sets only parameters
        /// its controller defines and warns when a name does not exist.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop or for no clip at
        /// all; in Unity it turns false once a clip has played out.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum TransparencySortMode { Default, Perspective, Orthographic }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum Space { World, Self }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
