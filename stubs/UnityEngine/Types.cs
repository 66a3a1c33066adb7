// Stands in for Unity's engine types that the game's scripts call: maths, time, input, logging,
// application, resources, and the sprite, animator and audio components (which draw and play
// nothing).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Only an exactly zero vector gives zero here; Unity also returns zero for magnitudes
        /// below 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude > 0f ? this / magnitude : new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Quaternion
    {
        /// <summary>
        /// Rotations are kept as the raw sum of Euler angles, with no quaternion behind them and
        /// none of Unity's wrapping into 0 to 360 degrees.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 seconds a frame, where Unity measures each frame's real length.
        /// </summary>
        public static float deltaTime => 0.02f;
        internal static float time;
    }

    public enum KeyCode
    {
        Tab,
        Escape,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Alpha6,
        Alpha7,
        Alpha8
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) =>
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace?.Split('\n')[0].Trim());
    }

    public static class Application
    {
        // The host may point it elsewhere; by default the user's local application data folder.
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerDefence")).FullName;

        public static event Action quitting;

        /// <summary>
        /// Only raises quitting; unlike Unity's player, it does not end the process, which the host
        /// does by leaving its loop.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Reset() => quitting = null;
    }

    public static class Resources
    {
        // Loads from the Resources folder beside the program; only text ships, so other loads give null.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return typeof(T) == typeof(TextAsset) && File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text) => this.text = text;
    }

    /// <summary>
    /// A blank sprite is one unit square.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public int sortingOrder;
        public bool flipX;

        public Bounds bounds => new Bounds { size = sprite ? transform.localScale : new Vector3() };
    }

    public class Animator : Component
    {
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
