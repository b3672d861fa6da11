// Replacement for DecoderImporter, the base class of an audio-import library for Unity that
// can't be had here: imports a file or URL into an AudioClip through a subclass's decoder.
using System;
using System.IO;
using UnityEngine;

public abstract class DecoderImporter
{
    protected Uri uri;
    bool failed;

    public AudioClip audioClip { get; private set; }

    // Takes a path or a URL; after an error audioClip stays null.
    public void Import(string uri)
    {
        audioClip = null;
        failed = false;
        this.uri = new Uri(uri);
        try
        {
            Initialize();
            if (failed)
            {
                return;
            }
            var info = GetInfo();
            var samples = new float[info.lengthSamples];
            var offset = 0;
            int read;
            while ((read = GetSamples(samples, offset, 4096)) > 0)
            {
                offset += read;
            }
            audioClip = AudioClip.Create(Path.GetFileNameWithoutExtension(this.uri.LocalPath), info.lengthSamples / info.channels, info.channels, info.frequency, false);
            audioClip.SetData(samples, 0);
        }
        finally
        {
            Cleanup();
        }
    }

    protected abstract void Initialize();

    protected abstract void Cleanup();

    protected abstract AudioInfo GetInfo();

    protected abstract int GetSamples(float[] buffer, int offset, int count);

    protected void OnError(string error) => failed = true;

    protected class AudioInfo
    {
        // lengthSamples counts the samples of all channels together.
        public readonly int lengthSamples, frequency, channels;

        public AudioInfo(int lengthSamples, int frequency, int channels)
        {
            this.lengthSamples = lengthSamples;
            this.frequency = frequency;
            this.channels = channels;
        }
    }
}
