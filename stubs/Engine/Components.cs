// Stand-in for Unity's built-in components and assets. Rendering, physics, particles and video are
// plain: they keep the values they are given and print what a device would show or play.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float orthographicSize { get; set; } = 5;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>() ?? (Camera)Object.FindObjectOfType(typeof(Camera));
        float Aspect => (float)Screen.width / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x / Screen.width * 2 - 1) * orthographicSize * Aspect, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            return new Vector3((d.x / (orthographicSize * Aspect) + 1) / 2 * Screen.width, (d.y / orthographicSize + 1) / 2 * Screen.height, d.z);
        }
    }

    public class Shader : Object
    {
        public bool isSupported => true;
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
    }
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Keeps the encoded image it was loaded from; a blank texture encodes as a blank PNG.</summary>
    public class Texture2D : Texture
    {
        byte[] encoded;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else return false;
            encoded = data;
            return true;
        }
        public byte[] EncodeToPNG() => encoded ?? BlankPng(width, height);
        public byte[] EncodeToJPG() => EncodeToPNG();

        static byte[] BlankPng(int w, int h)
        {
            var raw = new byte[(w * 4 + 1) * h];
            var ms = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", ms.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in data) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            return c ^ 0xFFFFFFFF;
        }
        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static void Chunk(Stream s, string type, byte[] data)
        {
            var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(BE(data.Length)); s.Write(td); s.Write(BE((int)Crc(td)));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }
    public class Font : Object { public Material material { get; set; } = new Material(); }
    public enum TextAnchor { MiddleCenter }
    public enum PrimitiveType { Quad }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipY { get; set; }
    }
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; }
        public string text { get; set; }
    }

    public enum ForceMode2D { Force, Impulse }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    /// <summary>Physics is not simulated: the body keeps its values, and a force changes its velocity.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float drag { get; set; }
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
    }
    public class PhysicsMaterial2D : Object { }
    public class Collider2D : Behaviour
    {
    }
    public class CircleCollider2D : Collider2D { }
    public class BoxCollider2D : Collider2D { }
    /// <summary>A contact, built by whoever delivers the collision callback.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Simulate(float t, bool withChildren, bool restart) { }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
    /// <summary>The device: movies and vibrations are recorded and printed.</summary>
    public static class Handheld
    {
        public static readonly List<string> Played = new List<string>();
        public static int Vibrations { get; private set; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Played.Add(path);
            Console.WriteLine("[movie] " + path);
            return true;
        }
        public static void Vibrate() { Vibrations++; Console.WriteLine("[vibrate]"); }
    }

    public static class GUILayout
    {
        public static void Space(float pixels) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Loads the text assets shipped in a Resources folder beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = path };
        }
    }

    public static class Caching
    {
        public static bool ready => true;
    }

    /// <summary>Character bundles: the art is not available, so each asset asked for is a blank placeholder of that name
    /// (a model is an object with an Animator and a renderer).</summary>
    public class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object
        {
            Object asset = typeof(T) == typeof(GameObject) ? new GameObject(name, typeof(Animator), typeof(MeshRenderer))
                : typeof(T) == typeof(Texture) || typeof(T) == typeof(Texture2D) ? new Texture2D(2, 2)
                : (Object)Activator.CreateInstance(typeof(T));
            asset.name = name;
            if (asset is GameObject g) Engine.Prefab(g);
            return (T)asset;
        }
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}
