// Unity engine stand-in: the phone's side of the engine (input the start program injects, the
// application's folders, PlayerPrefs kept in a file, the screen, logging, and plain services).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static string dataPath { get; internal set; }
        public static string persistentDataPath { get; internal set; }
        public static string streamingAssetsPath { get; internal set; }
        public static Action lowMemory;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, where Unity reports the device screen's current
        /// resolution.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static Vector2[] points = new Vector2[0];
        internal static Vector3 last;
        internal static bool held, down, up, mouse;

        public static Vector3 mousePosition => points.Length > 0 ? (Vector3)points[0] : last;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool touchSupported => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        public static int touchCount => touchSupported && !mouse ? points.Length : 0;
        public static Vector3 acceleration { get; internal set; }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch { position = points[index] };
        }
    }

    /// <summary>Kept in a file under persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var p = line.Split('\t', 3);
                    values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
                }
                return values;
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                lines.Add(kv.Key + "\t" + type + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>Logs go to standard error, never standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.Error.WriteLine(format, args);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing in this stub; Unity's call hides the platform's activity indicator.
        /// </summary>
        public static void StopActivityIndicator()
        {
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing and returns void in this stub; Unity's call returns an AsyncOperation and
        /// unloads assets that nothing references.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Random
    {
    }

    public class AudioSource : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>Reads a local file, at once.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
        }

        /// <summary>
        /// True from construction because the constructor has already read the whole file; Unity's
        /// WWW downloads in the background, and isDone becomes true only when the download ends.
        /// </summary>
        public bool isDone => true;
        public byte[] bytes { get; }

        public void Dispose()
        {
        }
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Knows only the built-in names, and the empty name at index 3 never matches; a layer
        /// named in project settings gives -1 here, where Unity gives its number.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName);
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public int cullingMask = -1;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            var local = new Vector3((p.x / Screen.width * 2 - 1) * halfH * aspect, (p.y / Screen.height * 2 - 1) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone,
    }

    /// <summary>Only the humanoid's bone map, which the avatar loader fills.</summary>
    public class Animator : Behaviour
    {
        internal Transform[] bones = new Transform[(int)HumanBodyBones.LastBone];

        public Transform GetBoneTransform(HumanBodyBones bone) => bones[(int)bone];
    }
}
