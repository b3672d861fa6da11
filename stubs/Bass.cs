// Replacement for BASS (Un4seen.Bass), a native audio library that can't be had here: decodes
// WAV (NAudio), MP3 (NLayer) and Ogg Vorbis (NVorbis) files and URLs to 32-bit float samples.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using NAudio.Wave;
using NLayer;
using NVorbis;

namespace Un4seen.Bass
{
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_SAMPLE_FLOAT = 0x100,
        BASS_STREAM_DECODE = 0x200000
    }

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_FILEOPEN = 2,
        BASS_ERROR_ALREADY = 14,
        BASS_ERROR_FILEFORM = 41
    }

    public class BASS_CHANNELINFO
    {
        public int freq;
        public int chans;
    }

    public delegate void DOWNLOADPROC(IntPtr buffer, int length, IntPtr user);

    public static class Bass
    {
        class Stream : BASS_CHANNELINFO
        {
            public float[] samples;
            public int position;
        }

        static readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();
        static int lastHandle;
        static bool initialized;
        static BASSError error;

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            error = initialized ? BASSError.BASS_ERROR_ALREADY : BASSError.BASS_OK;
            initialized = true;
            return error == BASSError.BASS_OK;
        }

        public static BASSError BASS_ErrorGetCode() => error;

        /// <summary>
        /// Offset, length and flags are ignored, and the whole file is decoded into memory at once.
        /// BASS instead starts at offset and reads the file as the stream is used.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags) => CreateStream(() => File.ReadAllBytes(file));

        /// <summary>
        /// Here proc is never called and offset is ignored. BASS passes the downloaded data to proc
        /// as it arrives.
        /// </summary>
        public static int BASS_StreamCreateURL(string url, int offset, BASSFlag flags, DOWNLOADPROC proc, IntPtr user) => CreateStream(() => new WebClient().DownloadData(url));

        public static bool BASS_StreamFree(int handle) => Done(streams.Remove(handle));

        /// <summary>
        /// An unknown handle throws KeyNotFoundException here. BASS.NET instead returns null and
        /// sets an error code.
        /// </summary>
        public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle) => Done(streams[handle]);

        public static long BASS_ChannelGetLength(int handle) => Done(streams[handle].samples.LongLength * sizeof(float));

        public static int BASS_ChannelGetData(int handle, float[] buffer, int length)
        {
            var stream = streams[handle];
            var count = Math.Min(length / sizeof(float), stream.samples.Length - stream.position);
            Array.Copy(stream.samples, stream.position, buffer, 0, count);
            stream.position += count;
            return Done(count * sizeof(float));
        }

        static T Done<T>(T result)
        {
            error = BASSError.BASS_OK;
            return result;
        }

        static int CreateStream(Func<byte[]> read)
        {
            var stream = new Stream();
            error = BASSError.BASS_ERROR_FILEOPEN;
            try
            {
                var data = read();
                var input = new MemoryStream(data);
                error = BASSError.BASS_ERROR_FILEFORM;
                // The decoder is picked by the data's own header, as BASS does.
                var header = Encoding.ASCII.GetString(data, 0, Math.Min(4, data.Length));
                if (header == "RIFF")
                {
                    var wav = new WaveFileReader(input).ToSampleProvider();
                    Decode(stream, wav.WaveFormat.SampleRate, wav.WaveFormat.Channels, wav.Read);
                }
                else if (header == "OggS")
                {
                    var ogg = new VorbisReader(input, true);
                    Decode(stream, ogg.SampleRate, ogg.Channels, ogg.ReadSamples);
                }
                else
                {
                    var mp3 = new MpegFile(input);
                    Decode(stream, mp3.SampleRate, mp3.Channels, mp3.ReadSamples);
                }
            }
            catch (Exception)
            {
            }
            if (!(stream.samples?.Length > 0))
            {
                return 0;
            }
            streams.Add(++lastHandle, stream);
            return Done(lastHandle);
        }

        static void Decode(Stream stream, int freq, int chans, Func<float[], int, int, int> read)
        {
            var samples = new List<float>();
            var chunk = new float[4096];
            int count;
            while ((count = read(chunk, 0, chunk.Length)) > 0)
            {
                samples.AddRange(new ArraySegment<float>(chunk, 0, count));
            }
            stream.freq = freq;
            stream.chans = chans;
            stream.samples = samples.ToArray();
        }
    }
}
