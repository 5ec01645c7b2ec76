/*
 * Reads and rewrites the creation time stored in an MP4 file's movie header. Both public methods
 * open the file and call SeekToCreationTime, which uses SeekToAtom to walk the atom tree from the
 * start of the stream. SeekToCreationTime leaves the stream positioned on the creation time field
 * and returns the header version. That version picks a 64-bit field (version 1) or a 32-bit field
 * (any other version), counted in big-endian seconds from the 1904 UTC epoch. Failures are logged
 * and then rethrown to the caller.
 */
using System;

using Lanvalor.SS2_Win.Common;

namespace Lanvalor.SS2_Win.Models
{
  /// <summary>
  /// MP4の操作に関する定義及びユーティリティメソッドを提供します。
  /// </summary>
  public static class Mp4Util
  {
    private const UInt32 AtomType_FileType = 0x70797466; // 'f' 't' 'y' 'p' (リトルエンディアンで読込)
    private const UInt32 AtomType_MediaData = 0x7461646D; // 'm' 'd' 'a' 't' (リトルエンディアンで読込)
    private const UInt32 AtomType_Movie = 0x766F6F6D; // 'm' 'o' 'o' 'v' (リトルエンディアンで読込)
    private const UInt32 AtomType_MovieHeader = 0x6468766D; // 'm' 'v' 'h' 'd' (リトルエンディアンで読込)

    /// <summary>
    /// Combines four bytes with the most significant byte first, so the bytes 00 00 00 18 give 24.
    /// ReadBytes returns fewer bytes at the end of the stream, which is turned into
    /// EndOfStreamException here.
    /// </summary>
    private static UInt32 ReadUInt32BE(System.IO.BinaryReader reader)
    {
      var bytes = reader.ReadBytes(4);
      if(bytes.Length != 4) {
        throw new System.IO.EndOfStreamException();
      }
      return ((UInt32)bytes[0] << 24) | ((UInt32)bytes[1] << 16) | ((UInt32)bytes[2] << 8) | ((UInt32)bytes[3]);
    }

    /// <summary>
    /// Scans sibling atoms from the current position. On a match it returns with the stream just
    /// past that atom's header, so the next read is the atom's payload. On a mismatch it skips the
    /// payload: an atom of size 0x18 with an 8-byte header skips 16 bytes.
    /// </summary>
    private static void SeekToAtom(System.IO.BinaryReader reader, UInt32 atomtype)
    {
      while(true) {
        var headsize = 8;
        var chunksize = (long)ReadUInt32BE(reader);
        var type = reader.ReadUInt32();
        // A size of 1 means a 64-bit size follows the type field, which makes the header 16 bytes
        // long.
        if(chunksize == 0x1) {
          // C# evaluates operands left to right, so the high word is read before the low word.
          chunksize = ((long)ReadUInt32BE(reader) << 32) | ReadUInt32BE(reader);
          headsize = 16;
        }
        // The type is checked before the zero-size test, so a matching atom that declares size 0
        // is still accepted.
        if(type == atomtype) {
          break;
        }
        else if(chunksize == 0x0) {
          throw new System.IO.EndOfStreamException();
        }
        reader.BaseStream.Seek(chunksize - headsize, System.IO.SeekOrigin.Current);
      }
    }

    // moov/mvhd の作成日時 (バージョン・フラグの4バイトの後) へ移動し、バージョン (1 なら日時は64ビット) を返します。
    private static byte SeekToCreationTime(System.IO.BinaryReader reader)
    {
      // The stream must be at offset 0. After moov matches, the stream sits at moov's payload, so
      // the second scan searches moov's children for mvhd.
      SeekToAtom(reader, AtomType_Movie);
      SeekToAtom(reader, AtomType_MovieHeader);
      var bytes = reader.ReadBytes(4);
      if(bytes.Length != 4) {
        throw new System.IO.EndOfStreamException();
      }
      // Only the version byte is returned; the three flag bytes have already been consumed.
      return bytes[0];
    }

    /// <summary>
    /// ファイルよりコンテナに記載された作成日時を取得します。
    /// </summary>
    /// <param name="filepath">ファイルのパス。</param>
    /// <returns>コンテナに記載された作成日時。</returns>
    public static DateTime GetCreationTime(string filepath)
    {
      #region [Trace]
      LogUtil.LogVerbose<object>(typeof(Mp4Util), @"FilePath={FilePath}", filepath, @"GetCreationTime");
      #endregion

      try {
        // FileShare.Read lets other readers open the file while it is being parsed.
        using(var fs = System.IO.File.Open(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)) {
          using(var reader = new System.IO.BinaryReader(fs)) {
            // Version 1 joins two big-endian words into a 64-bit count; any other version reads
            // one 32-bit word.
            var creationData = SeekToCreationTime(reader) == 1 ? ((UInt64)ReadUInt32BE(reader) << 32) | ReadUInt32BE(reader) : ReadUInt32BE(reader);
            // Example: a count of 86400 gives one day after the epoch, as a UTC DateTime.
            return new DateTime(1904, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc).AddSeconds(creationData);
          }
        }
      }
      catch(Exception e) {
        LogUtil.LogError(typeof(Mp4Util), e, @"An error occurred in file reading.", @"GetCreationTime");
        // A bare throw rethrows with the original stack trace after logging.
        throw;
      }
    }

    /// <summary>
    /// コンテナに記載された作成日時 (GetCreationTimeが読む欄) を書き換えます。
    /// </summary>
    /// <param name="filepath">ファイルのパス。</param>
    /// <param name="creationTime">新しい作成日時。Local以外はUTCとして扱います。</param>
    public static void SetCreationTime(string filepath, DateTime creationTime)
    {
      #region [Trace]
      LogUtil.LogVerbose<object, DateTime>(typeof(Mp4Util), @"FilePath={FilePath} CreationTime={CreationTime}", filepath, creationTime, @"SetCreationTime");
      #endregion

      // Only Local values are shifted. Utc and Unspecified values are taken as UTC without change.
      var utc = creationTime.Kind == DateTimeKind.Local ? creationTime.ToUniversalTime() : creationTime;
      // The cast drops fractional seconds, so 12.7 seconds past the epoch is stored as 12.
      var seconds = (UInt64)(utc - new DateTime(1904, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
      try {
        using(var fs = System.IO.File.Open(filepath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read)) {
          using(var reader = new System.IO.BinaryReader(fs)) {
            // After the seek, the stream position is the start of the field, so the write
            // overwrites it in place.
            var size = SeekToCreationTime(reader) == 1 ? 8 : 4;
            // Builds eight big-endian bytes and writes the last size of them. For a 4-byte field,
            // 0x100000002 is written as 00 00 00 02, dropping the high word.
            fs.Write(new[] { (byte)(seconds >> 56), (byte)(seconds >> 48), (byte)(seconds >> 40), (byte)(seconds >> 32), (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds }, 8 - size, size);
          }
        }
      }
      catch(Exception e) {
        LogUtil.LogError(typeof(Mp4Util), e, @"An error occurred in file writing.", @"SetCreationTime");
        throw;
      }
    }
  }
}
