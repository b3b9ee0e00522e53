// Plain stand-in for Unity's engine (UnityEngine): cameras, renderers, materials, lights, particles and animators as state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // The first active, enabled camera whose object is tagged "MainCamera".
        public static Camera main => Engine.cameras.Find(c => !c.IsDead && c.isActiveAndEnabled && c.tag == "MainCamera");

        // Plain perspective projection from the camera's world position, looking along +z (its rotation is ignored).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f, ny = pos.y / Screen.height * 2f - 1f;
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return new Ray(transform.position, new Vector3(nx * t * aspect, ny * t, 1f));
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        public Color color { get; set; } = Color.white;

        internal Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
    }

    // Each renderer has its own Material instance (a copy of it after Instantiate).
    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public Material material { get => mat ??= new Material(); set => mat = value; }
        internal override void EngineCloned() { if (mat != null) mat = new Material(mat); }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    // A new system is playing, as with Unity's play-on-awake default.
    public class ParticleSystem : Component
    {
        bool playing = true;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed { get; set; } = 1f;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetInteger(string name, int value) => ints[name] = value;
    }
}
