// Stand-in for the phone's Java media player (android.media.MediaPlayer), used to learn a clip's length; also holds the MP3 length reader the music player stand-in shares.
using System;
using System.IO;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("android.media.MediaPlayer")]
    public class MediaPlayer
    {
        string path;
        long offset, length;
        int duration = -1;

        public void reset()
        {
            path = null;
            duration = -1;
        }

        public void setDataSource(FileDescriptor fd, long offset, long length)
        {
            path = fd.Path;
            this.offset = offset;
            this.length = length;
        }

        public void prepare()
        {
            if (path == null)
                throw new InvalidOperationException("MediaPlayer: prepare called with no data source");
            duration = Mp3.DurationMs(path, offset, length);
        }

        /// <summary>The clip's length in ms; -1 before prepare.</summary>
        public int getDuration()
        {
            return duration;
        }

        public void release()
        {
            reset();
        }
    }

    /// <summary>An MP3's length, summed over its frames by walking the frame headers.</summary>
    internal static class Mp3
    {
        static readonly int[,] Bitrates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }, // MPEG-1 layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },    // MPEG-1 layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },     // MPEG-1 layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },    // MPEG-2/2.5 layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },         // MPEG-2/2.5 layers II, III
        };
        static readonly int[] SampleRates = { 44100, 48000, 32000 };

        /// <summary>Length in ms of the MP3 at path (offset and length bound the part read; length below 0 reads to the end).</summary>
        public static int DurationMs(string path, long offset = 0, long length = -1)
        {
            byte[] data;
            using (FileStream file = File.OpenRead(path))
            {
                long count = length < 0 ? file.Length - offset : Math.Min(length, file.Length - offset);
                data = new byte[Math.Max(0, count)];
                file.Position = offset;
                int read = 0;
                while (read < data.Length)
                {
                    int n = file.Read(data, read, data.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
            }

            int pos = 0;
            // An ID3v2 tag before the audio: a 10-byte header and a sync-safe size (plus a footer when flagged).
            if (data.Length >= 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
                pos = 10 + ((data[6] & 0x7f) << 21 | (data[7] & 0x7f) << 14 | (data[8] & 0x7f) << 7 | (data[9] & 0x7f)) + ((data[5] & 0x10) != 0 ? 10 : 0);

            double seconds = 0;
            bool first = true;
            while (pos + 4 <= data.Length)
            {
                int frameLength, samples, sampleRate;
                if (!ReadHeader(data, pos, out frameLength, out samples, out sampleRate))
                {
                    pos++; // not a frame start: look for the next sync
                    continue;
                }
                // A Xing/Info/VBRI header frame carries the stream's info, not audio.
                if (!(first && IsInfoFrame(data, pos, frameLength)))
                    seconds += (double)samples / sampleRate;
                first = false;
                pos += frameLength;
            }
            return (int)Math.Round(seconds * 1000);
        }

        static bool ReadHeader(byte[] d, int p, out int frameLength, out int samples, out int sampleRate)
        {
            frameLength = samples = sampleRate = 0;
            if (d[p] != 0xff || (d[p + 1] & 0xe0) != 0xe0)
                return false;
            int version = (d[p + 1] >> 3) & 3;  // 0: MPEG-2.5, 2: MPEG-2, 3: MPEG-1
            int layer = (d[p + 1] >> 1) & 3;    // 1: III, 2: II, 3: I
            int bitrateIndex = d[p + 2] >> 4;
            int rateIndex = (d[p + 2] >> 2) & 3;
            int padding = (d[p + 2] >> 1) & 1;
            if (version == 1 || layer == 0 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                return false;
            bool mpeg1 = version == 3;
            int row = mpeg1 ? 3 - layer : (layer == 3 ? 3 : 4);
            int bitrate = Bitrates[row, bitrateIndex] * 1000;
            sampleRate = SampleRates[rateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
            if (layer == 3)
            {
                samples = 384;
                frameLength = (12 * bitrate / sampleRate + padding) * 4;
            }
            else
            {
                samples = layer == 1 && !mpeg1 ? 576 : 1152;
                frameLength = samples / 8 * bitrate / sampleRate + padding;
            }
            return frameLength > 4;
        }

        static bool IsInfoFrame(byte[] d, int p, int frameLength)
        {
            int end = Math.Min(d.Length - 4, p + Math.Min(frameLength, 64));
            for (int i = p + 4; i <= end; i++)
            {
                if ((d[i] == 'X' && d[i + 1] == 'i' && d[i + 2] == 'n' && d[i + 3] == 'g') ||
                    (d[i] == 'I' && d[i + 1] == 'n' && d[i + 2] == 'f' && d[i + 3] == 'o') ||
                    (d[i] == 'V' && d[i + 1] == 'B' && d[i + 2] == 'R' && d[i + 3] == 'I'))
                    return true;
            }
            return false;
        }
    }
}
