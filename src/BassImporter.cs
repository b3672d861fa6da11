/*
 * Decodes audio from a local file or a URL through BASS into 32-bit float samples for the
 * DecoderImporter base class. The base class drives a single stream handle through Initialize,
 * GetInfo, GetSamples and Cleanup.
 */
using System;
using UnityEngine;
using Un4seen.Bass;

public class BassImporter : DecoderImporter
{
    private float[] offsetBuffer;
    private int handle = -1;
    public BassImporter() => Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
    protected override void Initialize()
    {
        BASSFlag flags = BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT;
        if (uri.IsFile) handle = Bass.BASS_StreamCreateFile(uri.LocalPath, 0, 0, flags);
        else handle = Bass.BASS_StreamCreateURL(uri.AbsoluteUri, 0, flags, null, IntPtr.Zero);

        BASSError error = Bass.BASS_ErrorGetCode();
        // BASS_ERROR_ALREADY is accepted as success; any other non-OK code is passed to OnError by
        // its enum name.
        if (error != BASSError.BASS_OK && error != BASSError.BASS_ERROR_ALREADY) OnError(error.ToString());
    }

    protected override void Cleanup()
    {
        if (handle != -1) Bass.BASS_StreamFree(handle);
    }

    protected override AudioInfo GetInfo()
    {
        BASS_CHANNELINFO info = Bass.BASS_ChannelGetInfo(handle);
        // The byte length divided by four counts floats across all channels: one second of stereo
        // at 44100 Hz is 352800 bytes, giving 88200.
        int length = (int)Bass.BASS_ChannelGetLength(handle) / sizeof(float);
        return new AudioInfo(length, info.freq, info.chans);
    }

    protected override int GetSamples(float[] buffer, int offset, int count)
    {
        if (offsetBuffer == null || offsetBuffer.Length != count) offsetBuffer = new float[count];
        // Asks for at most count floats, fewer if buffer has less room after offset; BASS takes
        // and returns a length in bytes.
        int read = Bass.BASS_ChannelGetData(handle, offsetBuffer, Math.Min(count, buffer.Length - offset) * sizeof(float));
        read /= sizeof(float);

        Array.Copy(offsetBuffer, 0, buffer, offset, read);

        return read;
    }
}
