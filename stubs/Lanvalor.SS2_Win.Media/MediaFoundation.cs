// Stand-in for the maker's Lanvalor.SS2_Win.Media (Media Foundation): the file reader.
// GetMediaFileInfo reads the file's real values through TagLibSharp; what TagLib does not give
// (frame rate, pixel aspect ratio, rotation) keeps the values of a plain SC1 movie (30 fps, 1:1, 0).
using System;

namespace Lanvalor.SS2_Win.Media
{
    public struct Ratio : IEquatable<Ratio>
    {
        public Ratio(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Numerator { get; }
        public int Denominator { get; }
        public double Value => (double)Numerator / Denominator;

        public bool Equals(Ratio other) => Numerator == other.Numerator && Denominator == other.Denominator;
        public override bool Equals(object obj) => obj is Ratio r && Equals(r);
        public override int GetHashCode() => Numerator * 397 ^ Denominator;
        public static bool operator ==(Ratio a, Ratio b) => a.Equals(b);
        public static bool operator !=(Ratio a, Ratio b) => !a.Equals(b);
    }

    public class MediaFileInfo
    {
        public bool IsVideoAvailable { get; set; }
        public bool IsAudioAvailable { get; set; }
        public TimeSpan Duration { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Ratio FrameRate { get; set; } = new Ratio(30, 1);
        public Ratio PixelAspectRatio { get; set; } = new Ratio(1, 1);
        public int VideoRotation { get; set; }
        public int AudioBitrate { get; set; }
        public int SamplesPerSecond { get; set; }
        public int NumChannels { get; set; }
    }

    public static class MediaFoundation
    {
        public static MediaFileInfo GetMediaFileInfo(string path)
        {
            using (var file = TagLib.File.Create(path))
            {
                var p = file.Properties;
                return new MediaFileInfo
                {
                    IsVideoAvailable = (p.MediaTypes & TagLib.MediaTypes.Video) != 0,
                    IsAudioAvailable = (p.MediaTypes & TagLib.MediaTypes.Audio) != 0,
                    Duration = p.Duration,
                    Width = p.VideoWidth,
                    Height = p.VideoHeight,
                    AudioBitrate = p.AudioBitrate * 1000,
                    SamplesPerSecond = p.AudioSampleRate,
                    NumChannels = p.AudioChannels,
                };
            }
        }

        /// <summary>The stand-in has no audio renderer.</summary>
        public static bool CheckAudioRendererPresence() => false;
    }
}
