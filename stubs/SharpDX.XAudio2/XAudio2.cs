// Replacement for the SharpDX.XAudio2 package, which no NuGet registry serves. It holds only the
// members that SoundManager calls: a source voice plays the bytes submitted to it, in their own
// format, through NAudio's WaveOutEvent at the mastering voice's volume.
using System;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace SharpDX.XAudio2
{
    /// <summary>
    /// The engine; it keeps the volume that its mastering voice sets.
    /// </summary>
    public class XAudio2 : IDisposable
    {
        internal float Volume = 1f;

        public void Dispose()
        {
        }
    }

    public class MasteringVoice : IDisposable
    {
        private readonly XAudio2 device;

        public MasteringVoice(XAudio2 device, int inputChannels, int inputSampleRate)
        {
            this.device = device;
        }

        public void SetVolume(float volume)
        {
            device.Volume = volume;
        }

        public void Dispose()
        {
        }
    }

    public enum BufferFlags
    {
        None,
        EndOfStream,
    }

    public class AudioBuffer
    {
        public DataStream Stream { get; set; }
        public int AudioBytes { get; set; }
        public BufferFlags Flags { get; set; }
    }

    public class SourceVoice : IDisposable
    {
        private readonly XAudio2 device;
        private readonly WaveFormat format;
        private byte[] data;
        private WaveOutEvent player;

        /// <summary>
        /// Raised when the submitted bytes have played.
        /// </summary>
        public event Action<IntPtr> BufferEnd;

        public SourceVoice(XAudio2 device, Multimedia.WaveFormat sourceFormat, bool enableCallbackEvents)
        {
            this.device = device;
            format = WaveFormat.CreateCustomFormat((WaveFormatEncoding)sourceFormat.Encoding, sourceFormat.SampleRate, sourceFormat.Channels,
                sourceFormat.AverageBytesPerSecond, sourceFormat.BlockAlign, sourceFormat.BitsPerSample);
        }

        /// <summary>
        /// Copies AudioBytes bytes from the buffer's stream, from its current position.
        /// </summary>
        public void SubmitSourceBuffer(AudioBuffer buffer, uint[] decodedXMWAPacketInfo)
        {
            data = new byte[buffer.AudioBytes];
            buffer.Stream.Read(data, 0, data.Length);
        }

        /// <summary>
        /// Plays the submitted bytes and raises BufferEnd when they end.
        /// </summary>
        public void Start()
        {
            SampleChannel channel = new SampleChannel(new RawSourceWaveStream(new MemoryStream(data), format));
            channel.Volume = device.Volume;
            player = new WaveOutEvent();
            player.Init(new SampleToWaveProvider16(channel));
            player.PlaybackStopped += (sender, e) => BufferEnd?.Invoke(IntPtr.Zero);
            player.Play();
        }

        /// <summary>
        /// Stops the voice and releases its player.
        /// </summary>
        public void DestroyVoice()
        {
            player?.Dispose();
            player = null;
        }

        public void Dispose()
        {
            data = null;
        }
    }
}
