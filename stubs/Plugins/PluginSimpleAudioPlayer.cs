// Stands in for the Plugin.SimpleAudioPlayer package (CrossSimpleAudioPlayer, ISimpleAudioPlayer): the phone's
// speaker. Load reads the WAV header for the Duration; Play/Stop/Seek/Loop keep the playing state over that
// duration by the clock (IsPlaying turns false when the sound ends, unless it loops). Nothing is heard.
using System;
using System.IO;
using System.Text;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayerImplementation();

        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayerImplementation();
        }
    }

    public interface ISimpleAudioPlayer
    {
        double Duration { get; }
        double Volume { get; set; }
        bool IsPlaying { get; }
        bool Loop { get; set; }
        bool Load(Stream audioStream);
        void Play();
        void Stop();
        void Seek(double position);
    }

    public class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        readonly object sync = new object();
        double position;        // seconds into the sound when it last started or stopped
        DateTime? startedAt;    // when it started, while it plays
        bool loop;

        public double Duration { get; private set; }

        public double Volume { get; set; } = 0.5;

        public bool Loop
        {
            get { return loop; }
            set
            {
                lock (sync)
                {
                    bool playing = Playing();
                    position = Position();
                    loop = value;
                    startedAt = playing ? DateTime.UtcNow : (DateTime?)null;
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                lock (sync)
                {
                    return Playing();
                }
            }
        }

        /// <summary>
        /// Only a RIFF/WAVE stream gets a positive Duration here, so Load returns false for MP3 and
        /// other formats, which the package plays on Android.
        /// </summary>
        public bool Load(Stream audioStream)
        {
            var bytes = new MemoryStream();
            audioStream.CopyTo(bytes);
            lock (sync)
            {
                startedAt = null;
                position = 0;
                Duration = WavDuration(bytes.ToArray());
                return Duration > 0;
            }
        }

        public void Play()
        {
            lock (sync)
            {
                if (Duration <= 0)
                    return;
                double at = Position();
                position = Playing() || at >= Duration ? 0 : at;
                startedAt = DateTime.UtcNow;
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                startedAt = null;
                position = 0;
            }
        }

        public void Seek(double position)
        {
            lock (sync)
            {
                bool playing = Playing();
                this.position = Math.Max(0, Math.Min(position, Duration));
                startedAt = playing ? DateTime.UtcNow : (DateTime?)null;
            }
        }

        bool Playing()
        {
            return startedAt != null && (loop || Elapsed() < Duration);
        }

        double Elapsed()
        {
            return position + (DateTime.UtcNow - startedAt.Value).TotalSeconds;
        }

        double Position()
        {
            if (startedAt == null)
                return position;
            return loop ? Elapsed() % Duration : Math.Min(Elapsed(), Duration);
        }

        // Seconds of sound in a RIFF/WAVE file: the "data" chunk's size over the "fmt " chunk's byte rate.
        static double WavDuration(byte[] wav)
        {
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                return 0;

            long byteRate = 0;
            long at = 12;
            while (at + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, (int)at, 4);
                long size = Math.Min(BitConverter.ToUInt32(wav, (int)at + 4), wav.Length - at - 8);
                if (id == "fmt " && size >= 12)
                    byteRate = BitConverter.ToUInt32(wav, (int)at + 16);
                if (id == "data")
                    return byteRate > 0 ? size / (double)byteRate : 0;
                at += 8 + size + (size & 1);
            }
            return 0;
        }
    }
}
