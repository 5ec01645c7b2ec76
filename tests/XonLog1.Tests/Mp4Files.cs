using System;
using System.IO;
using System.Linq;

namespace XonLog1.Tests
{
    /// <summary>Writes a small MP4 container: ftyp, mdat, moov/mvhd (version 0, or 1 with 64-bit times) with the given creation time.</summary>
    static class Mp4Files
    {
        public const int CreationTimeOffset = 16 + 12 + 8 + 8 + 4;

        public static void Write(string path, DateTime creationUtc, byte version = 0)
        {
            ulong seconds = (ulong)(creationUtc - new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            byte[] Time(ulong v) => version == 1 ? BigEndian((uint)(v >> 32)).Concat(BigEndian((uint)v)).ToArray() : BigEndian((uint)v);
            var mvhd = Atom("mvhd", new byte[] { version, 0, 0, 0 }.Concat(Time(seconds)).Concat(Time(seconds)).Concat(BigEndian(1000)).Concat(Time(5000)).ToArray());
            var bytes = Atom("ftyp", System.Text.Encoding.ASCII.GetBytes("isom").Concat(new byte[4]).ToArray())
                .Concat(Atom("mdat", new byte[] { 1, 2, 3, 4 }))
                .Concat(Atom("moov", mvhd));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes.ToArray());
        }

        static byte[] Atom(string type, byte[] body)
            => BigEndian((uint)(8 + body.Length)).Concat(System.Text.Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();

        static byte[] BigEndian(uint v)
            => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
