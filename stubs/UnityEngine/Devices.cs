// Unity engine stand-in for the phone's devices (plain stand-ins): the camera as a WebCamTexture,
// and AndroidJavaClass/AndroidJavaObject answering just the Java calls that the app makes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name;
    }

    /// <summary>One camera of 1280x720; 16x16 after Play until its first frame, which comes a frame later.</summary>
    public class WebCamTexture : Texture
    {
        static readonly List<WebCamTexture> playing = new List<WebCamTexture>();
        int playFrame;
        bool gotFrame;

        /// <summary>
        /// Lists one camera named "Camera 0" whatever the machine has, whereas Unity lists the
        /// device's real cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera 0" } };

        public WebCamTexture(string deviceName)
        {
            name = deviceName;
        }

        /// <summary>
        /// The requested width, height and frame rate are ignored, so frames are always 1280x720;
        /// Unity treats these values as a request that the camera tries to match.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this(deviceName)
        {
        }

        public override int width => gotFrame ? 1280 : 16;
        public override int height => gotFrame ? 720 : 16;
        public bool isPlaying => playing.Contains(this);
        public bool didUpdateThisFrame { get; private set; }

        public void Play()
        {
            if (isPlaying) return;
            playing.Add(this);
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            playing.Remove(this);
            didUpdateThisFrame = false;
        }

        internal static void Tick()
        {
            foreach (var cam in playing)
            {
                cam.didUpdateThisFrame = cam.playFrame < Time.frameCount;
                cam.gotFrame |= cam.didUpdateThisFrame;
            }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal static string storage, mediaStore;
        readonly string className;
        readonly object value;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            value = args.Length > 0 ? args[0] : null;
        }

        public void Call(string method, params object[] args) => Answer(method, args);
        public T Call<T>(string method, params object[] args) => (T)Answer(method, args);
        public void CallStatic(string method, params object[] args) => Answer(method, args);
        public T CallStatic<T>(string method, params object[] args) => (T)Answer(method, args);
        public T GetStatic<T>(string field) => (T)Answer(field, new object[0]);

        /// <summary>
        /// Only the members matched below answer, and any other member throws a plain Exception; in
        /// Unity the call goes to the Java VM.
        /// </summary>
        object Answer(string member, object[] args)
        {
            switch (className + "." + member)
            {
                case "android.media.MediaActionSound.SHUTTER_CLICK":
                    return 0;
                case "android.media.MediaActionSound.play":
                    // Plays no sound and only writes a line to the error stream.
                    Console.Error.WriteLine("[phone] MediaActionSound.play(" + args[0] + "): shutter sound");
                    return null;
                case "android.os.Environment.DIRECTORY_PICTURES":
                    return "Pictures";
                case "android.os.Environment.getExternalStorageDirectory":
                    return new AndroidJavaObject("java.io.File", storage);
                case "android.os.Environment.getExternalStoragePublicDirectory":
                    return new AndroidJavaObject("java.io.File", Path.Combine(storage, (string)args[0]));
                case "java.io.File.getCanonicalPath":
                case "java.io.File.toString":
                    return value;
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                case "android.app.Activity.getApplicationContext":
                    return new AndroidJavaObject("android.content.Context");
                case "android.media.MediaScannerConnection.scanFile":
                    // Nothing is scanned: the paths are appended to the mediaStore text file.
                    File.AppendAllLines(mediaStore, (string[])args[1]);
                    return null;
            }
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + member);
        }

        /// <summary>
        /// Empty, whereas Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
