/*
 * Stores, as a data contract, the folder locations and file-dialog options used when bringing
 * recordings in from the connected source and writing projects and finished movies out. Each
 * folder property keeps the raw path in a private serialized field. On every read it substitutes a
 * fallback when that path is null, empty or no longer exists. The saved value therefore stays as
 * it was set, and a folder that comes back is used again.
 */
using System;

using System.Runtime.Serialization;
using System.ComponentModel;

namespace Lanvalor.SS2_Win.Settings
{
    /// <summary>
    /// SC1とPCの接続設定
    /// </summary>
    [DataContract]
    public class SourceSetting
    {
        /// <summary>
        /// Fixed subfolder names shared as constants; const members are not data members, so they
        /// are never serialized.
        /// </summary>
        public const string FolderNameGps = "GPS";
        public const string FolderNameJpg = "JPG";
        public const string FolderNameVideo = "VIDEO";

        /// <summary>
        /// SC1のルートフォルダとしてアサインされたパス
        /// </summary>
        public string Sc1Folder
        {
            get
            {
                if (string.IsNullOrEmpty(this._sc1Folder)
                    || (!System.IO.Directory.Exists(this._sc1Folder))) {
                    // Falls back to the root of the drive that holds the Windows folder; for
                    // example, a Windows folder at C:\Windows gives C:\.
                    return System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
                }
                else return this._sc1Folder;
            }
            set { this._sc1Folder = value; }
        }
        /// <summary>
        /// The DataMember sits on the field under the public name, so only the raw path is stored
        /// and a fallback is never written back.
        /// </summary>
        [DataMember(Name = "Sc1Folder")]
        private string _sc1Folder;

        /// <summary>
        /// 初期表示のインポートフォルダ
        /// </summary>
        public string ImportFolder
        {
            get
            {
                if (string.IsNullOrEmpty(this._importFolder)
                    || (!System.IO.Directory.Exists(this._importFolder))) {
                    // Import and movie folders both fall back to the user's Videos folder.
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }
                else return this._importFolder;
            }
            set { this._importFolder = value; }
        }
        [DataMember(Name = "ImportFolder")]
        private string _importFolder;

        /// <summary>
        /// 完成動画の出力パス
        /// </summary>
        public string MovieFolder
        {
            get
            {
                if (string.IsNullOrEmpty(this._movieFolder)
                    || (!System.IO.Directory.Exists(this._movieFolder))) {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }
                else return this._movieFolder;
            }
            set { this._movieFolder = value; }
        }
        [DataMember(Name = "MovieFolder")]
        private string _movieFolder;

        /// <summary>
        /// プロジェクトファイルの出力先
        /// </summary>
        public string ProjectFolder
        {
            get
            {
                if (string.IsNullOrEmpty(this._projectFolder)
                    || (!System.IO.Directory.Exists(this._projectFolder))) {
                    // Goes through MovieFolder's getter, so an unusable project folder resolves to
                    // the movie folder, and if that is also unusable, to the Videos folder.
                    return this.MovieFolder;
                }
                else return _projectFolder;
            }
            set { this._projectFolder = value; }
        }
        [DataMember(Name = "ProjectFolder")]
        private string _projectFolder;

        /// <summary>
        /// 複数ファイル選択を行うか否か
        /// ファイルダイアログで複数のファイルを選択する場合にはPCのメモリを多く消費するため、シングルモードがあってよい
        /// </summary>
        [DataMember]
        [DefaultValue(true)]
        public bool AllowMultifileSelect { get; set; }

        /// <summary>
        /// ファイルダイアログの動画検索
        /// </summary>
        [DataMember]
        [DefaultValue(@"*.mp4;*.mov")]
        public string MovieSearchPattern { get; set; }

        /// <summary>
        /// 分割を行う閾値時間[s]
        /// </summary>
        [DataMember]
        [DefaultValue(4)]
        public int MaxGapSeconds { get; set; }

        /// <summary>
        /// サムネイルのサイズ
        /// </summary>
        [DataMember]
        [DefaultValue(256)]
        public int ThumbnailSize { get; set; }

        /// <summary>
        /// 動画の作成日時を、UTCとする
        /// </summary>
        /// <remarks>
        /// 動画の作成時刻を正しく取得できないことがある問題へのワークアラウンド
        /// <see cref="MediaFileViewModel.CreationTime"/>
        /// </remarks>
        [DataMember]
        [DefaultValue(false)]
        public bool IsUtcMovieCreationTime { get; set; }
    }
}
