/*
 * Entries in the movie file list. SourceItem carries a path, a local recording time and media
 * details, and decides whether a file is usable as a source. The thumbnail subclass adds UI
 * selection state and a raw date. ToSourceItem turns that raw date into a local time in one of two
 * ways, chosen by a UTC flag.
 */
using System;

using System.Windows.Media.Imaging;

using Reactive.Bindings;

using Lanvalor.SS2_Win.Media;
using Lanvalor.SS2_Win.Properties;

namespace Lanvalor.SS2_Win.Models
{
  /// <summary>
  /// 動画ファイルリストに対する記録を表現したクラスです。
  /// </summary>
  public class SourceItem
  {
    /// <summary>
    /// ファイルのパスをフルパス指定で取得・設定します。
    /// </summary>
    public string FullPath { get; set; }

    /// <summary>
    /// ファイル名を取得・設定します。
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// ローカル時刻として解釈した記録時刻を取得・設定します。時刻の種類は Kind=Local です。
    /// </summary>
    public DateTime ItemLocalDate { get; set; }

    /// <summary>
    /// 動画の詳細情報 に対するクラス情報を取得・設定します。
    /// </summary>
    public MediaFileInfo MediaInfo { get; set; }

    /// <summary>
    /// 動画ファイルとして利用可能かどうかを返す。
    /// </summary>
    /// <returns>利用可能であれば true</returns>
    public bool IsValidSource()
    {
      // A usable source needs both a video stream and an audio stream.
      if(this.MediaInfo.IsVideoAvailable == false || this.MediaInfo.IsAudioAvailable == false) {
        return false;
      }
      // Only upright (0) or upside-down (180) video is accepted; 90 and 270 are rejected.
      if(this.MediaInfo.VideoRotation != 0 && this.MediaInfo.VideoRotation != 180) {
        return false;
      }
      // Pixels must be square: 1/1 passes, 4/3 fails.
      if(this.MediaInfo.PixelAspectRatio.Denominator != this.MediaInfo.PixelAspectRatio.Numerator) {
        return false;
      }
      // Integer division approximates 16:9. 1920x1080 gives 120 and 120, and so does 1920x1088.
      // 1440x1080 gives 90 and 120 and is rejected.
      if((this.MediaInfo.Width / 16) != (this.MediaInfo.Height / 9)) {
        return false;
      }
      return true;
    }
  }

  /// <summary>
  /// 動画ファイルリストに対する記録を表現したクラスです。
  /// </summary>
  public class SourceItemWithThumbnail : SourceItem
  {
    /// <summary>
    /// 選択状態を取得します。
    /// </summary>
    public ReactiveProperty<bool> IsSelected { get; }

    /// <summary>
    /// サムネイル情報を取得・設定します。
    /// </summary>
    public BitmapSource Thumbnail { get; set; }

    /// <summary>
    /// 記録時刻を取得・設定します。
    /// </summary>
    public DateTime ItemStraightDate { get; set; }

    /// <summary>
    /// 時刻の種類次第で変換した記録時刻を取得します。時刻の種類は Kind=Local です。
    /// </summary>
    public DateTime ItemConvertedDate { get { return ItemStraightDate.ToLocalTime(); } }

    /// <summary>
    /// 動画ファイルリストの項目に関する情報を初期化します。
    /// </summary>
    public SourceItemWithThumbnail()
    {
      // Setting the current value again raises no notification, and each new subscriber receives
      // the current value immediately.
      this.IsSelected = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);
    }

    /// <summary>
    /// 動画ファイルリストの項目情報に変換します。
    /// </summary>
    /// <param name="isUtc">UTCかどうか。</param>
    /// <returns></returns>
    public SourceItem ToSourceItem(bool isUtc)
    {
      // If isUtc is true, the raw date is shifted to local time (an Unspecified kind is treated as
      // UTC). Otherwise only the kind is relabeled Local, keeping the clock. Example: raw 10:00 in
      // a UTC+9 zone gives 19:00 or 10:00.
      return new SourceItem() {
        FullPath = this.FullPath,
        FileName = this.FileName,
        ItemLocalDate = isUtc ? this.ItemConvertedDate : DateTime.SpecifyKind(this.ItemStraightDate, DateTimeKind.Local),
        MediaInfo = this.MediaInfo
      };
    }
  }
}
