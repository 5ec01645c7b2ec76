/*
 * Code-behind for the movie edit slide: it builds its MovieEditViewModel and reacts to that
 * model's observables on the UI thread. Each time the slide is selected it loads the stored
 * settings and configures the parent's sensor data from the project. It then opens the editing
 * session and polls the playback position once per rendered frame. Deselecting closes the session
 * and writes back only the settings that changed. The position slider and the OxyPlot graph are
 * kept in step through a lock flag, and the graph's time axis and zoom slider are kept in step
 * through mutual change handlers.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Gps;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.ViewModels;
using Lanvalor.SS2_Win.ViewModels.Dialogs;
using Lanvalor.SS2_Win.Views.Dialogs;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Transitions;
using OxyPlot;
using OxyPlot.Axes;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Lanvalor.SS2_Win.Views
{
    public partial class MovieEditView : SlideViewBase, ILogEnabled
    {
        /// <summary>
        /// Owns the view model and every subscription made in the constructor; it is disposed only
        /// when the hosting window closes, so these subscriptions stay alive across repeated select
        /// and deselect cycles.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public MovieEditViewModel ViewModel { get; }

        public MovieEditView()
        {
            // The view model is assigned before InitializeComponent, so it already exists while
            // the markup loads.
            ViewModel = new MovieEditViewModel().AddTo(_disposables);

            InitializeComponent();

            // Each view-model stream is observed on the UI dispatcher because the handlers touch
            // WPF controls directly.
            ViewModel.CurrentPosition
                .ObserveOnUIDispatcher()
                .Subscribe(OnCurrentPositionChanged)
                .AddTo(_disposables);

            ViewModel.ErrorRaised
                .ObserveOnUIDispatcher()
                .Subscribe(async s => await ShowErrorDialog(s))
                .AddTo(_disposables);

            ViewModel.OpenSucceeded
                .ObserveOnUIDispatcher()
                .Subscribe(async vm => await OnOpenSucceeded(vm))
                .AddTo(_disposables);

            ViewModel.OpenFailed
                .ObserveOnUIDispatcher()
                .Subscribe(async s => await OnOpenFailed(s))
                .AddTo(_disposables);

            ViewModel.MovieEnded
                .ObserveOnUIDispatcher()
                .Subscribe(async vm => await OnMovieEnded(vm))
                .AddTo(_disposables);

            ViewModel.GraphInitialized
                .ObserveOnUIDispatcher()
                .Subscribe(OnGraphInitialized)
                .AddTo(_disposables);

            ViewModel.GraphUpdated
                .ObserveOnUIDispatcher()
                .Subscribe(OnGraphUpdate)
                .AddTo(_disposables);

            // Axis changes, whether from mouse panning, wheel zoom or code, feed back into the
            // GraphZoom slider through TimeLineAxis_AxisChanged.
            TimeLineAxis.InternalAxis.AxisChanged += TimeLineAxis_AxisChanged;

            // The slider value is measured in TimeSpan ticks, so an arrow step is 1 second
            // (10,000,000 ticks) and a page step is 30 seconds.
            PositionSlider.SmallChange = TimeSpan.FromSeconds(1).Ticks;
            PositionSlider.LargeChange = TimeSpan.FromSeconds(30).Ticks;
        }

        protected override void OnParentViewModelChanged(object model)
        {
            this.TraceMethodEnter();

            base.OnParentViewModelChanged(model);
            // The as-cast yields null for any other model type; OnViewSelected later dereferences
            // ParentViewModel.Value without a check.
            ViewModel.ParentViewModel.Value = model as MainWindowViewModel;

            this.TraceMethodExit();
        }

        protected override async void OnViewSelected()
        {
            this.TraceMethodEnter();

            base.OnViewSelected();

            // 編集設定の読み込み
            var isShiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) > 0;
            var project = ViewModel.ParentViewModel.Value.Project;
            // The two settings blocks each have their own try, so a failure in one still lets the
            // other apply; failures are only logged and the view model keeps its previous values.
            try
            {
                // 動画編集設定
                var setting = await (isShiftDown
                    ? Setting.ResetToDefaultsAsync<Settings.MovieEditSetting>()
                    : Setting.LoadAsync<Settings.MovieEditSetting>());
                ViewModel.NoAudio.Value = setting.NoAudio;
                ViewModel.SkipTutorial = setting.SkipTutorial;
                ViewModel.AutoPlayStart = setting.AutoPlayStart;
                ViewModel.ShortJumpSeconds = setting.ShortJumpSeconds;
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Failed to load setting.");
            }
            try
            {
                // 出力設定
                var setting = await Setting.LoadAsync<Settings.ExportSetting>();
                // A bit rate stored in the project wins only when it exceeds 100. For example, 0
                // or 50 falls back to the export setting's rate, while 8000 is kept.
                ViewModel.ExportBitRate.Value = project.Edit.ExportBitRate > 100
                    ? project.Edit.ExportBitRate
                    : setting.ExportBitRate;
                ViewModel.ExportFolder = setting.ExportFolder;
                ViewModel.DisableGpuEncode = setting.DisableGpuEncode;
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Failed to load setting.");
            }

            // プレイヤーの初期化
            if (!ViewModel.IsInitialized)
            {
                var helper = new WindowInteropHelper(Window.GetWindow(this));
                ViewModel.Initialize(helper.Handle, VideoD3DImage);
                if (!ViewModel.IsInitialized)
                {
                    return;
                }
            }

            // All of the sensor data configuration below runs before OpenSession is called.
            var data = ViewModel.ParentViewModel.Value.SensorData;

            // オーバーレイ初期化
            ViewModel.OverlayData.SensorData = data;
            ViewModel.OverlayData.LoadFromProject(project.Overlay);

            // 速度・高度単位
            data.Gps.SpeedUnitMode = project.Overlay.IsSISpeedUnit
                ? GpsModel.GPS_SPEED_UNIT.KIROMETER_HOUR
                : GpsModel.GPS_SPEED_UNIT.MILE_HOUR;
            data.Gps.AltitudeUnitMode = project.Overlay.IsSIAltitudeUnit
                ? GpsModel.GPS_ALTITUDE_UNIT.METER
                : GpsModel.GPS_ALTITUDE_UNIT.FEET;

            // 速度・加速度・姿勢ピークのしきい値
            data.UsePeakGyro = project.Overlay.UseGyroPeakColor;
            data.UsePeakAcceleration = project.Overlay.UseAccelerationPeakColor;
            data.UsePeakGlevel = project.Overlay.UseGlevelPeakColor;
            data.Gps.UsePeakSpeed = project.Overlay.UseSpeedPeakColor;
            // Each threshold is overwritten only when the project value is positive; zero or a
            // negative value leaves the threshold the sensor data already holds.
            if (project.Overlay.GyroPeakThreshold > 0)
            {
                data.PeakGyro_Threshold = project.Overlay.GyroPeakThreshold;
            }
            if (project.Overlay.GlevelPeakThreshold > 0)
            {
                data.PeakGLevel_Threshold = project.Overlay.GlevelPeakThreshold;
            }
            if (project.Overlay.SpeedPeakThreshold > 0)
            {
                data.Gps.PeakSpeed_Threthold = project.Overlay.SpeedPeakThreshold;
            }
            data.Gps.PeakSpeed_AutoThrethold = project.Overlay.IsSpeedPeakThresholdAuto;

            // 動画・センサ・GPSタイミング
            data.SetVideoDropTime(TimeSpan.FromSeconds(project.Movie.OffsetSec));
            if (data.Gps.HasData)
            {
                data.Gps.SetOffsettime(TimeSpan.FromSeconds(project.Gps.OffsetSec));
            }
            // Project sensor i supplies the calibration and start offset for sensor index i in the
            // data.
            for (var i = 0; i < project.Sensors.Count; i++)
            {
                data.SetCalibration(i, TimeSpan.FromSeconds(project.Sensors[i].CalibrationSec));
                data.SetStartTimeOffset(i, TimeSpan.FromSeconds(project.Sensors[i].OffsetSec));
            }

            // グラフ領域設定
            data.Gps.SetRouteDrawingArea(new Rect(0, 0, 180, 120));

            // オーバーレイビュー有効化
            OverlayView.Child = new Overlays.OriginalView
            {
                DataContext = ViewModel.OverlayData,
            };

            // 編集開始
            try
            {
                // A failure here is only logged; the render hook below is still registered.
                ViewModel.OpenSession();
            }
            catch (Exception ex)
            {
                this.LogError(ex, "An error occurred in OpenSession.");
            }

            // 描画登録
            _renderWatch?.Dispose();
            _renderWatch = Observable
                .FromEventPattern(
                    h => CompositionTarget.Rendering += h,
                    h => CompositionTarget.Rendering -= h)
                .ObserveOnDispatcher(DispatcherPriority.Background)
                .Subscribe(_ => OnRendering());

            this.TraceMethodExit();
        }

        protected override async void OnViewDeselected()
        {
            this.TraceMethodEnter();

            // スクリーン更新タイマー解除
            _renderWatch?.Dispose();
            _renderWatch = null;

            // 編集終了
            try
            {
                // Both calls share one try; if CloseSession throws, Terminate is skipped.
                ViewModel.CloseSession();
                ViewModel.Terminate();
            }
            catch (Exception ex)
            {
                this.LogError(ex, "An error occurred in Terminate.");
            }

            // 編集設定の保存
            try
            {
                // 動画編集設定
                var setting = await Setting.LoadAsync<Settings.MovieEditSetting>();
                if (setting.SkipTutorial != ViewModel.SkipTutorial ||
                    setting.AutoPlayStart != ViewModel.AutoPlayStart ||
                    setting.ShortJumpSeconds != ViewModel.ShortJumpSeconds)
                {
                    setting.SkipTutorial = ViewModel.SkipTutorial;
                    setting.AutoPlayStart = ViewModel.AutoPlayStart;
                    setting.ShortJumpSeconds = ViewModel.ShortJumpSeconds;

                    // 設定ファイル内容に差があるときのみ保存
                    await Setting.SaveAsync(setting);
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Failed to save setting.");
            }
            try
            {
                // 出力設定
                var setting = await Setting.LoadAsync<Settings.ExportSetting>();
                // DisableGpuEncode is read on selection but is neither compared nor saved here.
                if (setting.ExportBitRate != ViewModel.ExportBitRate.Value ||
                    setting.ExportFolder != ViewModel.ExportFolder)
                {
                    setting.ExportBitRate = ViewModel.ExportBitRate.Value;
                    setting.ExportFolder = ViewModel.ExportFolder;

                    // 設定ファイル内容に差があるときのみ保存
                    await Setting.SaveAsync(setting);
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Failed to save setting.");
            }

            // The base call runs only after the awaited saves complete or fail.
            base.OnViewDeselected();

            this.TraceMethodExit();
        }

        protected override void OnHostingWindowClosing()
        {
            this.TraceMethodEnter();

            try
            {
                // After this runs, the view model and every constructor subscription are disposed.
                _renderWatch?.Dispose();
                _disposables.Dispose();
            }
            catch (Exception ex)
            {
                this.LogError(ex, "An error occurred in Disposing.");
            }

            base.OnHostingWindowClosing();

            this.TraceMethodExit();
        }

        /// <summary>
        /// Per-frame Rendering subscription; it is non-null only between OnViewSelected and
        /// OnViewDeselected.
        /// </summary>
        private IDisposable _renderWatch = null;

        private void OnRendering()
        {
            // The position is pulled each frame only while playback advances and no seek is
            // pending, so a forced update cannot override a seek in progress.
            if (ViewModel.IsPositionAdvancing.Value && !ViewModel.IsSeekBusy.Value)
            {
                ViewModel.ForceUpdateCurrentPosition();
            }
        }

        /// <summary>
        /// True while the code itself sets the slider, so ValueChanged does not turn that into a
        /// seek. It is also true for the whole duration of a thumb drag, so position updates do not
        /// move the thumb under the user.
        /// </summary>
        private bool _isPositionSliderLocked = false;

        private void OnCurrentPositionChanged(TimeSpan pos)
        {
            if (!_isPositionSliderLocked)
            {
                // Setting Value raises ValueChanged synchronously, and that handler returns early
                // because the flag is set.
                _isPositionSliderLocked = true;
                PositionSlider.Value = pos.Ticks;
                _isPositionSliderLocked = false;
            }
        }

        private async void PositionSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isPositionSliderLocked)
            {
                return;
            }

            this.TraceMethod();
            // User-driven changes, such as a track click or arrow keys, convert slider ticks back
            // to a TimeSpan and seek.
            await ViewModel.RequestSeek(TimeSpan.FromTicks((long)PositionSlider.Value));
        }

        private void PositionSlider_OnDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            this.TraceMethod();

            // Playback pauses when the drag starts. Because the flag makes ValueChanged ignore the
            // drag, seeking during the drag is handled by OnDragDelta instead.
            _isPositionSliderLocked = true;
            if (ViewModel.PauseCommand.CanExecute())
            {
                ViewModel.PauseCommand.Execute();
            }
        }

        private async void PositionSlider_OnDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Seeks on every thumb movement and ignores the lock flag.
            await ViewModel.RequestSeek(TimeSpan.FromTicks((long)PositionSlider.Value));
        }

        private void PositionSlider_OnDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.TraceMethod();
            // The final thumb position has already been requested by the last DragDelta, so only
            // the lock is released here.
            _isPositionSliderLocked = false;
        }

        private async Task OnOpenSucceeded(MovieEditViewModel model)
        {
            // The tutorial shows only when it is not being skipped. The choice made in the dialog
            // is copied back, and OnViewDeselected persists it when it differs from the stored
            // setting.
            if (!model.SkipTutorial)
            {
                using (var vm = new EditTutorialViewModel())
                {
                    vm.ParentViewModel.Value = model.ParentViewModel.Value;
                    vm.SkipTutorial.Value = model.SkipTutorial;
                    await DialogHost.Show(new EditTutorialDialog { DataContext = vm });
                    model.SkipTutorial = vm.SkipTutorial.Value;
                }
            }

            // Because the dialog is awaited, auto-play starts only after the tutorial closes.
            if (model.AutoPlayStart && model.StartCommand.CanExecute())
            {
                model.StartCommand.Execute();
            }
        }

        private async Task OnOpenFailed(string message)
        {
            await ShowErrorDialog(message);

            // ロードビューへ戻る
            Transitioner.MovePreviousCommand.Execute(null, this);
        }

        private async Task OnMovieEnded(MovieEditViewModel model)
        {
            var project = model.ParentViewModel.Value?.Project;
            if (project == null)
            {
                return;
            }

            // Only multi-file movies reopen. With three file names, for example, the end of
            // playback triggers ReopenSession after a 500 ms delay; a single-file movie simply
            // stays ended.
            if (project.Movie.FileNames.Length < 2)
            {
                return;
            }

            await Task.Delay(500);
            model.ReopenSession();
        }

        private void OnGraphInitialized(MovieEditViewModel model)
        {
            // A null model hides the plot, and every graph handler below does nothing while the
            // plot is not visible.
            if (model == null)
            {
                GraphPlot.Visibility = Visibility.Hidden;
                return;
            }

            GraphPlot.Culture = model.ParentViewModel.Value.Language.Value.GetSpecificCulture();

            // Default mouse bindings are removed and replaced: right drag pans, the wheel zooms,
            // Shift plus the wheel zooms finely, touch pans and zooms, and a left click seeks.
            GraphPlot.ActualController.UnbindAll();
            GraphPlot.ActualController.BindMouseDown(
                OxyMouseButton.Right,
                PlotCommands.PanAt);
            GraphPlot.ActualController.BindMouseWheel(
                PlotCommands.ZoomWheel);
            GraphPlot.ActualController.BindMouseWheel(
                OxyModifierKeys.Shift,
                PlotCommands.ZoomWheelFine);
            GraphPlot.ActualController.BindTouchDown(
                PlotCommands.PanZoomByTouch);
            GraphPlot.ActualController.BindMouseDown(
                OxyMouseButton.Left,
                new DelegatePlotCommand<OxyMouseDownEventArgs>((view, controller, args) =>
                    this.HandleGraphClick(view, args)));

            // The axis is fixed to the range from 0 to the total duration, with a 5 s minimum
            // visible range capped at the duration. A 3 s movie gets a 3 s minimum, so the zoom
            // maximum becomes 1 - 3/3 = 0. A 60 s movie gets 1 - 5/60 ≈ 0.917.
            TimeLineAxis.Minimum = TimeLineAxis.AbsoluteMinimum = 0;
            TimeLineAxis.Maximum = TimeLineAxis.AbsoluteMaximum = TimeSpanAxis.ToDouble(model.TotalDuration.Value);
            TimeLineAxis.MinimumRange = TimeSpanAxis.ToDouble(TimeSpan.FromSeconds(5));
            if (TimeLineAxis.AbsoluteMaximum < TimeLineAxis.MinimumRange)
            {
                TimeLineAxis.MinimumRange = TimeLineAxis.AbsoluteMaximum;
            }
            // The zoom slider measures the hidden fraction of the full range: 0 shows everything,
            // and Maximum is the narrowest allowed window.
            GraphZoom.Maximum = 1.0 - TimeLineAxis.MinimumRange / TimeLineAxis.AbsoluteMaximum;

            // A single bar spans the in and out points; OnGraphUpdate relies on it being item 0.
            InOutSeries.Items.Clear();
            InOutSeries.Items.Add(new OxyPlot.Series.IntervalBarItem(
                TimeSpanAxis.ToDouble(model.InPosition.Value),
                TimeSpanAxis.ToDouble(model.OutPosition.Value)));

            // セグメント区切り線
            var segAnnStyle = FindResource("VerticalAnnotationStyle") as Style;
            Color? c = FindResource("SegmentAnnotationColor") as Color?;
            // Every annotation except the playhead is removed, and ToList snapshots them so the
            // collection is not modified during enumeration.
            foreach (var ann in GraphPlot.Annotations.Where(a => a != PositionAnnotation).ToList())
            {
                GraphPlot.Annotations.Remove(ann);
            }
            // Skip(1) omits the first segment start, so lines are drawn only at the boundaries
            // between segments.
            foreach (var t in model.SegmentPositions.Skip(1))
            {
                GraphPlot.Annotations.Add(new OxyPlot.Wpf.LineAnnotation
                {
                    Style = segAnnStyle,
                    Color = c.Value,
                    StrokeThickness = 1,
                    X = TimeSpanAxis.ToDouble(t)
                });
            }

            // The axis returns to the full range before the plot is redrawn and shown.
            TimeLineAxis.InternalAxis.Reset();
            GraphPlot.InvalidatePlot();
            GraphPlot.Visibility = Visibility.Visible;
        }

        private void OnGraphUpdate(MovieEditViewModel model)
        {
            if (model == null)
            {
                return;
            }
            // The existing bar is changed in place, so nothing happens until OnGraphInitialized
            // has added it.
            if (InOutSeries.Items.IsEmpty)
            {
                return;
            }
            if (!(InOutSeries.Items[0] is OxyPlot.Series.IntervalBarItem item))
            {
                return;
            }

            item.Start = TimeSpanAxis.ToDouble(model.InPosition.Value);
            item.End = TimeSpanAxis.ToDouble(model.OutPosition.Value);

            GraphPlot.InvalidatePlot();
        }

        private void TimeLineAxis_AxisChanged(object sender, AxisChangedEventArgs e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            var axis = sender as Axis;
            switch (e.ChangeType)
            {
                case AxisChangeTypes.Zoom:
                    // Recomputes the hidden fraction from the visible width. For example, a 15 s
                    // view of 60 s gives 0.75. Setting Value re-enters GraphZoom_OnValueChanged,
                    // which zooms to the same width around the same centre. Pan leaves the width
                    // unchanged, so the zoom value is not touched.
                    GraphZoom.Value = 1.0 - (axis.ActualMaximum - axis.ActualMinimum) / (axis.AbsoluteMaximum - axis.AbsoluteMinimum);
                    break;
                case AxisChangeTypes.Pan:
                    break;
                case AxisChangeTypes.Reset:
                    GraphZoom.Value = 0.0;
                    break;
            }
        }

        private async void HandleGraphClick(IPlotView view, OxyMouseDownEventArgs args)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            // Double clicks are ignored; only a single click seeks.
            if (args.ClickCount != 1)
            {
                return;
            }

            args.Handled = true;
            // The pixel X is mapped to an axis value and then converted to a TimeSpan.
            var t = TimeSpanAxis.ToTimeSpan(TimeLineAxis.InternalAxis.InverseTransform(args.Position.X));
            await ViewModel.RequestSeek(t);
        }

        private void PanLeft_OnClick(object sender, RoutedEventArgs e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            // Pans by a tenth of the plot width in screen pixels; PanRight uses the negated amount
            // to move the other way.
            TimeLineAxis.InternalAxis.Pan(GraphPlot.ActualModel.PlotArea.Width * 0.1);
            GraphPlot.InvalidatePlot();
        }

        private void PanRight_OnClick(object sender, RoutedEventArgs e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            TimeLineAxis.InternalAxis.Pan(GraphPlot.ActualModel.PlotArea.Width * -0.1);
            GraphPlot.InvalidatePlot();
        }

        private void ZoomIn_OnClick(object sender, RoutedEventArgs e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            // Steps by 0.1, clamped to the slider range; the change reaches the axis through
            // GraphZoom_OnValueChanged.
            GraphZoom.SetValue(System.Windows.Controls.Slider.ValueProperty, Math.Min(GraphZoom.Value + 0.1, GraphZoom.Maximum));
        }

        private void ZoomOut_OnClick(object sender, RoutedEventArgs e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            GraphZoom.SetValue(System.Windows.Controls.Slider.ValueProperty, Math.Max(GraphZoom.Value - 0.1, GraphZoom.Minimum));
        }

        private void GraphZoom_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (GraphPlot.Visibility != Visibility.Visible)
            {
                return;
            }
            var axis = TimeLineAxis.InternalAxis;
            // Zooming keeps the current centre, and the width is the full range times (1 - value)
            // but no less than MinimumRange. For example, a 60 s range at value 0.5 with a 20 s
            // centre gives a 30 s width, showing 5 s to 35 s.
            var c = (axis.ActualMinimum + axis.ActualMaximum) / 2;
            var w = Math.Max(
                (axis.AbsoluteMaximum - axis.AbsoluteMinimum) * (1.0 - e.NewValue),
                axis.MinimumRange);
            axis.Zoom(c - w / 2, c + w / 2);
            GraphPlot.InvalidatePlot();
        }

        /// <summary>
        /// Matches any character that is not a digit.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _invalidNumericPattern =
            new System.Text.RegularExpressions.Regex(@"\D");

        private void ComboBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = e.OriginalSource as System.Windows.Controls.TextBox;

            // Typed input is rejected when it contains a non-digit or when the text already has 5
            // or more characters. For example, "1234" accepts a fifth digit, but "12345" accepts
            // nothing more. The selection is not taken into account.
            e.Handled = tb.Text.Length > 4 || _invalidNumericPattern.IsMatch(e.Text);
        }

        private void ComboBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                case Key.Delete:
                    var tb = e.OriginalSource as System.Windows.Controls.TextBox;
                    // Back and Delete are blocked when the text left after removing the selection
                    // would be under 4 characters. For example, "1000" can shrink to "100", but
                    // "100" cannot shrink further, so these keys never leave fewer than 3
                    // characters.
                    e.Handled = (tb.Text.Length - tb.SelectionLength) < 4;
                    break;
            }
        }
    }
}
