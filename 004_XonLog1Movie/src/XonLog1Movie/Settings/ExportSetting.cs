/*
 * Holds the video export options as a data contract: an output folder that falls back to the
 * user's Videos folder when the stored path is empty or no longer exists, a bit rate, and a flag
 * that turns off fast encoding.
 */
using System;

using System.Runtime.Serialization;
using System.ComponentModel;

namespace Lanvalor.SS2_Win.Settings
{
    /// <summary>
    /// 動画のエクスポート設定
    /// </summary>
    [DataContract]
    public class ExportSetting
    {
        //********************エクスポート時の既定の出力先フォルダ
        public string ExportFolder
        {
            get
            {
                // Existence is checked on every read, so a folder deleted after it was saved
                // yields the Videos folder while the stored path itself is kept.
                if (string.IsNullOrEmpty(this._exportFolder)
                    || (!System.IO.Directory.Exists(this._exportFolder))) {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }
                else return this._exportFolder;
            }
            set { this._exportFolder = value; }
        }
        /// <summary>
        /// Serializing the private field under the public name keeps the raw path in the stored
        /// data, never the fallback.
        /// </summary>
        [DataMember(Name = "ExportFolder")]
        private string _exportFolder;

        //********************エクスポート時のビットレート
        [DataMember]
        [DefaultValue(8000)]
        public int ExportBitRate { get; set; }

        //********************エクスポート時の高速エンコード無効化
        [DataMember]
        [DefaultValue(false)]
        public bool DisableGpuEncode { get; set; }
    }
}
