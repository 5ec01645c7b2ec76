/*
 * Holds every value an overlay draws for one playback position, as reactive properties that are
 * each registered with this object through AttachTo. The constructor takes a stream of playback
 * positions. Each emitted position runs UpdateSensorData, which takes the nearest sample from each
 * sensor device and the nearest GPS sample in SensorData. Changes to InPosition or OutPosition run
 * UpdateSensorInOut, which recomputes the route and the altitude and speed ranges for that span;
 * UpdateSensorData indexes into that route. Both updates do nothing while SensorData is null, and
 * they log failures instead of throwing. LoadFromProject and SaveToProject move display settings
 * to and from an OverlayInfo, and CopyTo mirrors state into another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Gps;
using static Lanvalor.SS2_Win.Models.ProjectInfo;
using Lanvalor.SS2_Win.Sensor;
using Reactive.Bindings;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// オーバーレイ表示に使用するデータを保持するView Model.
    /// </summary>
    public class OverlayDataViewModel : DisposableBase, ILogEnabled
    {
        /// <summary>
        /// オーバーレイ表示に利用するSensorDataManager.
        /// </summary>
        public SensorDataManager SensorData { get; set; }

        #region Public Reactive Property

        /// <summary>
        /// Mirrors the position stream given to the constructor. With the parameterless constructor
        /// it holds only TimeSpan.Zero.
        /// </summary>
        public ReadOnlyReactiveProperty<TimeSpan> CurrentPosition { get; }
        /// <summary>
        /// Stays DateTime.MinValue until UpdateSensorData runs with SensorData set. It then holds
        /// SensorData.FromElapsedTime of the emitted position.
        /// </summary>
        public ReactiveProperty<DateTime> CurrentLocalDate { get; }
        /// <summary>
        /// Start of the span used for route and range calculation. Setting it to a different value
        /// runs UpdateSensorInOut; setting the value it already holds does not, because
        /// ReactiveProperty skips unchanged values by default.
        /// </summary>
        public ReactiveProperty<TimeSpan> InPosition { get; }
        /// <summary>
        /// End of that span. It triggers UpdateSensorInOut the same way InPosition does.
        /// </summary>
        public ReactiveProperty<TimeSpan> OutPosition { get; }
        /// <summary>
        /// OutPosition minus InPosition, which is negative when OutPosition is earlier. For
        /// example, in 10 s and out 25 s give 15 s.
        /// </summary>
        public ReadOnlyReactiveProperty<TimeSpan> InOutDuration { get; }
        /// <summary>
        /// Current position minus InPosition, so it is negative before the in point. For example,
        /// position 12 s with in 10 s gives 2 s.
        /// </summary>
        public ReadOnlyReactiveProperty<TimeSpan> RelativePosition { get; }
        /// <summary>
        /// True only when the current position lies between InPosition and OutPosition, both ends
        /// included. When in and out are both zero, only position zero is valid.
        /// </summary>
        public ReadOnlyReactiveProperty<bool> IsRelativePositionValid { get; }

        public ReactiveProperty<double> Pressure { get; }
        public ReactiveProperty<double> Temperature { get; }
        public ReactiveProperty<double> Rotation { get; }
        public ReactiveProperty<bool> MagnetSwitch { get; }
        public ReactiveProperty<int> MagnetCounter { get; }
        public ReactiveProperty<int> MagnetCounterMax { get; }
        /// <summary>
        /// Copied as-is from the sample of the device selected by MagnetCounterDeviceIndex. No
        /// calculation happens here.
        /// </summary>
        public ReactiveProperty<double> MagnetCounterBallAngle { get; }
        public ReactiveProperty<double> GyroHorizontalAngle { get; }
        public ReactiveProperty<double> GyroVerticalAngle { get; }
        /// <summary>
        /// Holds the sample's peak colour ratio only while SensorData.UsePeakGyro is true;
        /// otherwise it is forced to 0.0.
        /// </summary>
        public ReactiveProperty<double> GyroHorizontalPeakColorRatio { get; }
        public ReactiveProperty<double> AccelerationX { get; }
        public ReactiveProperty<double> AccelerationY { get; }
        public ReactiveProperty<double> AccelerationZ { get; }
        /// <summary>
        /// The X acceleration mapped through AccelerationBarRatio into the range -1.0 to 1.0, for
        /// drawing a bar. The Y and Z bars work the same way.
        /// </summary>
        public ReactiveProperty<double> AccelerationBarX { get; }
        public ReactiveProperty<double> AccelerationBarY { get; }
        public ReactiveProperty<double> AccelerationBarZ { get; }
        /// <summary>
        /// The largest of the three per-axis peak colour ratios, or 0 when
        /// SensorData.UsePeakAcceleration is false.
        /// </summary>
        public ReactiveProperty<double> AccelerationPeakColorRatio { get; }
        public ReactiveProperty<double> AccelerationPeakColorRatioX { get; }
        public ReactiveProperty<double> AccelerationPeakColorRatioY { get; }
        public ReactiveProperty<double> AccelerationPeakColorRatioZ { get; }
        public ReactiveProperty<double> Glevel { get; }
        public ReactiveProperty<double> GlevelPeakColorRatio { get; }
        public ReactiveProperty<double> Altitude { get; }
        public ReactiveProperty<string> AltitudeUnit { get; }
        public ReactiveProperty<double> AltitudeMin { get; }
        /// <summary>
        /// Midpoint of AltitudeMin and AltitudeMax, recomputed only in UpdateSensorInOut.
        /// </summary>
        public ReactiveProperty<double> AltitudeHalf { get; }
        public ReactiveProperty<double> AltitudeMax { get; }
        public ReactiveProperty<double> AltitudeRatio { get; }
        /// <summary>
        /// Route points for the in/out span, replaced as a whole array by UpdateSensorInOut.
        /// UpdateSensorData indexes into this array to find the current point.
        /// </summary>
        public ReactiveProperty<Point[]> RouteAll { get; }
        /// <summary>
        /// The traversed prefix of RouteAll. It is either RouteAll itself, an ArraySegment that
        /// views RouteAll's array without copying it, or an empty array.
        /// </summary>
        public ReactiveProperty<IEnumerable<Point>> RouteTraversed { get; }
        /// <summary>
        /// First route point, or Point(0, 0) when the route is empty, because FirstOrDefault
        /// returns the default Point.
        /// </summary>
        public ReactiveProperty<Point> RouteStart { get; }
        public ReactiveProperty<Point> RouteEnd { get; }
        public ReactiveProperty<Point> RouteCurrent { get; }
        public ReactiveProperty<double> Speed { get; }
        public ReactiveProperty<string> SpeedUnit { get; }
        public ReactiveProperty<double> SpeedMax { get; }
        public ReactiveProperty<double> SpeedRatio { get; }
        /// <summary>
        /// Taken directly from the nearest GPS sample. Unlike SpeedPeakColorRatio, it is not zeroed
        /// when Gps.UsePeakSpeed is false.
        /// </summary>
        public ReactiveProperty<double> SpeedPeakHoldRatio { get; }
        public ReactiveProperty<double> SpeedPeakColorRatio { get; }

        /// <summary>
        /// The enable flags, labels, device indices and Information below are the values
        /// LoadFromProject and SaveToProject exchange with OverlayInfo. In the shown code no enable
        /// flag feeds back into the update methods.
        /// </summary>
        public ReactiveProperty<bool> IsPressureEnabled { get; }
        public ReactiveProperty<bool> IsTemperatureEnabled { get; }
        public ReactiveProperty<bool> IsRotationEnabled { get; }
        public ReactiveProperty<bool> IsMagnetSwitchEnabled { get; }
        public ReactiveProperty<bool> IsMagnetCounterEnabled { get; }
        public ReactiveProperty<bool> IsGyroEnabled { get; }
        public ReactiveProperty<bool> IsAccelerationEnabled { get; }
        public ReactiveProperty<bool> IsGlevelEnabled { get; }
        public ReactiveProperty<bool> IsGpsEnabled { get; }
        public ReactiveProperty<bool> IsSpeedEnabled { get; }
        public ReactiveProperty<string> PressureLabel { get; }
        public ReactiveProperty<string> TemperatureLabel { get; }
        public ReactiveProperty<string> RotationLabel { get; }
        public ReactiveProperty<string> MagnetSwitchLabel { get; }
        public ReactiveProperty<string> MagnetCounterLabel { get; }
        public ReactiveProperty<string> GyroLabel { get; }
        public ReactiveProperty<string> AccelerationLabel { get; }
        public ReactiveProperty<string> GlevelLabel { get; }
        public ReactiveProperty<string> AltitudeLabel { get; }
        public ReactiveProperty<string> RouteLabel { get; }
        public ReactiveProperty<string> SpeedLabel { get; }
        /// <summary>
        /// Selects which device's nearest sample feeds Pressure in UpdateSensorData. A value
        /// outside 0 to GetDeviceNum() - 1 matches no device, so Pressure keeps its last value.
        /// Several categories may name the same device.
        /// </summary>
        public ReactiveProperty<int> PressureDeviceIndex { get; }
        public ReactiveProperty<int> TemperatureDeviceIndex { get; }
        public ReactiveProperty<int> RotationDeviceIndex { get; }
        public ReactiveProperty<int> MagnetSwitchDeviceIndex { get; }
        public ReactiveProperty<int> MagnetCounterDeviceIndex { get; }
        public ReactiveProperty<int> GyroDeviceIndex { get; }
        public ReactiveProperty<int> AccelerationDeviceIndex { get; }
        public ReactiveProperty<int> GlevelDeviceIndex { get; }

        /// <summary>
        /// Free text for the overlay. IsInformationVisible is derived from it.
        /// </summary>
        public ReactiveProperty<string> Information { get; }
        /// <summary>
        /// False only for null or empty text. Whitespace-only text still counts as visible.
        /// </summary>
        public ReadOnlyReactiveProperty<bool> IsInformationVisible { get; }
        /// <summary>
        /// The font properties are copied by CopyTo but are not part of LoadFromProject or
        /// SaveToProject. They start from the defaults set in the constructor.
        /// </summary>
        public ReactiveProperty<FontFamily> InformationFontFamily { get; }
        public ReactiveProperty<double> InformationFontSize { get; }
        public ReactiveProperty<FontStretch> InformationFontStretch { get; }
        public ReactiveProperty<FontStyle> InformationFontStyle { get; }
        public ReactiveProperty<FontWeight> InformationFontWeight { get; }

        #endregion Public Reactive Property

        /// <summary>
        /// Uses a position stream that emits TimeSpan.Zero once and completes, so position-driven
        /// updates never run again after construction.
        /// </summary>
        public OverlayDataViewModel() : this(Observable.Return(TimeSpan.Zero), ReactivePropertyScheduler.Default) { }

        /// <summary>
        /// Uses the scheduler that is ReactivePropertyScheduler.Default when construction starts.
        /// </summary>
        public OverlayDataViewModel(IObservable<TimeSpan> currentPositionSource) : this(currentPositionSource, ReactivePropertyScheduler.Default) { }

        /// <summary>
        /// Every property is created while raiseEventScheduler is installed as the process-wide
        /// default scheduler, so change notifications are raised on it. The previous default is
        /// restored afterwards. SensorData is still null here, so the subscriptions that fire
        /// during construction return at once, before later properties such as AltitudeUnit exist.
        /// </summary>
        public OverlayDataViewModel(IObservable<TimeSpan> currentPositionSource, IScheduler raiseEventScheduler)
        {
            // イベント発行スケジューラを一時的に差し替え
            var defaultScheduler = ReactivePropertyScheduler.Default;
            // Must happen before any ReactiveProperty is created, because the default scheduler is
            // read when each property is created. The finally block restores the previous default
            // even if a property creation throws.
            ReactivePropertyScheduler.SetDefault(raiseEventScheduler);
            try
            {
                // 現在プロパティを再生位置から生成
                this.CurrentPosition = currentPositionSource.ToReadOnlyReactiveProperty()
                                                            .AttachTo(this);

                // DateTime.MinValue marks that no sensor time has been resolved yet.
                this.CurrentLocalDate = new ReactiveProperty<DateTime>(DateTime.MinValue)
                                            .AttachTo(this);


                // InPosition
                this.InPosition = new ReactiveProperty<TimeSpan>(TimeSpan.Zero)
                                      .AttachTo(this);

                // OutPosition
                this.OutPosition = new ReactiveProperty<TimeSpan>(TimeSpan.Zero)
                                       .AttachTo(this);

                // CurrentPosition変更時のプロパティ更新
                currentPositionSource.Subscribe(UpdateSensorData).AttachTo(this);
                // InPosition/OutPosition変更時のプロパティ更新
                this.InPosition.Subscribe(_ => UpdateSensorInOut()).AttachTo(this);
                // ReactiveProperty emits its current value on subscribe, so each of these two
                // subscriptions calls UpdateSensorInOut once immediately. That call is harmless
                // only because SensorData is still null. Assigning SensorData later triggers
                // nothing by itself; a later InPosition or OutPosition change, or a direct call,
                // is needed.
                this.OutPosition.Subscribe(_ => UpdateSensorInOut()).AttachTo(this);

                // イン→アウトの長さ
                this.InOutDuration = Observable.CombineLatest(this.InPosition, this.OutPosition, (i, o) => o - i)
                                               .ToReadOnlyReactiveProperty()
                                               .AttachTo(this);
                // イン点を0とした相対位置時刻
                this.RelativePosition = Observable.CombineLatest(currentPositionSource, this.InPosition, (c, i) => c - i)
                                                  .ToReadOnlyReactiveProperty()
                                                  .AttachTo(this);
                // 相対位置時刻が有効(イン～アウト間に居るかどうか)
                this.IsRelativePositionValid = Observable.CombineLatest(currentPositionSource, this.InPosition, this.OutPosition,
                                                                        (c, i, o) => c >= i && c <= o)
                                                         .ToReadOnlyReactiveProperty()
                                                         .AttachTo(this);

                // 気圧[hPa]
                this.Pressure = new ReactiveProperty<double>()
                                    .AttachTo(this);

                // 温度[℃]
                this.Temperature = new ReactiveProperty<double>()
                                       .AttachTo(this);

                // 回転数[rpm]
                this.Rotation = new ReactiveProperty<double>()
                                    .AttachTo(this);

                // 磁石SW
                this.MagnetSwitch = new ReactiveProperty<bool>(false)
                                        .AttachTo(this);

                // 磁石累積カウンター
                this.MagnetCounter = new ReactiveProperty<int>()
                                         .AttachTo(this);

                // 磁石累積カウンターMAX
                this.MagnetCounterMax = new ReactiveProperty<int>()
                                            .AttachTo(this);

                // 磁石累積カウンター・ボールの角度
                this.MagnetCounterBallAngle = new ReactiveProperty<double>()
                                                  .AttachTo(this);

                // ジャイロ・横角度
                this.GyroHorizontalAngle = new ReactiveProperty<double>()
                                               .AttachTo(this);

                // ジャイロ・縦角度
                this.GyroVerticalAngle = new ReactiveProperty<double>()
                                             .AttachTo(this);

                // ジャイロ・横ピーク色割合
                this.GyroHorizontalPeakColorRatio = new ReactiveProperty<double>()
                                                        .AttachTo(this);

                // 加速度X
                this.AccelerationX = new ReactiveProperty<double>()
                                         .AttachTo(this);

                // 加速度Y
                this.AccelerationY = new ReactiveProperty<double>()
                                         .AttachTo(this);

                // 加速度Z
                this.AccelerationZ = new ReactiveProperty<double>()
                                         .AttachTo(this);

                // 加速度Xバー
                this.AccelerationBarX = new ReactiveProperty<double>()
                                            .AttachTo(this);

                // 加速度Yバー
                this.AccelerationBarY = new ReactiveProperty<double>()
                                            .AttachTo(this);

                // 加速度Zバー
                this.AccelerationBarZ = new ReactiveProperty<double>()
                                            .AttachTo(this);

                // 加速度・ピーク色割合
                this.AccelerationPeakColorRatio = new ReactiveProperty<double>()
                                                      .AttachTo(this);

                // 加速度X・ピーク色割合
                this.AccelerationPeakColorRatioX = new ReactiveProperty<double>()
                                                       .AttachTo(this);

                // 加速度Y・ピーク色割合
                this.AccelerationPeakColorRatioY = new ReactiveProperty<double>()
                                                       .AttachTo(this);

                // 加速度Z・ピーク色割合
                this.AccelerationPeakColorRatioZ = new ReactiveProperty<double>()
                                                       .AttachTo(this);

                // G値
                this.Glevel = new ReactiveProperty<double>()
                                  .AttachTo(this);

                // G値・ピーク色割合
                this.GlevelPeakColorRatio = new ReactiveProperty<double>()
                                                .AttachTo(this);

                // 高度[m|ft]
                this.Altitude = new ReactiveProperty<double>()
                                    .AttachTo(this);

                // 高度・単位
                this.AltitudeUnit = new ReactiveProperty<string>(GpsModel.ALTITUDE_UNIT_METER)
                                        .AttachTo(this);

                // 高度・最低地点[m|ft]
                this.AltitudeMin = new ReactiveProperty<double>()
                                       .AttachTo(this);

                // 高度・1/2地点[m|ft]
                this.AltitudeHalf = new ReactiveProperty<double>()
                                        .AttachTo(this);

                // 高度・最高地点[m|ft]
                this.AltitudeMax = new ReactiveProperty<double>()
                                       .AttachTo(this);

                // 高度・比率
                this.AltitudeRatio = new ReactiveProperty<double>()
                                         .AttachTo(this);

                // 通過ルート・全ルート(ピーク色割合つき)
                this.RouteAll = new ReactiveProperty<Point[]>(new Point[0])
                                    .AttachTo(this);

                // 通過ルート・通過済みポイント(除くピーク色割合)
                this.RouteTraversed = new ReactiveProperty<IEnumerable<Point>>(new Point[0])
                                          .AttachTo(this);

                // 通過ルート・スタート地点(表示座標系)
                this.RouteStart = new ReactiveProperty<Point>(new Point(0, 0))
                                      .AttachTo(this);

                // 通過ルート・ゴール地点(表示座標系)
                this.RouteEnd = new ReactiveProperty<Point>(new Point(0, 0))
                                    .AttachTo(this);

                // 通過ルート・現在地(表示座標系)
                this.RouteCurrent = new ReactiveProperty<Point>(new Point(0, 0))
                                        .AttachTo(this);

                // 速度
                this.Speed = new ReactiveProperty<double>()
                                 .AttachTo(this);

                // 速度・単位
                this.SpeedUnit = new ReactiveProperty<string>(GpsModel.SPEED_UNIT_KIROMETER_HOUR)
                                     .AttachTo(this);

                // 速度・最大
                this.SpeedMax = new ReactiveProperty<double>()
                                    .AttachTo(this);

                // 速度・瞬間速度比率
                this.SpeedRatio = new ReactiveProperty<double>()
                                      .AttachTo(this);

                // 速度・ピーク比率
                this.SpeedPeakHoldRatio = new ReactiveProperty<double>()
                                              .AttachTo(this);

                // 速度・ピーク色割合
                this.SpeedPeakColorRatio = new ReactiveProperty<double>()
                                               .AttachTo(this);

                // ----

                // 気圧有効
                this.IsPressureEnabled = new ReactiveProperty<bool>()
                                             .AttachTo(this);

                // 温度有効
                this.IsTemperatureEnabled = new ReactiveProperty<bool>()
                                                .AttachTo(this);

                // 回転数有効
                this.IsRotationEnabled = new ReactiveProperty<bool>()
                                             .AttachTo(this);

                // 磁石SW有効
                this.IsMagnetSwitchEnabled = new ReactiveProperty<bool>()
                                                 .AttachTo(this);

                // 磁石累積カウンター有効
                this.IsMagnetCounterEnabled = new ReactiveProperty<bool>()
                                                  .AttachTo(this);

                // ジャイロ有効
                this.IsGyroEnabled = new ReactiveProperty<bool>()
                                         .AttachTo(this);

                // 加速度有効
                this.IsAccelerationEnabled = new ReactiveProperty<bool>()
                                                 .AttachTo(this);

                // G値有効
                this.IsGlevelEnabled = new ReactiveProperty<bool>()
                                           .AttachTo(this);

                // GPS有効
                this.IsGpsEnabled = new ReactiveProperty<bool>()
                                        .AttachTo(this);

                // 速度有効
                this.IsSpeedEnabled = new ReactiveProperty<bool>()
                                          .AttachTo(this);

                // ----

                // 気圧ラベル
                this.PressureLabel = new ReactiveProperty<string>()
                                         .AttachTo(this);

                // 温度ラベル
                this.TemperatureLabel = new ReactiveProperty<string>()
                                            .AttachTo(this);

                // 回転数ラベル
                this.RotationLabel = new ReactiveProperty<string>()
                                         .AttachTo(this);

                // 磁石SWラベル
                this.MagnetSwitchLabel = new ReactiveProperty<string>()
                                             .AttachTo(this);

                // 磁石累積カウンターラベル
                this.MagnetCounterLabel = new ReactiveProperty<string>()
                                              .AttachTo(this);

                // ジャイロラベル
                this.GyroLabel = new ReactiveProperty<string>()
                                     .AttachTo(this);

                // 加速度ラベル
                this.AccelerationLabel = new ReactiveProperty<string>()
                                             .AttachTo(this);

                // G値ラベル
                this.GlevelLabel = new ReactiveProperty<string>()
                                       .AttachTo(this);

                // 高度ラベル
                this.AltitudeLabel = new ReactiveProperty<string>()
                                         .AttachTo(this);

                // 通過ルートラベル
                this.RouteLabel = new ReactiveProperty<string>()
                                      .AttachTo(this);

                // 速度ラベル
                this.SpeedLabel = new ReactiveProperty<string>()
                                      .AttachTo(this);

                // ----

                // 気圧データの機器インデクス
                this.PressureDeviceIndex = new ReactiveProperty<int>(0)
                                               .AttachTo(this);

                // 温度データの機器インデクス
                this.TemperatureDeviceIndex = new ReactiveProperty<int>(0)
                                                  .AttachTo(this);

                // 回転数データの機器インデクス
                this.RotationDeviceIndex = new ReactiveProperty<int>(0)
                                               .AttachTo(this);

                // 磁石SWデータの機器インデクス
                this.MagnetSwitchDeviceIndex = new ReactiveProperty<int>(0)
                                                   .AttachTo(this);

                // 磁石累積カウンターデータの機器インデクス
                this.MagnetCounterDeviceIndex = new ReactiveProperty<int>(0)
                                                    .AttachTo(this);

                // ジャイロデータの機器インデクス
                this.GyroDeviceIndex = new ReactiveProperty<int>(0)
                                           .AttachTo(this);

                // 加速度データの機器インデクス
                this.AccelerationDeviceIndex = new ReactiveProperty<int>(0)
                                                   .AttachTo(this);

                // G値データの機器インデクス
                this.GlevelDeviceIndex = new ReactiveProperty<int>(0)
                                             .AttachTo(this);

                // 情報テキスト
                this.Information = new ReactiveProperty<string>()
                                       .AttachTo(this);
                // Recomputed on every Information change, so it starts false because Information
                // starts null.
                this.IsInformationVisible = this.Information
                                                .Select(i => !string.IsNullOrEmpty(i))
                                                .ToReadOnlyReactiveProperty()
                                                .AttachTo(this);
                // Default font for Information text: a WPF composite font, size 24.0 in
                // device-independent units, with normal stretch, style and weight.
                this.InformationFontFamily = new ReactiveProperty<FontFamily>(new FontFamily("GlobalSanSerif.CompositeFont"))
                                                 .AttachTo(this);
                this.InformationFontSize = new ReactiveProperty<double>(24.0)
                                               .AttachTo(this);
                this.InformationFontStretch = new ReactiveProperty<FontStretch>(FontStretches.Normal)
                                                  .AttachTo(this);
                this.InformationFontStyle = new ReactiveProperty<FontStyle>(FontStyles.Normal)
                                                .AttachTo(this);
                this.InformationFontWeight = new ReactiveProperty<FontWeight>(FontWeights.Normal)
                                                 .AttachTo(this);
            }
            finally
            {
                ReactivePropertyScheduler.SetDefault(defaultScheduler);
            }
        }

        /// <summary>
        /// Copies only display settings: enable flags, labels, device indices and Information. It
        /// does not copy positions, sensor values or fonts. New device indices take effect on the
        /// next position emission, not here.
        /// </summary>
        public void LoadFromProject(OverlayInfo src)
        {
            // Assigning through Value raises change notifications on the scheduler chosen at
            // construction, but only for values that actually change.
            this.IsPressureEnabled.Value = src.IsPressureEnabled;
            this.IsTemperatureEnabled.Value = src.IsTemperatureEnabled;
            this.IsRotationEnabled.Value = src.IsRotationEnabled;
            this.IsMagnetSwitchEnabled.Value = src.IsMagnetSwitchEnabled;
            this.IsMagnetCounterEnabled.Value = src.IsMagnetCounterEnabled;
            this.IsGyroEnabled.Value = src.IsGyroEnabled;
            this.IsAccelerationEnabled.Value = src.IsAccelerationEnabled;
            this.IsGlevelEnabled.Value = src.IsGlevelEnabled;
            this.IsGpsEnabled.Value = src.IsGpsEnabled;
            this.IsSpeedEnabled.Value = src.IsSpeedEnabled;
            this.PressureLabel.Value = src.PressureLabel;
            this.TemperatureLabel.Value = src.TemperatureLabel;
            this.RotationLabel.Value = src.RotationLabel;
            this.MagnetSwitchLabel.Value = src.MagnetSwitchLabel;
            this.MagnetCounterLabel.Value = src.MagnetCounterLabel;
            this.GyroLabel.Value = src.GyroLabel;
            this.AccelerationLabel.Value = src.AccelerationLabel;
            this.GlevelLabel.Value = src.GlevelLabel;
            this.AltitudeLabel.Value = src.AltitudeLabel;
            this.RouteLabel.Value = src.RouteLabel;
            this.SpeedLabel.Value = src.SpeedLabel;
            this.PressureDeviceIndex.Value = src.PressureDeviceIndex;
            this.TemperatureDeviceIndex.Value = src.TemperatureDeviceIndex;
            this.RotationDeviceIndex.Value = src.RotationDeviceIndex;
            this.MagnetSwitchDeviceIndex.Value = src.MagnetSwitchDeviceIndex;
            this.MagnetCounterDeviceIndex.Value = src.MagnetCounterDeviceIndex;
            this.GyroDeviceIndex.Value = src.GyroDeviceIndex;
            this.AccelerationDeviceIndex.Value = src.AccelerationDeviceIndex;
            this.GlevelDeviceIndex.Value = src.GlevelDeviceIndex;
            // src must not be null; the first member access would throw NullReferenceException.
            this.Information.Value = src.Information;
        }

        /// <summary>
        /// Exact mirror of LoadFromProject, so a round trip through one OverlayInfo restores the
        /// same settings. Font settings and In/Out positions are not written.
        /// </summary>
        public void SaveToProject(OverlayInfo dest)
        {
            // Plain property writes into dest; this object's values are left unchanged.
            dest.IsPressureEnabled = this.IsPressureEnabled.Value;
            dest.IsTemperatureEnabled = this.IsTemperatureEnabled.Value;
            dest.IsRotationEnabled = this.IsRotationEnabled.Value;
            dest.IsMagnetSwitchEnabled = this.IsMagnetSwitchEnabled.Value;
            dest.IsMagnetCounterEnabled = this.IsMagnetCounterEnabled.Value;
            dest.IsGyroEnabled = this.IsGyroEnabled.Value;
            dest.IsAccelerationEnabled = this.IsAccelerationEnabled.Value;
            dest.IsGlevelEnabled = this.IsGlevelEnabled.Value;
            dest.IsGpsEnabled = this.IsGpsEnabled.Value;
            dest.IsSpeedEnabled = this.IsSpeedEnabled.Value;
            dest.PressureLabel = this.PressureLabel.Value;
            dest.TemperatureLabel = this.TemperatureLabel.Value;
            dest.RotationLabel = this.RotationLabel.Value;
            dest.MagnetSwitchLabel = this.MagnetSwitchLabel.Value;
            dest.MagnetCounterLabel = this.MagnetCounterLabel.Value;
            dest.GyroLabel = this.GyroLabel.Value;
            dest.AccelerationLabel = this.AccelerationLabel.Value;
            dest.GlevelLabel = this.GlevelLabel.Value;
            dest.AltitudeLabel = this.AltitudeLabel.Value;
            dest.RouteLabel = this.RouteLabel.Value;
            dest.SpeedLabel = this.SpeedLabel.Value;
            dest.PressureDeviceIndex = this.PressureDeviceIndex.Value;
            dest.TemperatureDeviceIndex = this.TemperatureDeviceIndex.Value;
            dest.RotationDeviceIndex = this.RotationDeviceIndex.Value;
            dest.MagnetSwitchDeviceIndex = this.MagnetSwitchDeviceIndex.Value;
            dest.MagnetCounterDeviceIndex = this.MagnetCounterDeviceIndex.Value;
            dest.GyroDeviceIndex = this.GyroDeviceIndex.Value;
            dest.AccelerationDeviceIndex = this.AccelerationDeviceIndex.Value;
            dest.GlevelDeviceIndex = this.GlevelDeviceIndex.Value;
            dest.Information = this.Information.Value;
        }

        /// <summary>
        /// このViewModeのプロパティを、他のViewModelインスタンスへコピー.
        /// </summary>
        public void CopyTo(OverlayDataViewModel dest)
        {
            // Rejects null before any write, so dest is never left partly updated for that reason.
            if (dest == null)
                throw new ArgumentNullException(nameof(dest));

            // SensorData is shared by reference, not cloned. SetInOut calls made through dest
            // therefore change the same sensor object this instance uses.
            dest.SensorData = this.SensorData;
            // Assigned after SensorData on purpose: a changed value runs dest.UpdateSensorInOut
            // against the shared data. At this moment InPosition is new but OutPosition is still
            // dest's old value; the next line corrects that.
            dest.InPosition.Value = this.InPosition.Value;
            dest.OutPosition.Value = this.OutPosition.Value;
            // The plain copies from here on overwrite whatever dest's UpdateSensorInOut just
            // computed, so dest ends up showing exactly this instance's values.
            dest.Pressure.Value = this.Pressure.Value;
            dest.Temperature.Value = this.Temperature.Value;
            dest.Rotation.Value = this.Rotation.Value;
            dest.MagnetSwitch.Value = this.MagnetSwitch.Value;
            dest.MagnetCounter.Value = this.MagnetCounter.Value;
            dest.MagnetCounterMax.Value = this.MagnetCounterMax.Value;
            dest.MagnetCounterBallAngle.Value = this.MagnetCounterBallAngle.Value;
            dest.GyroHorizontalAngle.Value = this.GyroHorizontalAngle.Value;
            dest.GyroVerticalAngle.Value = this.GyroVerticalAngle.Value;
            dest.GyroHorizontalPeakColorRatio.Value = this.GyroHorizontalPeakColorRatio.Value;
            dest.AccelerationX.Value = this.AccelerationX.Value;
            dest.AccelerationY.Value = this.AccelerationY.Value;
            dest.AccelerationZ.Value = this.AccelerationZ.Value;
            dest.AccelerationBarX.Value = this.AccelerationBarX.Value;
            dest.AccelerationBarY.Value = this.AccelerationBarY.Value;
            dest.AccelerationBarZ.Value = this.AccelerationBarZ.Value;
            dest.AccelerationPeakColorRatio.Value = this.AccelerationPeakColorRatio.Value;
            dest.AccelerationPeakColorRatioX.Value = this.AccelerationPeakColorRatioX.Value;
            dest.AccelerationPeakColorRatioY.Value = this.AccelerationPeakColorRatioY.Value;
            dest.AccelerationPeakColorRatioZ.Value = this.AccelerationPeakColorRatioZ.Value;
            dest.Glevel.Value = this.Glevel.Value;
            dest.GlevelPeakColorRatio.Value = this.GlevelPeakColorRatio.Value;
            dest.Altitude.Value = this.Altitude.Value;
            dest.AltitudeUnit.Value = this.AltitudeUnit.Value;
            dest.AltitudeMin.Value = this.AltitudeMin.Value;
            dest.AltitudeHalf.Value = this.AltitudeHalf.Value;
            dest.AltitudeMax.Value = this.AltitudeMax.Value;
            dest.AltitudeRatio.Value = this.AltitudeRatio.Value;
            // The array reference is shared, so both instances point at the same Point array.
            dest.RouteAll.Value = this.RouteAll.Value;
            // This may be an ArraySegment over this instance's RouteAll array. After the copy it
            // still views the same storage that dest.RouteAll now shares.
            dest.RouteTraversed.Value = this.RouteTraversed.Value;
            dest.RouteStart.Value = this.RouteStart.Value;
            dest.RouteEnd.Value = this.RouteEnd.Value;
            dest.RouteCurrent.Value = this.RouteCurrent.Value;
            dest.Speed.Value = this.Speed.Value;
            dest.SpeedUnit.Value = this.SpeedUnit.Value;
            dest.SpeedMax.Value = this.SpeedMax.Value;
            dest.SpeedRatio.Value = this.SpeedRatio.Value;
            dest.SpeedPeakHoldRatio.Value = this.SpeedPeakHoldRatio.Value;
            dest.SpeedPeakColorRatio.Value = this.SpeedPeakColorRatio.Value;
            dest.IsPressureEnabled.Value = this.IsPressureEnabled.Value;
            dest.IsTemperatureEnabled.Value = this.IsTemperatureEnabled.Value;
            dest.IsRotationEnabled.Value = this.IsRotationEnabled.Value;
            dest.IsMagnetSwitchEnabled.Value = this.IsMagnetSwitchEnabled.Value;
            dest.IsMagnetCounterEnabled.Value = this.IsMagnetCounterEnabled.Value;
            dest.IsGyroEnabled.Value = this.IsGyroEnabled.Value;
            dest.IsAccelerationEnabled.Value = this.IsAccelerationEnabled.Value;
            dest.IsGlevelEnabled.Value = this.IsGlevelEnabled.Value;
            dest.IsGpsEnabled.Value = this.IsGpsEnabled.Value;
            dest.IsSpeedEnabled.Value = this.IsSpeedEnabled.Value;
            dest.PressureLabel.Value = this.PressureLabel.Value;
            dest.TemperatureLabel.Value = this.TemperatureLabel.Value;
            dest.RotationLabel.Value = this.RotationLabel.Value;
            dest.MagnetSwitchLabel.Value = this.MagnetSwitchLabel.Value;
            dest.MagnetCounterLabel.Value = this.MagnetCounterLabel.Value;
            dest.GyroLabel.Value = this.GyroLabel.Value;
            dest.AccelerationLabel.Value = this.AccelerationLabel.Value;
            dest.GlevelLabel.Value = this.GlevelLabel.Value;
            dest.AltitudeLabel.Value = this.AltitudeLabel.Value;
            dest.RouteLabel.Value = this.RouteLabel.Value;
            dest.SpeedLabel.Value = this.SpeedLabel.Value;
            dest.PressureDeviceIndex.Value = this.PressureDeviceIndex.Value;
            dest.TemperatureDeviceIndex.Value = this.TemperatureDeviceIndex.Value;
            dest.RotationDeviceIndex.Value = this.RotationDeviceIndex.Value;
            dest.MagnetSwitchDeviceIndex.Value = this.MagnetSwitchDeviceIndex.Value;
            dest.MagnetCounterDeviceIndex.Value = this.MagnetCounterDeviceIndex.Value;
            dest.GyroDeviceIndex.Value = this.GyroDeviceIndex.Value;
            dest.AccelerationDeviceIndex.Value = this.AccelerationDeviceIndex.Value;
            dest.GlevelDeviceIndex.Value = this.GlevelDeviceIndex.Value;
            // Copying Information also recomputes dest.IsInformationVisible through its Select
            // chain.
            dest.Information.Value = this.Information.Value;
            dest.InformationFontFamily.Value = this.InformationFontFamily.Value;
            dest.InformationFontSize.Value = this.InformationFontSize.Value;
            dest.InformationFontStretch.Value = this.InformationFontStretch.Value;
            dest.InformationFontStyle.Value = this.InformationFontStyle.Value;
            dest.InformationFontWeight.Value = this.InformationFontWeight.Value;
        }

        /// <summary>
        /// センサーデータの更新.
        /// </summary>
        public void UpdateSensorInOut()
        {
            // センサーデータ無しの場合はスキップ
            if (this.SensorData == null)
                return;

            // Everything that touches sensor or GPS data is wrapped, so a failed recalculation is
            // only logged and leaves earlier values in place.
            try
            {
                // inOut時刻を設定. GPSの高度ピーク最小最大値、速度ピーク最大値を計算.
                this.SensorData.SetInOut(this.InPosition.Value, this.OutPosition.Value);

                // GPSデータが存在しなければスキップ
                if (!this.SensorData.Gps.HasData)
                    return;

                // GPS値を取得
                this.SensorData.Gps.CheckCalculation();
                // These values are reached only when the GPS has data. Without GPS data, the
                // altitude range, units, speed maximum and route keep their previous values.
                this.AltitudeUnit.Value = this.SensorData.Gps.AltitudeUnit;
                this.AltitudeMin.Value = this.SensorData.Gps.AltitudeMin;
                this.AltitudeMax.Value = this.SensorData.Gps.AltitudeMax;
                // Arithmetic midpoint of the two values just stored. For example, min 120 and max
                // 300 give 210.
                this.AltitudeHalf.Value = (this.AltitudeMin.Value + this.AltitudeMax.Value) / 2;
                this.SpeedUnit.Value = this.SensorData.Gps.SpeedUnit;
                // SpeedMax is refreshed here, after SetInOut, so it follows the current in/out
                // span.
                this.SpeedMax.Value = this.SensorData.Gps.SpeedMax;

                // RouteAll is replaced only here. UpdateSensorData indexes it and clamps to its
                // length, so a route of a different length is handled on the next position update.
                var routeCollection = this.SensorData.Gps.GetRouteAll();
                // Materialised into an array so that UpdateSensorData can index it and wrap it in
                // an ArraySegment.
                this.RouteAll.Value = routeCollection.ToArray();
                this.RouteStart.Value = routeCollection.FirstOrDefault();
                // An empty route gives Point(0, 0) for both RouteStart and RouteEnd.
                this.RouteEnd.Value = routeCollection.LastOrDefault();
            }
            // InPosition/OutPosition/現在時刻がノーマルでない場合、例外が発生し得る
            catch (Exception e)
            {
                // Logs the error without rethrowing. The comment above says abnormal in, out or
                // current times can cause such failures.
                this.LogError(e, "Update failed.");
            }
        }

        /// <summary>
        /// センサーデータの更新
        /// </summary>
        private void UpdateSensorData(TimeSpan pos)
        {
            // センサーデータ無しの場合はスキップ
            if (this.SensorData == null)
                return;

            // Runs for every emitted position, so any failure is logged and the next position
            // retries from scratch.
            try
            {
                // 現在時刻
                this.CurrentLocalDate.Value = this.SensorData.FromElapsedTime(pos);

                // センサーデータ各種の値
                for (int i = 0; i < this.SensorData.GetDeviceNum(); i++)
                {
                    // 位置時刻に最も近い時刻のデータを取得
                    var sd = this.SensorData.GetNearestTimecodeData(i, pos);

                    // Compared against each index's current value on every pass, so changing
                    // PressureDeviceIndex switches the source device from the next position
                    // onward.
                    if (i == this.PressureDeviceIndex.Value)
                        this.Pressure.Value = sd.Pressure;

                    if (i == this.TemperatureDeviceIndex.Value)
                        this.Temperature.Value = sd.Temperature;

                    if (i == this.RotationDeviceIndex.Value)
                        this.Rotation.Value = sd.Rotation;

                    if (i == this.MagnetSwitchDeviceIndex.Value)
                        this.MagnetSwitch.Value = sd.MagnetSwitch;

                    if (i == this.MagnetCounterDeviceIndex.Value)
                    {
                        this.MagnetCounter.Value = sd.MagnetCounter;
                        this.MagnetCounterMax.Value = sd.MagnetCounterMax;
                        this.MagnetCounterBallAngle.Value = sd.MagnetCounterBallAngle;
                    }

                    if(i == this.GyroDeviceIndex.Value)
                    {
                        this.GyroHorizontalAngle.Value = sd.GyroHorizontalAngle;
                        this.GyroVerticalAngle.Value = sd.GyroVerticalAngle;
                        // Zeroed when peak display is off, so a stale ratio cannot remain after
                        // UsePeakGyro is turned off.
                        this.GyroHorizontalPeakColorRatio.Value = this.SensorData.UsePeakGyro ? sd.GyroHorizontalAngle_PeakColorRatio : 0.0;
                    }

                    if (i == this.AccelerationDeviceIndex.Value)
                    {
                        var val = sd.Acceleration;
                        this.AccelerationX.Value = val.x;
                        this.AccelerationY.Value = val.y;
                        this.AccelerationZ.Value = val.z;
                        // Each bar is derived from the raw axis value just stored. For example, an
                        // X value of 7 gives a bar of about 0.7333.
                        this.AccelerationBarX.Value = AccelerationBarRatio(this.AccelerationX.Value);
                        this.AccelerationBarY.Value = AccelerationBarRatio(this.AccelerationY.Value);
                        this.AccelerationBarZ.Value = AccelerationBarRatio(this.AccelerationZ.Value);
                        if (this.SensorData.UsePeakAcceleration)
                        {
                            var acval = sd.Acceleration_PeakColorRatio;
                            // Overall ratio is the largest axis ratio. For example, x 0.2, y 0.7
                            // and z 0.4 give 0.7.
                            this.AccelerationPeakColorRatio.Value = Math.Max(acval.x, Math.Max(acval.y, acval.z));
                            this.AccelerationPeakColorRatioX.Value = acval.x;
                            this.AccelerationPeakColorRatioY.Value = acval.y;
                            this.AccelerationPeakColorRatioZ.Value = acval.z;
                        }
                        else
                        {
                            // All four ratios are cleared together so the overall and per-axis
                            // values stay consistent when peaks are off.
                            this.AccelerationPeakColorRatio.Value = 0;
                            this.AccelerationPeakColorRatioX.Value = 0;
                            this.AccelerationPeakColorRatioY.Value = 0;
                            this.AccelerationPeakColorRatioZ.Value = 0;
                        }
                    }

                    if (i == this.GlevelDeviceIndex.Value)
                    {
                        this.Glevel.Value = sd.Glevel;
                        this.GlevelPeakColorRatio.Value = this.SensorData.UsePeakGlevel ? sd.Glevel_PeakColorRatio : 0.0;
                    }
                }

                // GPSデータが存在しなければこれで終了
                if (!this.SensorData.Gps.HasData)
                    return;

                // GPSデータをセット（高度もここで値取得する）
                var gpsSensorData = this.SensorData.Gps.GetNearestTimecodeData(pos);
                // GPS values come from the GPS timeline's own nearest sample, independent of the
                // device indices.
                this.Altitude.Value = gpsSensorData.Altitude;
                this.AltitudeRatio.Value = gpsSensorData.Altitude_Ratio;
                this.Speed.Value = gpsSensorData.Speed;
                this.SpeedRatio.Value = gpsSensorData.Speed_Ratio;
                this.SpeedPeakHoldRatio.Value = gpsSensorData.Speed_PeakHoldRatio;
                // Only the colour ratio depends on Gps.UsePeakSpeed. SpeedPeakHoldRatio above is
                // always taken from the sample.
                this.SpeedPeakColorRatio.Value = this.SensorData.Gps.UsePeakSpeed ? gpsSensorData.Speed_PeakColorRatio : 0.0;

                // Index of the current route point within RouteAll. The three branches below clamp
                // it to the array.
                int position = this.SensorData.Gps.GetRoutePositionNo(pos);

                // Past the end, including the case where RouteAll is empty: the current point is
                // the last point, or Point(0, 0) when empty, and the whole route counts as
                // traversed.
                if (position >= this.RouteAll.Value.Length)
                {
                    this.RouteCurrent.Value = this.RouteAll.Value.LastOrDefault();
                    this.RouteTraversed.Value = this.RouteAll.Value;
                }
                else
                {
                    if (position >= 0)
                    {
                        // For example, position 3 selects RouteAll[3] as current and points 0 to
                        // 3, four in total, as traversed.
                        this.RouteCurrent.Value = this.RouteAll.Value[position];
                        // Builds a view over RouteAll's array with no copy. If UpdateSensorInOut
                        // later replaces RouteAll, this view still refers to the old array until
                        // the next position update.
                        this.RouteTraversed.Value = new ArraySegment<Point>(this.RouteAll.Value, 0, position + 1);
                    }
                    else
                    {
                        // Before the route starts: the current point is the first point and
                        // nothing is traversed.
                        this.RouteCurrent.Value = this.RouteAll.Value.FirstOrDefault();
                        this.RouteTraversed.Value = new Point[0];
                    }
                }
            }
            // これらの値においては、瞬間的に計算エラーなどに陥る可能性がある
            // たとえばGTimeが00:00:00や、通過ルートの先頭地点で、ユーザーが通過ルートタイプの切り替えを行った直後など
            // 毎秒、非常にたくさんの値を計算しているので、ログ出力のみ行う
            catch (Exception e)
            {
                // Logged together with the position that failed. The comment above explains why
                // failures here are expected and only logged.
                this.LogError(e, "Update failed. Position={Position}", pos);
            }
        }

        /// <summary>
        /// Maps an acceleration value to a bar ratio from -1.0 to 1.0 along a piecewise-linear
        /// scale that is symmetric around zero. The inputs ±1, ±5, ±10 and ±15 map to ±0.5, ±2/3,
        /// ±5/6 and ±1, and every segment joins the next without a jump. Each outer band takes one
        /// sixth of the half-range; for example, 7 maps to 2/3 + 2/30, about 0.7333.
        /// </summary>
        private static double AccelerationBarRatio(double value)
        {
            // Values at or below -15 saturate at -1.0.
            if (value <= -15)
                return -1.0;
            // Dividing by 6 and then by the band width of 5 spreads that width over one sixth of
            // the ratio. For example, -12 maps to about -0.9.
            if (value <= -10)
                return -0.8333333333333333 + ((value + 10) / 6 / 5);
            if (value <= -5)
                return -0.6666666666666666 + ((value + 5) / 6 / 5);
            if (value <= -1)
                return -0.5 + ((value + 1) / 6 / 4);
            // Between -1 and 1 the slope is 0.5, so this small band takes up half of each side of
            // the bar. For example, 0.4 maps to 0.2.
            if (value <= 1)
                return value * 0.5;
            if (value <= 5)
                return 0.5 + ((value - 1) / 6 / 4);
            if (value <= 10)
                return 0.6666666666666666 + ((value - 5) / 6 / 5);
            // The comparison is strict here, so exactly 15 falls through to the 1.0 below. At 15
            // this formula would also give 1.0.
            if (value < 15)
                return 0.8333333333333333 + ((value - 10) / 6 / 5);
            // Reached for 15 and above, and also for NaN, because every comparison with NaN is
            // false.
            return 1.0;
        }
    }
}
