/*
 * Keeps each settings key as a separate UTF-8 text file named key + ".json" under one folder,
 * which by default is Lanvalor\XonLog1\Settings under LocalApplicationData. The two overrides only
 * move raw text: reading returns the file's whole contents, and writing replaces them. Both log
 * the resolved path first.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Lanvalor.SS2_Win.Common.Settings
{
    /// <summary>
    /// One JSON file per settings key, in a folder shared by the XonLog1 programs.
    /// </summary>
    public class FileSettingsProvider : JsonSettingsProvider
    {
        readonly string _folder;

        public FileSettingsProvider()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanvalor", "XonLog1", "Settings"))
        { }

        public FileSettingsProvider(string folder)
        {
            _folder = folder;
        }

        string GetPath(string key)
            => Path.Combine(_folder, key + ".json");

        protected override async Task<string> ReadTextAsync(string key)
        {
            string path = GetPath(key);
            this.LogVerbose("FilePath={FilePath}", (object)path);

            // A key that was never saved reads as an empty string instead of throwing.
            if (!File.Exists(path)) { return string.Empty; }

            using (var reader = new StreamReader(path, Encoding.UTF8))
            {
                return await reader.ReadToEndAsync();
            }
        }

        protected override async Task WriteTextAsync(string key, string contents)
        {
            string path = GetPath(key);
            this.LogVerbose("FilePath={FilePath}", (object)path);

            // CreateDirectory does nothing when the folder already exists, so only the first write
            // creates it.
            Directory.CreateDirectory(_folder);
            // append is false, so the file is replaced, not extended; the BOM that Encoding.UTF8
            // writes is removed again by the UTF-8 reader.
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                await writer.WriteAsync(contents);
            }
        }
    }
}
