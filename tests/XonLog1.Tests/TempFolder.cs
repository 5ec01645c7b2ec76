/*
 * Gives each test its own uniquely named folder under the temp path, builds paths inside it with
 * File, and deletes it recursively on Dispose.
 */
using System;
using System.IO;

namespace XonLog1.Tests
{
    /// <summary>A fresh folder under the temp path, deleted with the test.</summary>
    sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xonlog1-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        /// <summary>
        /// Only joins the parts to the folder; it creates nothing.
        /// </summary>
        public string File(params string[] parts) => System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));

        public void Dispose()
        {
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }
}
