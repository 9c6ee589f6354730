// Stand-in for the phone's Java sound-effect player (android.media.SoundPool): loaded sounds and the streams playing them.
using System.Collections.Generic;
using System.IO;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("android.media.SoundPool")]
    public class SoundPool
    {
        readonly int maxStreams;
        readonly Dictionary<int, string> sounds = new Dictionary<int, string>();
        // Playing streams: stream id -> sound id, oldest first; paused ones are listed in paused.
        readonly List<KeyValuePair<int, int>> streams = new List<KeyValuePair<int, int>>();
        readonly HashSet<int> paused = new HashSet<int>();
        int nextSoundId = 1, nextStreamId = 1;

        public SoundPool(int maxStreams, int streamType, int srcQuality)
        {
            this.maxStreams = maxStreams;
        }

        /// <summary>Loads an asset; gives its sound id, or 0 when it cannot be read.</summary>
        public int load(AssetFileDescriptor afd, int priority)
        {
            string path = afd.getFileDescriptor().Path;
            try
            {
                using (File.OpenRead(path)) { }
            }
            catch (IOException)
            {
                return 0;
            }
            catch (System.UnauthorizedAccessException)
            {
                return 0;
            }
            int id = nextSoundId++;
            sounds.Add(id, path);
            return id;
        }

        /// <summary>Starts a loaded sound; gives its stream id, or 0 when the sound is not loaded. The oldest stream stops when all are busy.</summary>
        public int play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (!sounds.ContainsKey(soundID))
                return 0;
            if (streams.Count >= maxStreams)
                stop(streams[0].Key);
            int streamId = nextStreamId++;
            streams.Add(new KeyValuePair<int, int>(streamId, soundID));
            return streamId;
        }

        public void stop(int streamID)
        {
            streams.RemoveAll(s => s.Key == streamID);
            paused.Remove(streamID);
        }

        public void autoPause()
        {
            foreach (KeyValuePair<int, int> s in streams)
                paused.Add(s.Key);
        }

        public void autoResume()
        {
            paused.Clear();
        }

        public void release()
        {
            sounds.Clear();
            streams.Clear();
            paused.Clear();
        }
    }
}
