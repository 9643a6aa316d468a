// Stand-in for Unity's engine types and services (UnityEngine): vectors, colours, maths, logging,
// screen, application, PlayerPrefs (a file), the microphone list (WAV files in a folder), audio
// state (no sound device here), sprites, curves and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        /// <summary>
        /// Exact float comparison here; Unity's Vector2 == treats vectors within a tiny distance of
        /// each other as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override bool Equals(object other) { return other is Vector2 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color32 {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class Mathf {
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) { return random.Next(minInclusive, maxExclusive); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    public static class Screen {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application {
        /// <summary>
        /// Reads the running program's assembly version; Unity returns the version set in the
        /// project's Player Settings.
        /// </summary>
        public static string version { get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
    }

    /// <summary>Kept in the file PLAYER_PREFS (default PlayerPrefs.txt), a "key=value" a line.</summary>
    public static class PlayerPrefs {
        private static Dictionary<string, string> prefs;

        private static string file { get { return Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.txt"; } }

        private static Dictionary<string, string> Prefs {
            get {
                if (prefs == null) {
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(file)) {
                        foreach (string line in File.ReadAllLines(file)) {
                            int split = line.IndexOf('=');
                            prefs[line.Substring(0, split)] = line.Substring(split + 1);
                        }
                    }
                }
                return prefs;
            }
        }

        public static float GetFloat(string key, float defaultValue) {
            float value;
            return Prefs.TryGetValue(key, out string text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out string value) ? value : defaultValue; }

        public static void SetString(string key, string value) { Prefs[key] = value; }

        /// <summary>
        /// Only this call writes the file; Unity also writes PlayerPrefs to disk on its own when
        /// the application quits.
        /// </summary>
        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Prefs) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(file, lines);
        }

        public static void DeleteAll() { Prefs.Clear(); }
    }

    /// <summary>The devices are the WAV files in MIC_DIR (default stubs/mic).</summary>
    public static class Microphone {
        internal static string folder { get { return Environment.GetEnvironmentVariable("MIC_DIR") ?? "stubs/mic"; } }

        public static string[] devices {
            get {
                string[] names = Directory.GetFiles(folder, "*.wav");
                for (int i = 0; i < names.Length; i++) names[i] = Path.GetFileNameWithoutExtension(names[i]);
                Array.Sort(names, StringComparer.Ordinal);
                return names;
            }
        }
    }

    public class AudioClip : Object { }

    /// <summary>No sound device here: it keeps the playing state only.</summary>
    public class AudioSource : Component {
        public AudioClip clip;
        private bool playing, paused;

        /// <summary>
        /// Stays true until Stop or Pause because no clip length is kept, whereas in Unity a
        /// non-looping clip stops playing when it reaches its end.
        /// </summary>
        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>Resumes a paused source, else plays from the start.</summary>
        public void Play() {
            playing = true;
            paused = false;
        }

        public void Stop() { playing = false; }
        public void Pause() { paused = true; }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component {
        public Sprite sprite;
    }

    public class CanvasGroup : Component {
        public float alpha = 1;
    }

    public struct Keyframe {
        public float time, value;

        public Keyframe(float time, float value) {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Straight between its keys, where Unity also bends along their tangents.</summary>
    public class AnimationCurve {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time) {
            for (int i = 1; i < keys.Length; i++) {
                Keyframe a = keys[i - 1], b = keys[i];
                // A time before the first key extrapolates along the first segment here, while
                // Unity's default wrap mode holds the first key's value.
                if (time <= b.time) return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
}
