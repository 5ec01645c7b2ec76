/*
 * Project state as a tree of DataContract classes: movie sources, navigation log, sensor devices,
 * export range and overlay display settings. The section properties are get-only, so the
 * constructor is the only place that creates them, and every new project starts with all five
 * sections filled. Nested classes set empty file name arrays, -1 positions and localized default
 * labels. If instances are produced by DataContract deserialization, constructors are not run, so
 * these defaults only apply to objects created with new.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using Lanvalor.SS2_Win.Common;

namespace Lanvalor.SS2_Win.Models
{
  /// <summary>
  /// プロジェクトファイルの情報を提供するクラスです。
  /// ファイルの保存・読込機能を有しています。ProjectFormatで指定した形式でファイルを取扱います。
  /// </summary>
  [DataContract]
  public class ProjectInfo : IPersistable
  {
    /// <summary>
    /// プロジェクトファイルの拡張子を取得します。
    /// </summary>
    public static readonly string DefaultExt = @".log1proj";

    /// <summary>
    /// 現在対応しているプロジェクトファイルの版を取得します。
    /// </summary>
    internal const int CurrentFileVersion = 100;

    /// <summary>
    /// 動画編集情報を取得します。
    /// </summary>
    [DataMember]
    public MovieInfo Movie { get; }

    /// <summary>
    /// ナビ編集情報を取得します。
    /// </summary>
    [DataMember]
    public GpsInfo Gps { get; }

    /// <summary>
    /// センサー編集情報を取得します。
    /// </summary>
    [DataMember]
    public List<SensorDeviceInfo> Sensors { get; }

    /// <summary>
    /// 書き出し編集情報を取得します。
    /// </summary>
    [DataMember]
    public EditInfo Edit { get; }

    /// <summary>
    /// オーバーレイ編集情報を取得します。
    /// </summary>
    [DataMember]
    public OverlayInfo Overlay { get; }

    /// <summary>
    /// ProjectInfo クラスのインスタンスを初期化します。
    /// </summary>
    public ProjectInfo()
    {
      // New projects are stamped with the version the code currently supports, 100.
      this.FileVersion = CurrentFileVersion;
      // Every section is created here because get-only properties cannot be assigned later.
      this.Movie = new MovieInfo();
      this.Gps = new GpsInfo();
      // Starts with no sensor devices; entries are added to this same list instance.
      this.Sensors = new List<SensorDeviceInfo>();
      this.Edit = new EditInfo();
      this.Overlay = new OverlayInfo();
    }

    /// <summary>
    /// 動画編集情報を提供するクラスです。
    /// </summary>
    [DataContract]
    public class MovieInfo
    {
      /// <summary>
      /// ファイル作成日時がUTCかどうかを取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsItemDateUtc { get; set; }

      /// <summary>
      /// 基準の時刻にオフセットを加算する秒数を取得・設定します。
      /// </summary>
      [DataMember]
      public double OffsetSec { get; set; }

      /// <summary>
      /// 動画ファイルのファイル名を取得・設定します。
      /// </summary>
      [DataMember]
      public string[] FileNames { get; set; }

      /// <summary>
      /// MovieInfo クラスのインスタンスを初期化します。
      /// </summary>
      public MovieInfo()
      {
        // An empty array instead of null lets a new movie section be iterated or counted without a
        // null check.
        this.FileNames = new string[] { };
      }
    }

    /// <summary>
    /// ナビ編集情報を提供するクラスです。
    /// </summary>
    [DataContract]
    public class GpsInfo
    {
      /// <summary>
      /// 計測開始時間からのオフセットを加算する秒数を取得・設定します。
      /// </summary>
      [DataMember]
      public double OffsetSec { get; set; }

      /// <summary>
      /// ナビログファイルのファイル名を取得・設定します。
      /// </summary>
      [DataMember]
      public string[] FileNames { get; set; }

      /// <summary>
      /// GpsInfo クラスのインスタンスを初期化します。
      /// </summary>
      public GpsInfo()
      {
        // An empty array, as in the movie section, so a new navigation section has no files but is
        // never null.
        this.FileNames = new string[] { };
      }
    }

    /// <summary>
    /// センサーログファイルの情報を提供するクラスです。
    /// </summary>
    [DataContract]
    public class SensorDeviceInfo
    {
      /// <summary>
      /// センサー名のシリアル値を取得・設定します。
      /// </summary>
      [DataMember]
      public string Serial { get; set; }

      /// <summary>
      /// 記録開始時間からのオフセットを加算する秒数を取得・設定します。
      /// </summary>
      [DataMember]
      public double OffsetSec { get; set; }

      /// <summary>
      /// キャリブレーションデータ設定対象時刻を取得・設定します。
      /// </summary>
      [DataMember]
      public double CalibrationSec { get; set; }

      /// <summary>
      /// センサーログファイルのファイル名を取得・設定します。
      /// </summary>
      [DataMember]
      public string[] FileNames { get; set; }

      /// <summary>
      /// SensorDeviceInfo クラスのインスタンスを初期化します。
      /// </summary>
      public SensorDeviceInfo()
      {
        // Each new sensor device starts with no log files.
        this.FileNames = new string[] { };
      }
    }

    /// <summary>
    /// 書き出し編集情報を提供するクラスです。
    /// </summary>
    [DataContract]
    public class EditInfo
    {
      /// <summary>
      /// 出力インデックス開始位置を取得・設定します。
      /// </summary>
      [DataMember]
      public long InPosition { get; set; }

      /// <summary>
      /// 出力インデックス終了位置を取得・設定します。
      /// </summary>
      [DataMember]
      public long OutPosition { get; set; }

      /// <summary>
      /// 動画書き出しビットレートを取得・設定します。
      /// </summary>
      [DataMember]
      public int ExportBitRate { get; set; }

      /// <summary>
      /// EditInfo クラスのインスタンスを初期化します。
      /// </summary>
      public EditInfo()
      {
        // -1 is outside any zero-based index and is the value before an export start position is
        // chosen.
        this.InPosition = -1;
        // The end position shares the same -1 default as the start position.
        this.OutPosition = -1;
      }
    }

    /// <summary>
    /// オーバーレイ情報を提供するクラスです。
    /// </summary>
    [DataContract]
    public class OverlayInfo
    {
      /// <summary>
      /// インフォーメーションを取得・設定します。
      /// </summary>
      [DataMember]
      public string Information { get; set; }

      /// <summary>
      /// 気圧表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsPressureEnabled { get; set; }

      /// <summary>
      /// 気温表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsTemperatureEnabled { get; set; }

      /// <summary>
      /// 方位表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsRotationEnabled { get; set; }

      /// <summary>
      /// 磁石検出有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsMagnetSwitchEnabled { get; set; }

      /// <summary>
      /// 回転数表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsMagnetCounterEnabled { get; set; }

      /// <summary>
      /// 角速度表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsGyroEnabled { get; set; }

      /// <summary>
      /// 加速度表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsAccelerationEnabled { get; set; }

      /// <summary>
      /// Ｇレベル表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsGlevelEnabled { get; set; }

      /// <summary>
      /// 高度・経路表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsGpsEnabled { get; set; }

      /// <summary>
      /// 速度表示有効を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsSpeedEnabled { get; set; }

      /// <summary>
      /// 気圧表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string PressureLabel { get; set; }

      /// <summary>
      /// 気温表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string TemperatureLabel { get; set; }

      /// <summary>
      /// 方位表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string RotationLabel { get; set; }

      /// <summary>
      /// 磁石検出ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string MagnetSwitchLabel { get; set; }

      /// <summary>
      /// 回転数表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string MagnetCounterLabel { get; set; }

      /// <summary>
      /// 角速度表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string GyroLabel { get; set; }

      /// <summary>
      /// 加速度表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string AccelerationLabel { get; set; }

      /// <summary>
      /// Ｇレベル表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string GlevelLabel { get; set; }

      /// <summary>
      /// 高度表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string AltitudeLabel { get; set; }

      /// <summary>
      /// 経路表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string RouteLabel { get; set; }

      /// <summary>
      /// 速度表示ラベルを取得・設定します。
      /// </summary>
      [DataMember]
      public string SpeedLabel { get; set; }

      /// <summary>
      /// 気圧デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int PressureDeviceIndex { get; set; }

      /// <summary>
      /// 気温デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int TemperatureDeviceIndex { get; set; }

      /// <summary>
      /// 方位デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int RotationDeviceIndex { get; set; }

      /// <summary>
      /// 磁石検出デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int MagnetSwitchDeviceIndex { get; set; }

      /// <summary>
      /// 回転数デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int MagnetCounterDeviceIndex { get; set; }

      /// <summary>
      /// 角速度デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int GyroDeviceIndex { get; set; }

      /// <summary>
      /// 加速度デバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int AccelerationDeviceIndex { get; set; }

      /// <summary>
      /// Ｇレベルデバイスインデックスを取得・設定します。
      /// </summary>
      [DataMember]
      public int GlevelDeviceIndex { get; set; }

      /// <summary>
      /// SI単位系使用（速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsSISpeedUnit { get; set; }

      /// <summary>
      /// SI単位系使用（高度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsSIAltitudeUnit { get; set; }

      /// <summary>
      /// ピーク値の色変化を使用する（角速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool UseGyroPeakColor { get; set; }

      /// <summary>
      /// ピーク値の色変化を使用する（加速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool UseAccelerationPeakColor { get; set; }

      /// <summary>
      /// ピーク値の色変化を使用する（Ｇレベル）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool UseGlevelPeakColor { get; set; }

      /// <summary>
      /// ピーク値の色変化を使用する（速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool UseSpeedPeakColor { get; set; }

      /// <summary>
      /// ピーク値の色変化のしきい値（角速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public double GyroPeakThreshold { get; set; }

      /// <summary>
      /// ピーク値の色変化のしきい値（Ｇレベル）を取得・設定します。
      /// </summary>
      [DataMember]
      public double GlevelPeakThreshold { get; set; }

      /// <summary>
      /// ピーク値の色変化のしきい値（速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public double SpeedPeakThreshold { get; set; }

      /// <summary>
      /// ピーク値の色変化を自動計算する（速度）を取得・設定します。
      /// </summary>
      [DataMember]
      public bool IsSpeedPeakThresholdAuto { get; set; }

      /// <summary>
      /// OverlayInfo クラスのインスタンスを初期化します。
      /// </summary>
      public OverlayInfo()
      {
        // Default title comes from localized resources, so it follows the UI language in effect
        // when the project is created.
        this.Information = Lanvalor.SS2_Win.Properties.Resources.MovieEdit_DefaultTitle;
        // Every display item, from pressure through speed, starts enabled.
        this.IsPressureEnabled = true;
        this.IsTemperatureEnabled = true;
        this.IsRotationEnabled = true;
        this.IsMagnetSwitchEnabled = true;
        this.IsMagnetCounterEnabled = true;
        this.IsGyroEnabled = true;
        this.IsAccelerationEnabled = true;
        this.IsGlevelEnabled = true;
        this.IsGpsEnabled = true;
        this.IsSpeedEnabled = true;
        // Each label defaults to its localized resource string. The altitude and route labels both
        // fall under the single GPS enable flag.
        this.PressureLabel = Properties.Resources.SensorOption_PressureLabelDefault;
        this.TemperatureLabel = Properties.Resources.SensorOption_TemperatureLabelDefault;
        this.RotationLabel = Properties.Resources.SensorOption_RotationLabelDefault;
        this.MagnetSwitchLabel = Properties.Resources.SensorOption_MagnetSwitchLabelDefault;
        this.MagnetCounterLabel = Properties.Resources.SensorOption_MagnetCounterLabelDefault;
        this.GyroLabel = Properties.Resources.SensorOption_GyroLabelDefault;
        this.AccelerationLabel = Properties.Resources.SensorOption_AccelerationLabelDefault;
        this.GlevelLabel = Properties.Resources.SensorOption_GlevelLabelDefault;
        this.AltitudeLabel = Properties.Resources.SensorOption_AltitudeLabelDefault;
        this.RouteLabel = Properties.Resources.SensorOption_RouteLabelDefault;
        this.SpeedLabel = Properties.Resources.SensorOption_SpeedLabelDefault;
        // All eight device indexes start at 0.
        this.PressureDeviceIndex = 0;
        this.TemperatureDeviceIndex = 0;
        this.RotationDeviceIndex = 0;
        this.MagnetSwitchDeviceIndex = 0;
        this.MagnetCounterDeviceIndex = 0;
        this.GyroDeviceIndex = 0;
        this.AccelerationDeviceIndex = 0;
        this.GlevelDeviceIndex = 0;
        // Speed and altitude both default to SI units.
        this.IsSISpeedUnit = true;
        this.IsSIAltitudeUnit = true;
        // Peak coloring starts on for gyro, acceleration and speed, and off for G level.
        this.UseGyroPeakColor = true;
        this.UseAccelerationPeakColor = true;
        this.UseGlevelPeakColor = false;
        this.UseSpeedPeakColor = true;
        // The three peak thresholds start at -1.0, a negative value. Acceleration has a coloring
        // flag but no threshold field.
        this.GyroPeakThreshold = -1.0;
        this.GlevelPeakThreshold = -1.0;
        this.SpeedPeakThreshold = -1.0;
        // Automatic speed threshold starts on, alongside the -1.0 speed threshold.
        this.IsSpeedPeakThresholdAuto = true;
      }
    }
  }
}
