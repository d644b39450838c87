// Stand-in for the Unity engine's value types and services (UnityEngine): vectors, colour, maths,
// time, screen, platform, log, PlayerPrefs kept in a file, camera mapping, mouse input, 2D point
// raycasts against colliders by layer, sprites and animators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
        static float Div(float a, float b) => b == 0 ? a : a / b;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// Keeps Euler angles; the code only turns about z.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Sin(float f) => (float)Math.Sin(f);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int maxExclusive) => rng.Next(min, maxExclusive);
        /// <summary>
        /// max is never returned, since NextDouble stays below 1; Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes; in Unity these are read-only and report the real screen.
        /// </summary>
        public static int width = 720, height = 1280;
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// The system temp folder, not a per-application data folder as in Unity.
        /// </summary>
        public static string persistentDataPath = Path.GetTempPath();
    }

    public static class Debug
    {
        /// Where log lines go; none by default. Errors go to standard error as well.
        public static Action<string> Output;
        public static void Log(object message) => Output?.Invoke(message?.ToString());
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) { Log(message); Console.Error.WriteLine(message); }
    }

    /// Saved in a JSON file at Path on every change.
    public static class PlayerPrefs
    {
        public static string Path = System.IO.Path.Combine(Application.persistentDataPath, "player.prefs.json");
        static Dictionary<string, object> data;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(Path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path)) : new Dictionary<string, object>();
                return data;
            }
        }

        /// Points PlayerPrefs at another file (the player's settings, or a test's own).
        public static void Open(string path) { Path = path; data = null; }

        public static int GetInt(string key, int def = 0) => Data.TryGetValue(key, out var v) ? Convert.ToInt32(v) : def;
        public static string GetString(string key, string def = "") => Data.TryGetValue(key, out var v) ? v.ToString() : def;
        /// <summary>
        /// Each set writes the whole file at once; Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void Save() => File.WriteAllText(Path, JsonConvert.SerializeObject(Data));
    }

    public class Sprite : Object { }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public override string ToString() => "AnimatorStateInfo " + normalizedTime;
    }

    /// Plays one state of the given length from the time it wakes.
    public class Animator : Behaviour
    {
        public float length = 1.5f;
        float start;
        void Awake() { start = Time.time; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = (Time.time - start) / length };
    }

    public class Animation : Behaviour { }

    /// An orthographic camera: orthographicSize world units span half the screen height.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Any Camera found, with no check for a MainCamera tag as Unity does.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        /// <summary>
        /// p.z and the camera's rotation are ignored and the result keeps the camera's z; in Unity
        /// p.z is the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f) * UnitsPerPixel;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = (p - transform.position) / UnitsPerPixel;
            return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f);
        }
    }

    /// The touch, one queued point a frame: pressed on the first, held while it moves, lifted on the last.
    public static class Input
    {
        static readonly Queue<(Vector3 at, bool press, bool lift)> touches = new Queue<(Vector3, bool, bool)>();
        static bool down, held, up;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        /// Pressed and lifted in one frame.
        public static void Tap(Vector3 screenPoint) => Swipe(screenPoint);

        public static void Swipe(params Vector3[] screenPoints)
        {
            for (int i = 0; i < screenPoints.Length; i++) touches.Enqueue((screenPoints[i], i == 0, i == screenPoints.Length - 1));
        }

        internal static void BeginFrame()
        {
            if (touches.Count == 0) return;
            var t = touches.Dequeue();
            (mousePosition, down, up, held) = (t.at, t.press, t.lift, !t.lift);
        }

        internal static void EndFrame() { down = up = false; }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        /// <summary>
        /// An unknown name is added as a new layer, where Unity returns -1.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }

    /// A box of the given size around its object's position.
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// The box ignores rotation and any collider offset, unlike Unity's colliders.
        /// </summary>
        internal bool Contains(Vector2 p)
        {
            var c = transform.position;
            var s = Vector3.Scale(transform.lossyScale, size);
            return Math.Abs(p.x - c.x) <= s.x / 2 && Math.Abs(p.y - c.y) <= s.y / 2;
        }
    }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// A ray along z through a point: every active collider on the masked layers that holds the point.
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            // direction and distance are never read: every collider holding origin counts, rather
            // than being cast along direction and sorted by distance as in Unity.
            int n = 0;
            foreach (var c in Engine.All(true).SelectMany(g => g.comps).OfType<Collider2D>())
            {
                if (n == results.Length) break;
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(origin))
                    results[n++] = new RaycastHit2D { collider = c };
            }
            return n;
        }
    }
}
