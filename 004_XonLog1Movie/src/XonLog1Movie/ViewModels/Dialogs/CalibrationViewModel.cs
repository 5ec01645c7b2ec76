/*
 * Holds the state of the calibration dialog: a list of sensor entries, each with a calibration
 * position and an offset in seconds, plus the index of the selected entry and the current
 * position. Two commands write into the selected entry. One copies the current position into its
 * calibration position. The other asks the parent's sensor data for a start-time offset at that
 * position. GPS, video and Log1 settings are plain properties for the view to bind. Disposing the
 * view model also disposes every entry.
 */
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Settings;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MaterialDesignThemes.Wpf;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using Lanvalor.SS2_Win.Common;
using OxyPlot;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    /// <summary>
    /// キャリブレーションダイアログのビューモデル
    /// </summary>
    public class CalibrationViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        #region 内部データクラス
        /// <summary>
        /// One sensor entry. Its two properties are attached to the entry itself, so each entry
        /// must be disposed on its own, which DisposeManaged does.
        /// </summary>
        public class SensorDeviceViewModel:DisposableBase
        {
            public string DeviceName { get; } 
            public ReactiveProperty<TimeSpan> CalibrationPosition { get; }

            public ReactiveProperty<double> SensorOffsetSec { get; }

            public SensorDeviceViewModel(string name, TimeSpan calpos, double offsetsec)
            {
                DeviceName = name;
                CalibrationPosition = new ReactiveProperty<TimeSpan>(calpos, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
                SensorOffsetSec = new ReactiveProperty<double>(offsetsec, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            }
        }
        #endregion

        #region リアクティブプロパティ

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        public ReactiveProperty<int> DefaultTabIndex { get; }

        //各センサー用の変数
        public ReactiveCollection<SensorDeviceViewModel> SensorDevices { get;  }

        /// <summary>
        /// Index into SensorDevices that both commands use unchecked, so it must point at an
        /// existing entry whenever a command runs.
        /// </summary>
        public ReactiveProperty<int> CurrentDevice { get; }

        /// <summary>
        /// Position read by both commands; it starts at zero.
        /// </summary>
        public ReactiveProperty<TimeSpan> NowPosition { get; }

        public ReactiveCommand JustOnCommand { get; }
        public ReactiveCommand CalibrationNowCommand { get; }
        #endregion
        #region 設定
        public ReactiveProperty<bool> IsLog1Enabled { get; }

        public ReactiveProperty<bool> IsGpsEnabled { get; }
        public ReactiveProperty<double> GpsOffsetSec { get; }
        public ReactiveProperty<bool> IsVideoOffsetsEnabled { get; }
        public ReactiveProperty<double> VideoOffsetSec { get; }
        #endregion
#pragma warning disable CS1591
        public CalibrationViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            DefaultTabIndex = new ReactiveProperty<int>(0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            SensorDevices = new ReactiveCollection<SensorDeviceViewModel>().AttachTo(this);
            CurrentDevice = new ReactiveProperty<int>(0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            NowPosition = new ReactiveProperty<TimeSpan>(TimeSpan.Zero, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            CalibrationNowCommand = new ReactiveCommand().AttachTo(this);
            // Copies NowPosition into the selected entry. With CurrentDevice 1 and NowPosition
            // 00:00:12, the second entry's calibration position becomes 00:00:12.
            CalibrationNowCommand.Subscribe(_ => SensorDevices[CurrentDevice.Value].CalibrationPosition.Value = NowPosition.Value).AttachTo(this);
            JustOnCommand = new ReactiveCommand().AttachTo(this);
            JustOnCommand.Subscribe(_ =>
            {
            // Without a parent, the null-conditional chain yields null and the offset falls back
            // to 0. Otherwise the offset found for the selected device at NowPosition is stored in
            // seconds, so a TimeSpan of 1.5 s becomes 1.5.
            SensorDevices[CurrentDevice.Value].SensorOffsetSec.Value = ParentViewModel.Value?.SensorData.SearchStartTimeOffset(CurrentDevice.Value, NowPosition.Value).TotalSeconds ?? 0;
            }).AttachTo(this);

            IsLog1Enabled = new ReactiveProperty<bool>().AttachTo(this);
            IsGpsEnabled = new ReactiveProperty<bool>().AttachTo(this);
            GpsOffsetSec = new ReactiveProperty<double>(0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            IsVideoOffsetsEnabled = new ReactiveProperty<bool>().AttachTo(this);
            VideoOffsetSec = new ReactiveProperty<double>(0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
        }

#pragma warning restore CS1591
        protected override void DisposeManaged()
        {
            // The entries are disposed one by one before base disposal releases the attached
            // properties and the collection itself.
            foreach (var svm in SensorDevices)
            {
                svm.Dispose();
            }
            base.DisposeManaged();
        }

        #region コマンドハンドラ
        #endregion
    }
}
