// Stand-in for the game's native music player on the phone (Java class com.minonia.superpowered.MusicPlay over the Superpowered SDK): one song, its position in ms advancing with simulated time.
using System;
using System.IO;
using UnityEngine;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("com.minonia.superpowered.MusicPlay")]
    public class MusicPlay
    {
        static object context;
        static int loadResult = -1;   // -1 nothing loaded yet, 0 loaded, 1 failed
        static string songPath;
        static bool playing, looping;
        static int lengthMs;
        static float positionMs, volume = 1f, speed = 1f, lastTime;

        public static string SetContext(object activity)
        {
            context = activity;
            return null;
        }

        /// <summary>Loads a song from a file path or a jar:file://&lt;dataPath&gt;!/assets/ URL; the result is 0 when it is there and readable, else 1.</summary>
        public static string onSuperpoweredLoadMusic(string path, bool playAfterLoad, bool loop)
        {
            Advance();
            string file = Resolve(path);
            playing = false;
            positionMs = 0f;
            try
            {
                lengthMs = Mp3.DurationMs(file);
                songPath = file;
                looping = loop;
                loadResult = 0;
                playing = playAfterLoad;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                songPath = null;
                lengthMs = 0;
                loadResult = 1;
            }
            Debug.Log("MusicPlay load " + path + " result " + loadResult);
            return null;
        }

        public static int onSuperpoweredLoadMusicResult()
        {
            return loadResult;
        }

        public static string onSuperpoweredPlay()
        {
            Advance();
            playing = songPath != null;
            return null;
        }

        public static string onSuperpoweredPause()
        {
            Advance();
            playing = false;
            return null;
        }

        public static string onSuperpoweredPlayPause()
        {
            Advance();
            playing = !playing && songPath != null;
            return null;
        }

        public static bool onSuperpoweredIsPlaying()
        {
            Advance();
            return playing;
        }

        public static string onSuperpoweredSetVolume(float value)
        {
            volume = value;
            return null;
        }

        public static string onSuperpoweredSetSpeed(float value)
        {
            Advance();
            speed = value;
            return null;
        }

        /// <summary>Seeks to a position in ms; andStop pauses there.</summary>
        public static string onSuperpoweredSetPosition(float ms, bool andStop, bool synchronisedStart)
        {
            Advance();
            positionMs = Mathf.Clamp(ms, 0f, lengthMs);
            if (andStop)
                playing = false;
            return null;
        }

        /// <summary>The position in ms.</summary>
        public static float onSuperpoweredGetPosition()
        {
            Advance();
            return positionMs;
        }

        /// <summary>The length in ms of the song at path (0 when it cannot be read).</summary>
        public static int onSuperpoweredGetLength(string path)
        {
            try
            {
                return Mp3.DurationMs(Resolve(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return 0;
            }
        }

        /// <summary>The length in ms of the loaded song.</summary>
        public static int onSuperpoweredGetCurrentLength()
        {
            return lengthMs;
        }

        public static string onSuperpoweredPlaySFX(string path)
        {
            string file = Resolve(path);
            Debug.Log("MusicPlay sound effect " + path + (File.Exists(file) ? "" : " (missing)"));
            return null;
        }

        public static string onSuperpoweredDestroy()
        {
            songPath = null;
            playing = false;
            loadResult = -1;
            lengthMs = 0;
            positionMs = 0f;
            return null;
        }

        // Moves the position on by the simulated time since it was last read, times the speed, while playing.
        static void Advance()
        {
            float now = Time.time;
            float elapsed = Math.Max(0f, now - lastTime);
            lastTime = now;
            if (!playing)
                return;
            positionMs += elapsed * 1000f * speed;
            if (positionMs >= lengthMs)
            {
                if (looping && lengthMs > 0)
                {
                    positionMs %= lengthMs;
                }
                else
                {
                    positionMs = lengthMs;
                    playing = false;
                }
            }
        }

        // A jar:file://<dataPath>!/assets/x URL names <dataPath>/Assets/StreamingAssets/x, as an APK packs them.
        static string Resolve(string path)
        {
            int bang = path.IndexOf("!/assets/", StringComparison.Ordinal);
            if (path.StartsWith("jar:", StringComparison.Ordinal) && bang >= 0)
                return AssetManager.Root + "/" + path.Substring(bang + "!/assets/".Length);
            if (path.StartsWith("file://", StringComparison.Ordinal))
                return path.Substring("file://".Length);
            return path;
        }
    }
}
