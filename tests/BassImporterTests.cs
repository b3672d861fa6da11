using System.IO;
using System.Linq;
using NAudio.Wave;
using Xunit;

public class BassImporterTests
{
    // Writes samples as a 32-bit float WAV, so they decode back unchanged.
    internal static string WriteWav(string path, int channels, float[] samples)
    {
        using (var writer = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(22050, channels)))
        {
            writer.WriteSamples(samples, 0, samples.Length);
        }
        return path;
    }

    [Fact]
    public void WavDecodesToClipWithItsChannelsFrequencyLengthAndSamples()
    {
        // More samples than one read takes, so the clip is filled over several reads.
        var samples = Enumerable.Range(0, 10000).Select(i => (i % 200 - 100) / 200f).ToArray();
        var importer = new BassImporter();

        importer.Import(WriteWav(Path.GetTempFileName() + ".wav", 2, samples));

        var clip = importer.audioClip;
        Assert.Equal(2, clip.channels);
        Assert.Equal(22050, clip.frequency);
        Assert.Equal(5000, clip.samples);
        var decoded = new float[samples.Length];
        clip.GetData(decoded, 0);
        Assert.Equal(samples, decoded);
    }

    [Fact]
    public void MissingFileOrNonAudioFileLeavesNoClip()
    {
        var notAudio = Path.GetTempFileName() + ".ogg";
        File.WriteAllText(notAudio, "not audio");
        var wav = WriteWav(Path.GetTempFileName() + ".wav", 1, new[] { 0.5f });
        var importer = new BassImporter();

        foreach (var file in new[] { notAudio + ".missing", notAudio })
        {
            // The clip of the import before must not stay behind.
            importer.Import(wav);
            importer.Import(file);
            Assert.Null(importer.audioClip);
        }
    }
}
