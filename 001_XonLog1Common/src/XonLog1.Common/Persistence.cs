/*
 * Saves and loads IPersistable objects as single LZ4-compressed UTF-8 JSON files. Each static call
 * builds a fresh SingleFileSettingsProvider bound to one path. The base JsonSettingsProvider turns
 * objects into text and back, and the nested class only moves that text through the compressed
 * file stream. A missing file loads as a freshly defaulted object rather than failing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common.Settings;

using Newtonsoft.Json;

using LZ4;


namespace Lanvalor.SS2_Win.Common
{
    /// <summary>
    /// Base for persisted types. FileVersion is its only member, so any file can be read as this
    /// type just to check its version.
    /// </summary>
    [DataContract]
    public class IPersistable
    {
        /// <summary>
        /// The file version.
        /// </summary>
        [DataMember]
        public int FileVersion { get; set; }
    }

    public static class Persistence
    {
        public static T CreateNew<T>() where T : IPersistable, new()
            => JsonSettingsProvider.CreateAllDefault<T>();

        /// <summary>
        /// Reads the whole file as the base type and ignores its other members. A missing or empty
        /// file yields a new object, so the result is 0.
        /// </summary>
        public static async Task<int> GetVersionAsync(string filepath)
        {
            var provider = new SingleFileSettingsProvider(filepath);
            var obj = await provider.LoadAsync<IPersistable>();

            return obj.FileVersion;
        }

        public static Task<T> LoadAsync<T>(string filepath)
            where T : IPersistable
        {
            var provider = new SingleFileSettingsProvider(filepath);
            return provider.LoadAsync<T>();
        }

        public static Task SaveAsync<T>(string filepath, T obj)
            where T : IPersistable
        {
            var provider = new SingleFileSettingsProvider(filepath);
            return provider.SaveAsync<T>(obj);
        }

        class SingleFileSettingsProvider : JsonSettingsProvider
        {
            readonly string _filePath;
            readonly Encoding _encoding;

            public SingleFileSettingsProvider(string filepath)
            : this(filepath, Encoding.UTF8)
            { }

            public SingleFileSettingsProvider(string filepath, Encoding encoding)
            {
                _filePath = filepath;
                _encoding = encoding;
            }

            /// <summary>
            /// Every type maps to the same key, and the read and write methods ignore the key,
            /// because one provider serves one file.
            /// </summary>
            protected override string GetKey(Type type)
                => "file";

            protected override async Task<string> ReadTextAsync(string key)
            {
                this.LogVerbose("FilePath={FilePath}", (object)_filePath);

                // Empty text makes the base LoadAsync return defaults instead of throwing.
                if (!File.Exists(_filePath)) { return string.Empty; }

                using (var file = File.Open(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var lz4 = new LZ4Stream(file, CompressionMode.Decompress, LZ4StreamFlags.None, 1048576))
                using (var reader = new StreamReader(lz4, _encoding))
                {
                    string contents = await reader.ReadToEndAsync();
                    this.LogVerbose("{Contents:l}", (object)contents);

                    return contents;
                }
            }

            protected override async Task WriteTextAsync(string key, string contents)
            {
                this.LogVerbose("FilePath={FilePath}", (object)_filePath);
                this.LogVerbose("{Contents:l}", (object)contents);

                // Create truncates an existing file. The nested usings dispose the writer, then
                // the compressor, then the file, so buffered text is flushed and compressed before
                // the file closes.
                using (var file = File.Open(_filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var lz4 = new LZ4Stream(file, CompressionMode.Compress, LZ4StreamFlags.None, 1048576))
                using (var writer = new StreamWriter(lz4, _encoding))
                {
                    await writer.WriteAsync(contents);
                }
            }
        }

    }
}
