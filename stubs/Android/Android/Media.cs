// Stands in for Android.Media.AudioRecord: the phone's microphone. Its input is the WAV file named by
// env CALTARIX_MICROPHONE (PCM 16-bit, read at StartRecording; the first channel, taken at the
// recording's sample rate), delivered at real-time pace: Read blocks until its samples have been
// "heard". After the end of the file, and with no file, it hears silence.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Android.Media
{
    public enum AudioSource
    {
        Default = 0,
        Mic = 1,
    }

    public enum ChannelIn
    {
        Mono = 16,
    }

    public enum Encoding
    {
        Pcm16bit = 2,
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1,
    }

    public enum RecordState
    {
        Stopped = 1,
        Recording = 3,
    }

    public class AudioRecord
    {
        public const int ErrorInvalidOperation = -3;

        short[] input = new short[0];
        int inputRate = 1;
        long delivered;
        Stopwatch clock;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            SampleRate = sampleRateInHz;
            State = sampleRateInHz > 0 && bufferSizeInBytes > 0 ? State.Initialized : State.Uninitialized;
        }

        public int SampleRate { get; }
        public State State { get; private set; }
        public RecordState RecordingState { get; private set; } = RecordState.Stopped;

        /// <summary>
        /// 40 ms of 16-bit mono samples.
        /// </summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat)
        {
            // channelConfig and audioFormat are ignored, and any rate gives a size here, 0 below
            // 25 Hz. Android returns ERROR_BAD_VALUE for a rate or format it cannot record with.
            return sampleRateInHz / 25 * 2;
        }

        /// <summary>
        /// Recording starts whatever State is, unlike Android, which throws IllegalStateException
        /// when the record is not initialized.
        /// </summary>
        public void StartRecording()
        {
            ReadWav(Environment.GetEnvironmentVariable("CALTARIX_MICROPHONE"));
            delivered = 0;
            clock = Stopwatch.StartNew();
            RecordingState = RecordState.Recording;
        }

        public int Read(short[] audioData, int offsetInShorts, int sizeInShorts)
        {
            if (RecordingState != RecordState.Recording)
                return ErrorInvalidOperation;
            long due = (delivered + sizeInShorts) * 1000 / SampleRate - clock.ElapsedMilliseconds;
            if (due > 0)
                Thread.Sleep((int)due);
            for (int i = 0; i < sizeInShorts; i++)
            {
                long source = (delivered + i) * inputRate / SampleRate;
                audioData[offsetInShorts + i] = source < input.Length ? input[source] : (short)0;
            }
            delivered += sizeInShorts;
            return sizeInShorts;
        }

        public void Stop()
        {
            RecordingState = RecordState.Stopped;
        }

        public void Release()
        {
            Stop();
            State = State.Uninitialized;
        }

        void ReadWav(string path)
        {
            input = new short[0];
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12); // "RIFF", size, "WAVE"
                int channels = 1, bits = 16;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    long next = reader.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        reader.ReadInt16(); // format: PCM
                        channels = reader.ReadInt16();
                        inputRate = reader.ReadInt32();
                        reader.ReadBytes(6); // byte rate, block align
                        bits = reader.ReadInt16();
                    }
                    else if (id == "data" && bits == 16)
                    {
                        int frames = Math.Min(size, (int)(reader.BaseStream.Length - reader.BaseStream.Position)) / (2 * channels);
                        input = new short[frames];
                        for (int i = 0; i < frames; i++)
                        {
                            input[i] = reader.ReadInt16();
                            reader.ReadBytes(2 * (channels - 1));
                        }
                    }
                    reader.BaseStream.Position = Math.Min(next, reader.BaseStream.Length);
                }
            }
        }
    }
}
