/*
 * Makes a one-time backup of a file in a sibling "back" folder, copying in 1 MiB chunks. Each
 * chunk reports percent progress to a SmallProgressControl and can be cancelled through the
 * control's token. A partial backup is deleted on failure, so the existence check in BackupFile
 * only ever sees complete copies.
 */
using System;
using System.IO;
using System.Threading;

using Lanvalor.SS2_Win.DateCorrection.Views;

namespace Lanvalor.SS2_Win.DateCorrection.Models
{
    public static class FileUtil
    {
        const int CopyBufferSize = 1024 * 1024;

        /// <summary>
        /// ファイルと同じフォルダーの back フォルダーにあるバックアップのパス
        /// </summary>
        public static string MakeBackupFilename(string path)
        {
            // Example: videos/a.mp4 gives videos/back/a.mp4.
            return Path.Combine(Path.GetDirectoryName(path), "back", Path.GetFileName(path));
        }

        /// <summary>
        /// ファイルを back フォルダにバックアップする。すでにバックアップがあるときは何もしない (false)
        /// </summary>
        /// <exception cref="OperationCanceledException"></exception>
        public static bool BackupFile(string path, SmallProgressControl control)
        {
            string backfilename = MakeBackupFilename(path);
            // An existing backup is never overwritten, so the first backup made is the one kept.
            if (File.Exists(backfilename))
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(backfilename));

            bool done = false;
            try
            {
                FileCopyEx(path, backfilename, (x) => { control.SetProgressValue2(x); }, control.cts);
                done = true;
                return true;
            }
            finally
            {
                // The delete covers cancellation as well as I/O errors. A partial copy left behind
                // would later count as an existing backup.
                if (!done && File.Exists(backfilename))
                    File.Delete(backfilename);
            }
        }

        /// <summary>
        /// 進捗 (%) を通知しながら分割してコピーする。キャンセルされたときは OperationCanceledException
        /// </summary>
        public static void FileCopyEx(string src, string dest, Action<int> progress, CancellationTokenSource cts)
        {
            using (var input = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var output = new FileStream(dest, FileMode.Create, FileAccess.Write))
            {
                var buffer = new byte[CopyBufferSize];
                long copied = 0;
                int read;
                // An empty source reports only 0, and the loop below never runs, so no division by
                // a zero length happens.
                progress(0);
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The cancellation check runs after each read and before writing that chunk.
                    cts.Token.ThrowIfCancellationRequested();
                    output.Write(buffer, 0, read);
                    copied += read;
                    // Example: for a 3 MiB file, the first 1 MiB chunk reports 1048576 * 100 /
                    // 3145724... about 33, and the last chunk reports 100.
                    progress((int)(copied * 100 / input.Length));
                }
            }
        }
    }
}
