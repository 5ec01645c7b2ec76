using System.Runtime.Serialization;
using System.ComponentModel;

namespace Lanvalor.SS2_Win.Settings
{
    /// <summary>
    /// 動画編集の設定
    /// </summary>
    [DataContract]
    public class MovieEditSetting
    {
        /// <summary>
        /// 音声消去
        /// </summary>
        [DataMember]
        [DefaultValue(false)]
        public bool NoAudio { get; set; }

        /// <summary>
        /// チュートリアルをスキップ
        /// </summary>
        [DataMember]
        [DefaultValue(false)]
        public bool SkipTutorial { get; set; }

        /// <summary>
        /// カットのインポートを行ったら自動的に再生を開始する
        /// </summary>
        [DataMember]
        [DefaultValue(true)]
        public bool AutoPlayStart { get; set; }

        /// <summary>
        /// ショートジャンプの時間[s]
        /// </summary>
        [DataMember]
        [DefaultValue(1)]
        public int ShortJumpSeconds { get; set; }
    }
}
