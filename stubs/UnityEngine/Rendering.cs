// A stand-in for the Unity engine's rendering, audio and particles: nothing is drawn or heard;
// these hold the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Find here always returns a new shader carrying the given name, unlike Unity, which
        /// returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Shader shader { get; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var pair in source._values) _values[pair.Key] = pair.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => _values.TryGetValue(name, out object v) ? (Color)v : Color.white;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_Offset"] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] private bool _ownMaterial;

        /// <summary>
        /// This renderer's own copy of its material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial) sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                _ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        /// <summary>
        /// Takes the vertices of every instance, carried by its transform.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            _vertices = combine.SelectMany(c => c.mesh._vertices.Select(v => c.transform.MultiplyPoint(v))).ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private bool _ownMesh;

        /// <summary>
        /// This filter's own copy of its mesh, made on first use.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!_ownMesh) sharedMesh = new Mesh { vertices = sharedMesh?.vertices ?? new Vector3[0] };
                _ownMesh = true;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                _ownMesh = true;
            }
        }
    }

    /// <summary>
    /// Camera.main in this stub returns whichever active camera is found first and ignores tags,
    /// unlike Unity, which returns the first enabled camera tagged MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active camera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class RenderTexture : Object { }

    public static class Graphics
    {
        /// <summary>
        /// Blit does nothing in this stub, so dest is left as it was, unlike Unity, which renders
        /// source into dest through the material's shader.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;
        [NonSerialized] private float _time;

        [field: NonSerialized] public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _time = 0;
        }

        public void Stop() => isPlaying = false;

        /// <summary>
        /// A clip that does not loop stops once it has played through at the source's pitch.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            if (!isPlaying || loop) return;
            _time += deltaTime * pitch;
            if (clip == null || _time >= clip.length) isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        private float _simulationSpeed = 1;

        [field: NonSerialized] public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float simulationSpeed
            {
                get => _system._simulationSpeed;
                set => _system._simulationSpeed = value;
            }
        }
    }
}
