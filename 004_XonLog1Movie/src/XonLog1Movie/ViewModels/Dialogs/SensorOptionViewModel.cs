/*
 * Holds the editable state of a sensor display options dialog as reactive properties for data
 * binding. This state covers per-sensor show/hide flags, caption labels, device indices, speed and
 * altitude unit choices, and peak coloring with thresholds. The constructor builds every property
 * and the command subscription and hands each to AttachTo with this instance. Nothing here loads
 * or saves values; they reach the object only by callers setting each Value. Only two kinds of
 * values are computed inside: the unit strings follow their SI flags, and the reset command
 * rewrites every label text from the resources.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using Reactive.Bindings;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Settings;

using Lanvalor.SS2_Win.Gps;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    /// <summary>
    /// Derives from DisposableBase, which is the instance passed to every AttachTo call in the
    /// constructor. All public members are get-only, so the property objects are fixed after
    /// construction, and bindings must change their Value rather than replace them.
    /// </summary>
    public class SensorOptionViewModel : DisposableBase, ILogEnabled
    {
        //####################################################################Begin Field.

        //************************************************************************************Begin Der.
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        //************************************************************************************End Der.

        //************************************************************************************Begin Option.
        /// <summary>
        /// すべてのLabelを元に戻す
        /// </summary>
        public ReactiveCommand ResetLabelCommand { get; }

        /// <summary>
        /// デバイス名のリスト
        /// </summary>
        public ReactiveCollection<string> DeviceNames { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsPressureEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsTemperatureEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsRotationEnabled { get; }

        /// <summary>
        /// 値の表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsMagnetSwitchEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsMagnetCounterEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsGyroEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsAccelerationEnabled { get; }

        /// <summary>
        /// 表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsGlevelEnabled { get; }

        /// <summary>
        /// 値の表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsGpsEnabled { get; }

        /// <summary>
        /// 値の表示/非表示
        /// </summary>
        public ReactiveProperty<bool> IsSpeedEnabled { get; }

        /// <summary>
        /// Pressureラベル
        /// </summary>
        public ReactiveProperty<string> PressureLabel { get; }

        /// <summary>
        /// Temperatureラベル
        /// </summary>
        public ReactiveProperty<string> TemperatureLabel { get; }

        /// <summary>
        /// Rotationラベル
        /// </summary>
        public ReactiveProperty<string> RotationLabel { get; }

        /// <summary>
        /// Magnet Switchラベル
        /// </summary>
        public ReactiveProperty<string> MagnetSwitchLabel { get; }

        /// <summary>
        /// Magnet Counterラベル
        /// </summary>
        public ReactiveProperty<string> MagnetCounterLabel { get; }

        /// <summary>
        /// Gyroラベル
        /// </summary>
        public ReactiveProperty<string> GyroLabel { get; }

        /// <summary>
        /// Accelerationラベル
        /// </summary>
        public ReactiveProperty<string> AccelerationLabel { get; }

        /// <summary>
        /// Gravirtyラベル
        /// </summary>
        public ReactiveProperty<string> GlevelLabel { get; }

        /// <summary>
        /// Altitudeラベル
        /// </summary>
        public ReactiveProperty<string> AltitudeLabel { get; }

        /// <summary>
        /// Routeラベル
        /// </summary>
        public ReactiveProperty<string> RouteLabel { get; }

        /// <summary>
        /// Speedラベル
        /// </summary>
        public ReactiveProperty<string> SpeedLabel { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> PressureDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> TemperatureDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> RotationDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> MagnetSwitchDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> MagnetCounterDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> GyroDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> AccelerationDeviceIndex { get; }

        /// <summary>
        /// デバイスIndex
        /// </summary>
        public ReactiveProperty<int> GlevelDeviceIndex { get; }

        /// <summary>
        /// km/h or Mph
        /// </summary>
        public ReactiveProperty<bool> IsSISpeedUnit { get; }

        /// <summary>
        /// m or ft
        /// </summary>
        public ReactiveProperty<bool> IsSIAltitudeUnit { get; }

        /// <summary>
        /// km/h or Mph
        /// </summary>
        public ReadOnlyReactiveProperty<string> SpeedUnit { get; }

        /// <summary>
        /// m or ft
        /// </summary>
        public ReadOnlyReactiveProperty<string> AltitudeUnit { get; }

        /// <summary>
        /// Peakの色付け
        /// </summary>
        public ReactiveProperty<bool> UseGyroPeakColor { get; }

        /// <summary>
        /// Peakの色付け
        /// </summary>
        public ReactiveProperty<bool> UseAccelerationPeakColor { get; }

        /// <summary>
        /// Peakの色付け
        /// </summary>
        public ReactiveProperty<bool> UseGlevelPeakColor { get; }

        /// <summary>
        /// Peakの色付け
        /// </summary>
        public ReactiveProperty<bool> UseSpeedPeakColor { get; }

        /// <summary>
        /// Peakのしきい値
        /// </summary>
        public ReactiveProperty<double> GyroPeakThreshold { get; }

        /// <summary>
        /// Peakのしきい値
        /// </summary>
        public ReactiveProperty<double> GlevelPeakThreshold { get; }

        /// <summary>
        /// Peakのしきい値
        /// </summary>
        public ReactiveProperty<double> SpeedPeakThreshold { get; }

        /// <summary>
        /// 最大・最小値から自動で決定する
        /// </summary>
        public ReactiveProperty<bool> IsSpeedPeakThresholdAuto { get; }

        //************************************************************************************End Option.

        //####################################################################End Field.
        public SensorOptionViewModel()
        {
            #region Parent
            // Created without a value, so Value is null until a caller assigns the main window's
            // view model; no other member of this class reads it.
            this.ParentViewModel =
                new ReactiveProperty<MainWindowViewModel>()
                .AttachTo(this);
            #endregion

            //初期化
            #region Command
            this.ResetLabelCommand =
                new ReactiveCommand()
                .AttachTo(this);
            #region Reset Label Function
            // Runs OnResetLabelCommand on each execution and ignores the command parameter. The
            // command was built without a can-execute source, so it is always executable.
            this.ResetLabelCommand
                .Subscribe(_ => this.OnResetLabelCommand())
                .AttachTo(this);
            #endregion
            #endregion

            #region Device Name
            // Starts empty, and nothing in this class fills it; the device index properties below
            // are plain integers and are not checked against its Count.
            this.DeviceNames =
                new ReactiveCollection<string>()
                .AttachTo(this);
            #endregion

            #region Visible
            // With both mode flags, a new subscriber receives the current value at once, and
            // assigning an equal value raises no notification. Nine of the ten show/hide flags
            // start true.
            this.IsPressureEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsTemperatureEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            // Rotation is the only sensor whose display flag starts false.
            this.IsRotationEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: false)
                .AttachTo(this);
            this.IsMagnetSwitchEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsMagnetCounterEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsGyroEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsAccelerationEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsGlevelEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsGpsEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsSpeedEnabled =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            #endregion

            #region Label
            // Labels get no initial value, so each Value is null until it is set from outside or
            // ResetLabelCommand fills it with the default resource text.
            this.PressureLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.TemperatureLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.RotationLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.MagnetSwitchLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.MagnetCounterLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.GyroLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.AccelerationLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.GlevelLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.AltitudeLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.RouteLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            this.SpeedLabel =
                new ReactiveProperty<string>()
                .AttachTo(this);
            #endregion

            #region DeviceIndex
            // All eight device indices start at 0 and use the same replay-on-subscribe,
            // skip-equal-value behavior. Altitude, route and speed have labels above but no device
            // index.
            this.PressureDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.TemperatureDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.RotationDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.MagnetSwitchDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.MagnetCounterDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.GyroDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.AccelerationDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            this.GlevelDeviceIndex =
                new ReactiveProperty<int>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: 0)
                .AttachTo(this);
            #endregion

            #region Visible
            // True selects SI units. Both flags start true, so the derived strings below start as
            // GpsModel's kilometer-hour and meter constants.
            this.IsSISpeedUnit =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            this.IsSIAltitudeUnit =
                new ReactiveProperty<bool>(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged, initialValue: true)
                .AttachTo(this);
            // Maps the flag to a unit string: true gives SPEED_UNIT_KIROMETER_HOUR and false gives
            // SPEED_UNIT_MILE_HOUR. Because IsSISpeedUnit replays its latest value on subscribe,
            // this read-only property has a value from construction onward. It changes only when
            // the flag toggles; for example, setting IsSISpeedUnit to false switches it to the
            // mile-hour constant.
            this.SpeedUnit =
                this.IsSISpeedUnit
                .Select(b => b ? GpsModel.SPEED_UNIT_KIROMETER_HOUR : GpsModel.SPEED_UNIT_MILE_HOUR)
                .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged)
                .AttachTo(this);
            // Same mapping for altitude: true yields ALTITUDE_UNIT_METER and false yields
            // ALTITUDE_UNIT_FEET. The string cannot be set directly, only through
            // IsSIAltitudeUnit.
            this.AltitudeUnit =
                this.IsSIAltitudeUnit
                .Select(b => b ? GpsModel.ALTITUDE_UNIT_METER : GpsModel.ALTITUDE_UNIT_FEET)
                .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged)
                .AttachTo(this);
            // Peak coloring flags are created without arguments, so they start false. Nothing here
            // links them to the matching show/hide flags or thresholds.
            this.UseGyroPeakColor =
                new ReactiveProperty<bool>()
                .AttachTo(this);
            this.UseAccelerationPeakColor =
                new ReactiveProperty<bool>()
                .AttachTo(this);
            this.UseGlevelPeakColor =
                new ReactiveProperty<bool>()
                .AttachTo(this);
            this.UseSpeedPeakColor =
                new ReactiveProperty<bool>()
                .AttachTo(this);

            // Thresholds start at 0.0 with no range check in this class; only gyro, G level and
            // speed have one.
            this.GyroPeakThreshold =
                new ReactiveProperty<double>()
                .AttachTo(this);
            this.GlevelPeakThreshold =
                new ReactiveProperty<double>()
                .AttachTo(this);
            this.SpeedPeakThreshold =
                new ReactiveProperty<double>()
                .AttachTo(this);

            // Starts false. Nothing in this class reacts to it, so SpeedPeakThreshold keeps
            // whatever value is assigned to it.
            this.IsSpeedPeakThresholdAuto =
                new ReactiveProperty<bool>()
                .AttachTo(this);
            #endregion
        }

        /// <summary>
        /// Replaces all eleven label texts with their resource defaults, overwriting any edits.
        /// Show/hide, device, unit and peak settings are left untouched. Each assignment goes
        /// through Value so bound views update, though a label already equal to its default raises
        /// no notification.
        /// </summary>
        private void OnResetLabelCommand()
        {
            // ラベルはデフォルト値（ResourceManagerの現在のロケール）
            this.PressureLabel.Value = Properties.Resources.SensorOption_PressureLabelDefault;
            // The assignments are independent, so their order does not matter. Each one reads its
            // resource string on the call, so a culture change between resets is picked up at the
            // next reset.
            this.TemperatureLabel.Value = Properties.Resources.SensorOption_TemperatureLabelDefault;
            this.RotationLabel.Value = Properties.Resources.SensorOption_RotationLabelDefault;
            this.MagnetSwitchLabel.Value = Properties.Resources.SensorOption_MagnetSwitchLabelDefault;
            this.MagnetCounterLabel.Value = Properties.Resources.SensorOption_MagnetCounterLabelDefault;
            this.GyroLabel.Value = Properties.Resources.SensorOption_GyroLabelDefault;
            this.AccelerationLabel.Value = Properties.Resources.SensorOption_AccelerationLabelDefault;
            this.GlevelLabel.Value = Properties.Resources.SensorOption_GlevelLabelDefault;
            this.AltitudeLabel.Value = Properties.Resources.SensorOption_AltitudeLabelDefault;
            this.RouteLabel.Value = Properties.Resources.SensorOption_RouteLabelDefault;
            // Speed is the last of the eleven; a newly added label property also needs a line here
            // for the reset to cover it.
            this.SpeedLabel.Value = Properties.Resources.SensorOption_SpeedLabelDefault;
        }
    }
}
