/*
 * Plays short sound effects on Android through a native SoundPool reached by JNI, on a fixed
 * number of numbered channels. Awake sets up one shared instance, and its Initialize creates the
 * pool and a MediaPlayer. Load reads an "<name>.mp3" asset, measures its length with the
 * MediaPlayer and registers it in the pool under its name. Play starts a loaded sound on a
 * channel, first stopping whatever that channel held. Each channel keeps a countdown of its
 * remaining play time, which Update decrements and IsPlaying reads, while Pause and Resume suspend
 * and restore all streams at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Shared record: in the dictionary, id is the SoundPool sound id and time is the clip length
    /// in seconds; in streams, id is the playing stream id and time is the seconds left.
    /// </summary>
    struct AudioPlayerData
    {
        public int id;
        public float time;
        public bool flag;
    }

    static AudioPlayer instance;
    /// <summary>
    /// Loaded sounds keyed by asset name without the ".mp3" extension.
    /// </summary>
    static Dictionary<string, AudioPlayerData> dictionary;
    /// <summary>
    /// One slot per channel, indexed by the channel number given to Play, Stop and IsPlaying, so
    /// valid channels run from 0 to numChannels - 1.
    /// </summary>
    static AudioPlayerData[] streams;

    static AndroidJavaObject androidSoundPool = null;
    static AndroidJavaObject androidMediaPlayer = null;

    static bool paused = false;

    public int numChannels = 4;
    public bool sound = true;

    void Awake()
    {
        // Only the first AudioPlayer initializes; the static pool and tables are shared by every
        // caller.
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
    }

    public static bool GetSound()
    {
        return instance.sound;
    }

    public static void SetSound(bool sound)
    {
        instance.sound = sound;
    }

    void Initialize()
    {
        dictionary = new Dictionary<string, AudioPlayerData>();
        streams = new AudioPlayerData[numChannels];

        int maxStreams = numChannels;
        int streamType = 3; // AudioManager.STREAM_MUSIC
        int defaultValue = 0;
        androidSoundPool = new AndroidJavaObject("android.media.SoundPool", maxStreams, streamType, defaultValue);
        androidMediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
    }

    void OnDestroy()
    {
        if (androidMediaPlayer != null)
        {
            androidMediaPlayer.Call("release");
            androidMediaPlayer.Dispose();
            androidMediaPlayer = null;
        }

        if (androidSoundPool != null)
        {
            androidSoundPool.Call("release");
            androidSoundPool.Dispose();
            androidSoundPool = null;
        }

        streams = null;
        dictionary = null;
    }

    void Update()
    {
        if (!instance.sound || paused)
            return;

        float time = Time.deltaTime;
        // Skips frames with no elapsed time, such as while the time scale is zero.
        if (time == 0.0f)
            return;

        // Counts down each active channel; a looping channel holds PositiveInfinity, which stays
        // infinite. Clamping at zero is what lets IsPlaying report the channel as finished.
        for (int i = 0; i < instance.numChannels; i++)
        {
            if (streams[i].id != 0)
            {
                streams[i].time -= time;
                if (streams[i].time < 0.0f)
                    streams[i].time = 0.0f;
            }
        }
    }

    public static void Load(string name)
    {
        // Does nothing before Initialize, after OnDestroy, or for a name already loaded.
        if (androidSoundPool != null && androidMediaPlayer != null && !dictionary.ContainsKey(name))
        {
            using (AndroidJavaClass javaUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject ajc = javaUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject assets = ajc.Call<AndroidJavaObject>("getAssets"))
                    {
                        using (AndroidJavaObject afd = assets.Call<AndroidJavaObject>("openFd", name + ".mp3"))
                        {
                            float duration = 1.0f;
                            long startOffset = afd.Call<long>("getStartOffset");
                            long length = afd.Call<long>("getLength");

                            using (AndroidJavaObject fileDescriptor = afd.Call<AndroidJavaObject>("getFileDescriptor"))
                            {
                                // The MediaPlayer is reset and prepared only to read the clip
                                // length; getDuration gives milliseconds, so 2500 becomes 2.5
                                // seconds.
                                androidMediaPlayer.Call("reset");
                                androidMediaPlayer.Call("setDataSource", fileDescriptor, startOffset, length);
                                androidMediaPlayer.Call("prepare");
                                int milliSecs = androidMediaPlayer.Call<int>("getDuration");
                                duration = (float) milliSecs / 1000.0f;
                            }

                            int priority = 1;
                            // SoundPool returns 0 when loading fails; such sounds are not added,
                            // so later Play calls for that name do nothing.
                            int id = androidSoundPool.Call<int>("load", afd, priority);
                            afd.Call("close");

                            if (id != 0)
                            {
                                AudioPlayerData data = new AudioPlayerData();
                                data.id = id;
                                data.time = duration;
                                data.flag = true;
                                dictionary.Add(name, data);
                            }
                        }
                    }
                }
            }
        }
    }

    public static void Play(int channel, string name, float volume = 1.0f, bool loop = false)
    {
        if (androidSoundPool != null)
        {
            // The channel is freed first, even when the new sound then fails to start.
            Stop(channel);

            AudioPlayerData data;
            // Plays only when the player's sound setting is on and the name was loaded.
            if (PlayerData.Instance.isSoundOn && dictionary.TryGetValue(name, out data) && data.flag)
            {
                int priority = 0;
                // SoundPool treats -1 as loop forever; a looping stream gets an infinite
                // countdown, so IsPlaying stays true until Stop.
                int repeat = loop ? -1 : 0;
                float rate = 1.0f;
                int streamId = androidSoundPool.Call<int>("play", data.id, volume, volume, priority, repeat, rate);

                if (streamId != 0)
                {
                    streams[channel].id = streamId;
                    streams[channel].time = loop ? float.PositiveInfinity : data.time;
                }
            }
        }
    }

    public static void Stop(int channel)
    {
        // Only a channel with a live stream id is stopped; clearing id and time marks it free.
        if (androidSoundPool != null && streams[channel].id != 0)
        {
            androidSoundPool.Call("stop", streams[channel].id);
            streams[channel].id = 0;
            streams[channel].time = 0.0f;
        }
    }

    public static bool IsPlaying(int channel)
    {
        // Based on the local countdown rather than a query to the pool: true while time remains or
        // for a looping stream.
        if (androidSoundPool != null && streams[channel].time != 0.0f)
            return true;
        return false;
    }

    public static void Pause()
    {
        // autoPause suspends every active stream; the paused flag also freezes the countdowns in
        // Update.
        if (androidSoundPool != null && !paused)
        {
            paused = true;
            androidSoundPool.Call("autoPause");
        }
    }

    public static void Resume()
    {
        if (androidSoundPool != null && paused)
        {
            paused = false;

            // If sound was turned off while paused, the streams are stopped instead of resumed.
            if (instance.sound)
            {
                androidSoundPool.Call("autoResume");
            }
            else
            {
                for (int i = 0; i < instance.numChannels; i++)
                {
                    Stop(i);
                }
            }
        }
    }
}
