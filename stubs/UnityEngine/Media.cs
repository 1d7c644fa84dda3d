// Stand-in for Unity audio, particles, renderers, materials, textures and Animator: plain state, nothing
// is heard or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool mute, loop;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot; // stand-in only: the last clip given to PlayOneShot
        bool paused;

        public void Play() { isPlaying = clip != null; paused = false; }
        public void Stop() => isPlaying = paused = false;
        public void Pause() { paused |= isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying |= paused; paused = false; }
        /// <summary>
        /// PlayOneShot only records the clip and leaves isPlaying unchanged, while in Unity the
        /// source reports playing for as long as the shot sounds.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        /// <summary>
        /// The body is empty, whereas Unity creates a temporary object with an AudioSource at the
        /// position, plays the clip and destroys it afterwards.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    /// <summary>A default gradient is one colour (colorMax); TwoColors picks between colorMin and colorMax.</summary>
    public enum ParticleSystemGradientMode { Color, TwoColors }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
        }

        /// <summary>Writes through a copy reach the system, as with Unity's module structs.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem s) { system = s; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        [SerializeField] bool playOnAwake = true;
        [SerializeField] int maxParticles = 30;
        [SerializeField] float startLifetime = 1f;
        [SerializeField] MinMaxGradient startColor;
        readonly List<Particle> live = new List<Particle>();
        float lastTime;

        void Awake() { if (playOnAwake) Play(); }

        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }

        // Particles age with scaled time and die when their lifetime runs out.
        void Age()
        {
            float dt = Math.Max(0f, Time.time - lastTime);
            lastTime = Time.time;
            for (int i = live.Count - 1; i >= 0; i--)
            {
                var p = live[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0) live.RemoveAt(i); else live[i] = p;
            }
            if (live.Count == 0) isPlaying = false;
        }

        /// <summary>Plays one burst that fills the system.</summary>
        public void Play() { Age(); isPlaying = true; Emit(maxParticles - live.Count); }
        public bool IsAlive(bool withChildren = true) { Age(); return isPlaying || live.Count > 0; }

        public void Emit(int count)
        {
            Age();
            for (int i = 0; i < count && live.Count < maxParticles; i++)
                live.Add(new Particle { position = transform.position, remainingLifetime = startLifetime });
        }

        public int GetParticles(Particle[] particles)
        {
            Age();
            int n = Math.Min(particles.Length, live.Count);
            live.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Age();
            live.Clear();
            for (int i = 0; i < size && i < maxParticles; i++)
                if (particles[i].remainingLifetime > 0) live.Add(particles[i]);
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public enum RenderTextureFormat { ARGB32 }

    public enum RenderTextureReadWrite { Default }

    /// <summary>Nothing is drawn, so a render texture holds no pixels to size or free.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) { }

        public void Release() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, even one that does not exist, whereas Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        /// <summary>
        /// The shader argument is ignored, whereas Unity builds the material's properties from it.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material shared;
        [NonSerialized] bool ownsMaterial;
        MaterialPropertyBlock block;

        /// <summary>The renderer's own material: the first read copies the shared one, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared != null) { shared = new Material(shared); ownsMaterial = true; }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties;
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Stand-in only: called with the trigger name whenever a trigger is set (the host runs animation events here).</summary>
        public Action<string> OnTrigger { get; set; }

        public void SetTrigger(string name) { triggers.Add(name); OnTrigger?.Invoke(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
    }
}
