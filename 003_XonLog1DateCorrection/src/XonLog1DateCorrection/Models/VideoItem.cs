/*
 * Holds one selected video's path and the creation time read from the file by Mp4Util. createdtime
 * returns that time either unchanged or through ToLocalTime, depending on dtkind. GetVideoInfo
 * sets dtkind from its isUtc argument.
 */
using System;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Models;

namespace Lanvalor.SS2_Win.DateCorrection.Models
{
    /// <summary>
    /// 選択されたビデオファイルとその作成日時
    /// </summary>
    public class VideoItem : ILogEnabled
    {
        private DateTime _creationTimeUtc;

        public string filepath { get; private set; }

        /// <summary>
        /// createdtime を UTC のまま見せるか、ローカル時刻に直して見せるか
        /// </summary>
        public DateTimeKind dtkind { get; set; }

        /// <summary>
        /// MP4 に記録された作成日時 (dtkind の種類で)
        /// </summary>
        public DateTime createdtime
        {
            // Only DateTimeKind.Local converts; Utc and Unspecified both return the stored value.
            get { return dtkind == DateTimeKind.Local ? _creationTimeUtc.ToLocalTime() : _creationTimeUtc; }
        }

        /// <summary>
        /// ファイルの作成日時を読み込む。読めたときは true
        /// </summary>
        public async Task<bool> GetVideoInfo(string path, bool isUtc)
        {
            try
            {
                // The read runs on a pool thread so the caller is not blocked.
                _creationTimeUtc = await Task.Run(() => Mp4Util.GetCreationTime(path));
                filepath = path;
                dtkind = isUtc ? DateTimeKind.Utc : DateTimeKind.Local;
                return true;
            }
            catch (Exception ex)
            {
                this.LogError(ex, "GetVideoInfo failed. {Path}", (object)path);
                return false;
            }
        }
    }
}
