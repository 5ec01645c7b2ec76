/*
 * Drives a video edit screen: a Dx9RenderSession plays one or more movie files into a WPF
 * D3DImage, and reactive properties and commands expose playback, seeking, volume, in/out
 * trimming, overlay dialogs, project saving and MP4 export to the view. Initialize must run first
 * to build the session and wire its events. OpenSession then loads the project's files, and the
 * session's callbacks feed clock state, capabilities and position back into BehaviorSubjects that
 * the bindings read. Seeks run one at a time under a one-slot semaphore with a single-depth queue,
 * and each seek step waits on one of three async reset events that the session callbacks set.
 * Pause is done as scrub mode, a started session at playback rate 0, and export runs an
 * Mp4WriterSession on a worker thread that composites the overlay onto every decoded frame through
 * the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Media;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Properties;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Settings;
using Lanvalor.SS2_Win.ViewModels.Dialogs;
using Lanvalor.SS2_Win.Views;
using Lanvalor.SS2_Win.Views.Dialogs;
using Lanvalor.SS2_Win.Views.Overlays;
using MahApps.Metro.Controls.Dialogs;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Transitions;
using Microsoft.Win32;
using Nito.AsyncEx;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// Owns the render session and everything bound to it; disposing it unloads the movie and then
    /// disposes the session together with its event subscriptions.
    /// </summary>
    public class MovieEditViewModel : DisposableBase, ILogEnabled
    {
        /// <summary>
        /// Upper bound on how long OnSurfaceUpdated waits to lock the D3DImage for one frame; a
        /// frame whose lock isn't taken within 50 ms is not marked dirty.
        /// </summary>
        private static readonly Duration _surfaceUpdateTimeout = new Duration(TimeSpan.FromMilliseconds(50));

        /// <summary>
        /// Target image that receives the session's Direct3D surface; set in Initialize and used
        /// only by the surface handlers on the dispatcher.
        /// </summary>
        private D3DImage _d3dImage;
        /// <summary>
        /// Null until Initialize succeeds and again after Terminate, which makes IsInitialized and
        /// IsLoaded read false; most handlers check IsLoaded before touching it.
        /// </summary>
        private Dx9RenderSession _session;
        /// <summary>
        /// Holds the session and all its event subscriptions, so clearing it disposes both
        /// together; Terminate and a failed Initialize tear the session down this way.
        /// </summary>
        private readonly CompositeDisposable _sessionDisposables;
        /// <summary>
        /// Highest position RequestSeek accepts: total duration minus 500000 ticks (50 ms), floored
        /// at zero. It stays zero until a movie opens, so any earlier seek clamps to zero.
        /// </summary>
        private TimeSpan _terminalSeekLimit;
        /// <summary>
        /// Start position of each file segment, filled in segment order by OpenSession and emptied
        /// by CloseSession.
        /// </summary>
        private readonly List<TimeSpan> _segmentPositions;
        /// <summary>
        /// Seek target that arrived while another seek held the semaphore; the running RequestSeek
        /// loop drains it after each step.
        /// </summary>
        private readonly SingleDepthQueue<TimeSpan> _nextSeekPosition;
        /// <summary>
        /// Ensures each load reports OpenSucceeded or OpenFailed from OnSessionReady at most once;
        /// only OpenSession clears it.
        /// </summary>
        private bool _openResultNotified;

        /// <summary>
        /// Set by OnSessionReady on success or failure, by OnSessionEnded and by CloseSession;
        /// ProcessCrossSegmentScrub resets and awaits it while the session switches segments. All
        /// three events start set so a wait with no pending operation returns at once.
        /// </summary>
        private readonly AsyncManualResetEvent _sessionReadyEvent;
        /// <summary>
        /// Reset by ProcessSeek and ProcessScrub before seeking and set by OnSessionStarted, so a
        /// playback seek finishes only after the session has started again.
        /// </summary>
        private readonly AsyncManualResetEvent _sessionStartedEvent;
        /// <summary>
        /// Reset before each scrub seek and set by OnScrubCompleted, by the 500 ms fallback in
        /// OnSessionStarted, and by CloseSession and OnSessionEnded so no waiter is left blocked.
        /// </summary>
        private readonly AsyncManualResetEvent _scrubCompletedEvent;
        /// <summary>
        /// Count of one: admits a single RequestSeek run at a time, taken with a zero timeout so a
        /// second caller queues its target instead of blocking.
        /// </summary>
        private readonly SemaphoreSlim _seekProcessingSemaphore;

        /// <summary>
        /// Localized error texts for the view to show; raised by initialization, project save and
        /// export failures.
        /// </summary>
        private readonly Subject<string> _errorRaised;
        private readonly Subject<MovieEditViewModel> _openSucceeded;
        private readonly Subject<string> _openFailed;
        private readonly Subject<MovieEditViewModel> _movieEnded;
        private readonly Subject<MovieEditViewModel> _graphInitialized;
        private readonly Subject<MovieEditViewModel> _graphUpdated;
        /// <summary>
        /// Mirror of the session clock, pushed from the session callbacks through UpdateClockState;
        /// it feeds IsPositionAdvancing.
        /// </summary>
        private readonly BehaviorSubject<ClockState> _clockState;
        /// <summary>
        /// Position source shared with OverlayDataViewModel; updated on session ready, after each
        /// seek, on close and at the end of the movie.
        /// </summary>
        private readonly BehaviorSubject<TimeSpan> _currentPosition;
        private readonly BehaviorSubject<TimeSpan> _totalDuration;
        private readonly BehaviorSubject<double> _videoRotation;
        /// <summary>
        /// Latest capability flags reported by the session; None while nothing is loaded, which
        /// turns CanStart, CanPause and CanSeek off.
        /// </summary>
        private readonly BehaviorSubject<SessionCapabilities> _sessionCapabilities;
        /// <summary>
        /// False while RequestSeek is running; it gates Start, Pause and StartOrPause and drives
        /// IsSeekBusy. OnSessionReady republishes true after each load.
        /// </summary>
        private readonly BehaviorSubject<bool> _isSeekAvailable;

        public IObservable<string> ErrorRaised { get { return _errorRaised; } }
        public IObservable<MovieEditViewModel> OpenSucceeded { get { return _openSucceeded; } }
        public IObservable<MovieEditViewModel> MovieEnded { get { return _movieEnded; } }
        public IObservable<string> OpenFailed { get { return _openFailed; } }
        public IObservable<MovieEditViewModel> GraphInitialized { get { return _graphInitialized; } }
        public IObservable<MovieEditViewModel> GraphUpdated { get { return _graphUpdated; } }
        /// <summary>
        /// Both read through to the session and are false while it is null.
        /// </summary>
        public bool IsInitialized { get { return _session?.IsInitialized ?? false; } }
        public bool IsLoaded { get { return _session?.IsLoaded ?? false; } }
        public ClockState ClockState { get { return _clockState.Value; } }
        public IReadOnlyList<TimeSpan> SegmentPositions { get { return _segmentPositions; } }
        public OverlayDataViewModel OverlayData { get; }
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        public bool SkipTutorial { get; set; }
        public bool AutoPlayStart { get; set; }
        public int ShortJumpSeconds { get; set; }
        public string ExportFolder { get; set; }
        public bool DisableGpuEncode { get; set; }
        public ReadOnlyReactiveProperty<TimeSpan> TotalDuration { get; }
        public ReadOnlyReactiveProperty<double> VideoRotation { get; }
        public ReadOnlyReactiveProperty<bool> CanStart { get; }
        public ReadOnlyReactiveProperty<bool> CanPause { get; }
        public ReadOnlyReactiveProperty<bool> CanSeek { get; }
        public ReadOnlyReactiveProperty<bool> IsSeekBusy { get; }
        public ReadOnlyReactiveProperty<bool> IsPositionAdvancing { get; }
        public ReadOnlyReactiveProperty<TimeSpan> CurrentPosition { get { return OverlayData.CurrentPosition; } }
        public ReactiveProperty<TimeSpan> InPosition { get { return OverlayData.InPosition; } }
        public ReactiveProperty<TimeSpan> OutPosition { get { return OverlayData.OutPosition; } }
        public ReactiveProperty<bool> NoAudio { get; }
        public ReactiveProperty<double> AudioVolume { get; }
        public ReactiveProperty<bool> IsAudioMuted { get; }
        public ReactiveProperty<int> ExportBitRate { get; }
        public AsyncReactiveCommand GoHomeCommand { get;  }
        public AsyncReactiveCommand GoPreviousCommand { get; }
        public AsyncReactiveCommand CalibrationCommand { get; }
        public AsyncReactiveCommand SensorOptionCommand { get; }
        public AsyncReactiveCommand SetTitleCommand { get; }
        public AsyncReactiveCommand StartCommand { get; }
        public ReactiveCommand PauseCommand { get; }
        public AsyncReactiveCommand StartOrPauseCommand { get; }
        public ReactiveCommand VolumeUpCommand { get; }
        public ReactiveCommand VolumeDownCommand { get; }
        public ReactiveCommand VolumeMuteCommand { get; }
        public ReactiveCommand<double> SetInPositionCommand { get; }
        public ReactiveCommand<double> SetOutPositionCommand { get; }
        public AsyncReactiveCommand<TimeSpan> SeekCommand { get; }
        public AsyncReactiveCommand SeekToBeginCommand { get; }
        public AsyncReactiveCommand SeekToEndCommand { get; }
        public AsyncReactiveCommand<double> JumpForwardCommand { get; }
        public AsyncReactiveCommand<double> JumpBackwardCommand { get; }
        public AsyncReactiveCommand SaveProjectCommand { get; }
        public AsyncReactiveCommand ExportCommand { get; }

        /// <summary>
        /// Builds every subject, property and command up front; no session exists until Initialize,
        /// so the handlers bound here check for a null or unloaded session themselves.
        /// </summary>
        public MovieEditViewModel()
        {
            _d3dImage = null;
            _session = null;
            _sessionDisposables = new CompositeDisposable().AttachTo(this);
            AutoPlayStart = false;
            _terminalSeekLimit = TimeSpan.Zero;
            _segmentPositions = new List<TimeSpan>();
            _nextSeekPosition = new SingleDepthQueue<TimeSpan>();
            _openResultNotified = false;

            _sessionReadyEvent = new AsyncManualResetEvent(true);
            _sessionStartedEvent = new AsyncManualResetEvent(true);
            _scrubCompletedEvent = new AsyncManualResetEvent(true);
            _seekProcessingSemaphore = new SemaphoreSlim(1, 1);

            _errorRaised = new Subject<string>().AttachTo(this);
            _openSucceeded = new Subject<MovieEditViewModel>().AttachTo(this);
            _openFailed = new Subject<string>().AttachTo(this);
            _movieEnded = new Subject<MovieEditViewModel>().AttachTo(this);
            _graphInitialized = new Subject<MovieEditViewModel>().AttachTo(this);
            _graphUpdated = new Subject<MovieEditViewModel>().AttachTo(this);
            _clockState = new BehaviorSubject<ClockState>(ClockState.Stopped).AttachTo(this);
            _currentPosition = new BehaviorSubject<TimeSpan>(TimeSpan.Zero).AttachTo(this);
            _videoRotation = new BehaviorSubject<double>(0).AttachTo(this);
            _totalDuration = new BehaviorSubject<TimeSpan>(TimeSpan.Zero).AttachTo(this);
            _sessionCapabilities = new BehaviorSubject<SessionCapabilities>(SessionCapabilities.None).AttachTo(this);
            _isSeekAvailable = new BehaviorSubject<bool>(true);

            // The overlay shares _currentPosition, so every position published here also moves the
            // overlay's time and the CurrentPosition property.
            this.OverlayData = new OverlayDataViewModel(_currentPosition).AttachTo(this);
            this.ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            this.ExportFolder = string.Empty;
            this.DisableGpuEncode = false;
            this.ShortJumpSeconds = 1;
            this.TotalDuration = _totalDuration.ToReadOnlyReactiveProperty().AttachTo(this);
            this.VideoRotation = _videoRotation.ToReadOnlyReactiveProperty().AttachTo(this);
            // Each flag tests one bit of the capability mask; a mask with only Start set gives
            // CanStart true and CanPause and CanSeek false.
            this.CanStart = _sessionCapabilities.Select(caps => (caps & SessionCapabilities.Start) != 0).ToReadOnlyReactiveProperty().AttachTo(this);
            this.CanPause = _sessionCapabilities.Select(caps => (caps & SessionCapabilities.Pause) != 0).ToReadOnlyReactiveProperty().AttachTo(this);
            this.CanSeek = _sessionCapabilities.Select(caps => (caps & SessionCapabilities.Scrub) != 0).ToReadOnlyReactiveProperty().AttachTo(this);
            this.IsSeekBusy = _isSeekAvailable.Select(b => !b).ToReadOnlyReactiveProperty().AttachTo(this);
            // True only while the clock runs at normal rate: scrub mode, where the session is
            // started at rate zero, can report Running too, so IsScrubbing excludes it. The lambda
            // reads IsScrubbing only when the clock state emits.
            this.IsPositionAdvancing = _clockState.Select(s => (s == ClockState.Running && !(_session?.IsScrubbing == true))).ToReadOnlyReactiveProperty().AttachTo(this);
            this.NoAudio = new ReactiveProperty<bool>().AttachTo(this);
            this.AudioVolume = new ReactiveProperty<double>(1).AttachTo(this);
            // The subscription fires at once with the initial 1, but OnAudioVolumeChanged ignores
            // it while no session exists; OnSessionReady applies the volume after each load.
            this.AudioVolume.Subscribe(v => OnAudioVolumeChanged((float)v)).AttachTo(this);
            this.IsAudioMuted = new ReactiveProperty<bool>().AttachTo(this);
            this.IsAudioMuted.Subscribe(OnIsAudioMutedChanged).AttachTo(this);
            // Default export bit rate, multiplied by 1024 in Export; 8000 becomes a VideoBitRate
            // of 8,192,000.
            this.ExportBitRate = new ReactiveProperty<int>(8000).AttachTo(this);
            this.GoHomeCommand = new AsyncReactiveCommand().AttachTo(this);
            this.GoHomeCommand.Subscribe(owner => OnGoHomeCommand(owner as SlideViewBase)).AttachTo(this);
            this.GoPreviousCommand = new AsyncReactiveCommand().AttachTo(this);
            this.GoPreviousCommand.Subscribe(owner => OnGoPreviousCommand(owner as SlideViewBase)).AttachTo(this);
            this.CalibrationCommand = new AsyncReactiveCommand().AttachTo(this);
            this.CalibrationCommand.Subscribe(_ => OnCalibrationCommand()).AttachTo(this);
            this.SensorOptionCommand = new AsyncReactiveCommand().AttachTo(this);
            this.SensorOptionCommand.Subscribe(_ => OnSensorOptionCommand()).AttachTo(this);
            this.SetTitleCommand = new AsyncReactiveCommand().AttachTo(this);
            this.SetTitleCommand.Subscribe(_ => OnSetTitleCommand()).AttachTo(this);
            // Start needs both no seek in progress and the session's Start capability; the
            // combined flag is observed on the UI dispatcher so CanExecute changes arrive on the
            // thread that owns the bindings.
            this.StartCommand = new IObservable<bool>[]
                {
                    _isSeekAvailable,
                    CanStart,
                }
                .CombineLatestValuesAreAllTrue()
                .ObserveOnUIDispatcher()
                .ToAsyncReactiveCommand()
                .AttachTo(this);
            this.StartCommand.Subscribe(_ => OnStartCommand()).AttachTo(this);
            // Pause uses the same gate with the Pause capability, without moving to the
            // dispatcher.
            this.PauseCommand = new IObservable<bool>[]
                {
                    _isSeekAvailable,
                    CanPause,
                }
                .CombineLatestValuesAreAllTrue()
                .ToReactiveCommand()
                .AttachTo(this);
            this.PauseCommand.Subscribe(_ => OnPauseCommand()).AttachTo(this);
            // Toggle for a single key or button: enabled whenever no seek is running, it checks
            // the Start and Pause gates itself when executed.
            this.StartOrPauseCommand = _isSeekAvailable.ObserveOnUIDispatcher()
                .ToAsyncReactiveCommand()
                .AttachTo(this);
            this.StartOrPauseCommand.Subscribe(async _ =>
            {
                // Pauses only while the position really advances, so a session sitting in scrub
                // mode at rate zero takes the start branch and resumes.
                if (this.IsPositionAdvancing.Value && this.PauseCommand.CanExecute())
                {
                    this.OnPauseCommand();
                }
                else if (this.StartCommand.CanExecute())
                {
                    await this.OnStartCommand();
                }
            })
            .AttachTo(this);
            this.VolumeUpCommand = new ReactiveCommand().AttachTo(this);
            this.VolumeUpCommand.Subscribe(_ =>
                {
                    // Volume steps up by 0.1 and stops at 1.0, e.g. 0.95 becomes 1.0; the change
                    // reaches the session through the AudioVolume subscription.
                    this.AudioVolume.Value = Math.Min(this.AudioVolume.Value + 0.1, 1.0);
                })
                .AttachTo(this);
            this.VolumeDownCommand = new ReactiveCommand().AttachTo(this);
            this.VolumeDownCommand.Subscribe(_ =>
                {
                    // Steps down by 0.1 and stops at 0.0, e.g. 0.05 becomes 0.0.
                    this.AudioVolume.Value = Math.Max(this.AudioVolume.Value - 0.1, 0.0);
                })
                .AttachTo(this);
            this.VolumeMuteCommand = new ReactiveCommand().AttachTo(this);
            this.VolumeMuteCommand.Subscribe(_ =>
                {
                    this.IsAudioMuted.Value = !this.IsAudioMuted.Value;
                })
                .AttachTo(this);
            // In can be set only while the current position lies before Out; the parameter is a
            // tick count passed as double and turned back into a TimeSpan below. CanExecute is
            // re-evaluated only when the position changes, not when Out moves.
            this.SetInPositionCommand = _currentPosition
                .Select(p => p < OutPosition.Value)
                .ToReactiveCommand<double>()
                .AttachTo(this);
            this.SetInPositionCommand.Subscribe(pos => this.OnSetInPositionCommand(new TimeSpan((long)pos))).AttachTo(this);
            // Mirror rule for Out: enabled while the current position lies after In.
            this.SetOutPositionCommand = _currentPosition
                .Select(p => p > InPosition.Value)
                .ToReactiveCommand<double>()
                .AttachTo(this);
            this.SetOutPositionCommand.Subscribe(pos => this.OnSetOutPositionCommand(new TimeSpan((long)pos))).AttachTo(this);
            this.SeekCommand = new AsyncReactiveCommand<TimeSpan>().AttachTo(this);
            this.SeekCommand.Subscribe(RequestSeek).AttachTo(this);
            this.SeekToBeginCommand = new AsyncReactiveCommand().AttachTo(this);
            // Two-step jump: from anywhere before In plus 100 ms it goes to zero, otherwise to In.
            // With In at 10 s, a position of 10.05 s seeks to 0 and a position of 30 s seeks to 10
            // s.
            this.SeekToBeginCommand.Subscribe(_ => RequestSeek(_currentPosition.Value < InPosition.Value.Add(TimeSpan.FromMilliseconds(100)) ? TimeSpan.Zero : InPosition.Value)).AttachTo(this);
            this.SeekToEndCommand = new AsyncReactiveCommand().AttachTo(this);
            // End counterpart: from later than 100 ms before Out it goes to the total duration,
            // otherwise to Out; RequestSeek then clamps the duration to _terminalSeekLimit.
            this.SeekToEndCommand.Subscribe(_ => RequestSeek(_currentPosition.Value > OutPosition.Value.Subtract(TimeSpan.FromMilliseconds(100)) ? this.TotalDuration.Value : OutPosition.Value)).AttachTo(this);
            this.JumpForwardCommand = new AsyncReactiveCommand<double>().AttachTo(this);
            // The parameter is the current position in ticks, and ShortJumpSeconds (1 by default)
            // is added; 5e7 ticks (5 s) seeks to 6 s. RequestSeek clamps results past the end.
            this.JumpForwardCommand.Subscribe(pos => RequestSeek(new TimeSpan((long)pos).Add(TimeSpan.FromSeconds(ShortJumpSeconds))))
                .AttachTo(this);
            this.JumpBackwardCommand = new AsyncReactiveCommand<double>().AttachTo(this);
            // Backward jump subtracts the same step; a result below zero clamps to zero in
            // RequestSeek.
            this.JumpBackwardCommand.Subscribe(pos => RequestSeek(new TimeSpan((long)pos).Subtract(TimeSpan.FromSeconds(ShortJumpSeconds))))
                .AttachTo(this);
            this.SaveProjectCommand = new AsyncReactiveCommand().AttachTo(this);
            this.SaveProjectCommand.Subscribe(owner => OnSaveProjectCommand(owner as SlideViewBase)).AttachTo(this);
            this.ExportCommand = new AsyncReactiveCommand().AttachTo(this);
            this.ExportCommand.Subscribe(owner => OnExportCommand(owner as SlideViewBase)).AttachTo(this);
        }

        /// <summary>
        /// Unloads first, while the session still exists, then disposes it; after Terminate
        /// IsLoaded is false and CloseSession would skip the unload.
        /// </summary>
        protected override void DisposeManaged()
        {
            LogUtil.TraceMethodEnter(this);
            CloseSession();
            Terminate();
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Disposes the current session and its event subscriptions through _sessionDisposables and
        /// drops the reference; the composite itself stays usable for the next Initialize.
        /// </summary>
        public void Terminate()
        {
            _sessionDisposables.Clear();
            _session = null;
        }

        /// <summary>
        /// Creates a fresh render session bound to the window handle and image, disposing any
        /// previous one first. It must precede OpenSession, which returns early while IsInitialized
        /// is false.
        /// </summary>
        public void Initialize(IntPtr handle, D3DImage img)
        {
            LogUtil.TraceMethodEnter(this);
            _d3dImage = img;
            Terminate();
            // Once no audio renderer is found NoAudio stays true, and later calls skip the probe.
            if (!NoAudio.Value && !MediaFoundation.CheckAudioRendererPresence())
            {
                LogUtil.LogWarning(this, "No Audio Devices found.");
                NoAudio.Value = true;
            }
            // Added to the composite first, so a failed Initialize or a later Terminate disposes
            // it together with its handlers.
            var session = new Dx9RenderSession().AddTo(_sessionDisposables);

            // All events except the two surface ones are handled on whatever thread the session
            // raises them; their handlers log, push to subjects or set the reset events.
            Observable.FromEventPattern<EventHandler<SessionReadyEventArgs>, SessionReadyEventArgs>(h => h.Invoke, h => session.SessionReady += h, h => session.SessionReady -= h)
                .Subscribe(ev => OnSessionReady(ev.EventArgs.IsStatusSuccess, ev.EventArgs.OldSegmentIndex, ev.EventArgs.NewSegmentIndex)).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SessionClosed += h, h => session.SessionClosed -= h)
                .Subscribe(_ => OnSessionClosed()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SessionStarted += h, h => session.SessionStarted -= h)
                .Subscribe(_ => OnSessionStarted()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SessionPaused += h, h => session.SessionPaused -= h)
                .Subscribe(_ => OnSessionPaused()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SessionStopped += h, h => session.SessionStopped -= h)
                .Subscribe(_ => OnSessionStopped()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SessionEnded += h, h => session.SessionEnded -= h)
                .Subscribe(_ => OnSessionEnded()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.ScrubCompleted += h, h => session.ScrubCompleted -= h)
                .Subscribe(_ => OnScrubCompleted()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaEventEventArgs>, MediaEventEventArgs>(h => h.Invoke, h => session.SinkSwitched += h, h => session.SinkSwitched -= h)
                .Subscribe(_ => OnSinkSwitched()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<MediaErrorEventArgs>, MediaErrorEventArgs>(h => h.Invoke, h => session.MediaError += h, h => session.MediaError -= h)
                .Subscribe(ev => OnMediaError(ev.EventArgs.EventType, ev.EventArgs.Result)).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<CapabilitiesChangedEventArgs>, CapabilitiesChangedEventArgs>(h => h.Invoke, h => session.CapabilitiesChanged += h, h => session.CapabilitiesChanged -= h)
                .Subscribe(ev => OnCapabilitiesChanged(ev.EventArgs.NewCaps, ev.EventArgs.Delta)).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler<RateChangedEventArgs>, RateChangedEventArgs>(h => h.Invoke, h => session.RateChanged += h, h => session.RateChanged -= h)
                .Subscribe(ev => OnRateChanged(ev.EventArgs.Rate)).AddTo(_sessionDisposables);
            // Surface events touch the D3DImage, so they are marshalled to the dispatcher of the
            // thread that calls Initialize.
            Observable.FromEventPattern<EventHandler, EventArgs>(h => h.Invoke, h => session.SurfaceCreated += h, h => session.SurfaceCreated -= h)
                .ObserveOnDispatcher().Subscribe(_ => OnSurfaceCreated()).AddTo(_sessionDisposables);
            Observable.FromEventPattern<EventHandler, EventArgs>(h => h.Invoke, h => session.SurfaceUpdated += h, h => session.SurfaceUpdated -= h)
                .ObserveOnDispatcher().Subscribe(_ => OnSurfaceUpdated()).AddTo(_sessionDisposables);

            try
            {
                session.NoAudio = NoAudio.Value;
                session.Initialize(handle);
                // Assigned only after Initialize succeeds, so a failed Initialize leaves
                // IsInitialized false.
                _session = session;
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Failed to initialize video.");
                _errorRaised.OnNext(Resources.MovieEdit_InitializeError);
                // Disposes the half-built session and unhooks every handler registered above.
                _sessionDisposables.Clear();
            }
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Unloads the current movie and returns the view model to its empty state; with nothing
        /// loaded only the reset steps run.
        /// </summary>
        public void CloseSession()
        {
            LogUtil.TraceMethodEnter(this);
            _nextSeekPosition.Clear();
            // A null payload tells GraphInitialized subscribers there is no movie.
            _graphInitialized.OnNext(null);
            if (IsLoaded)
            {
                LogUtil.LogDebug(this, "Set SessionStartedEvent");
                // Setting all three events before Unload releases any seek step still waiting on
                // the session, so RequestSeek's worker can finish.
                _sessionStartedEvent.Set();
                LogUtil.LogDebug(this, "Set ScrubCompletedEvent");
                _scrubCompletedEvent.Set();
                LogUtil.LogDebug(this, "Set SessionReadyEvent");
                _sessionReadyEvent.Set();
                // Gives the released seek steps a short time to return before the session is
                // unloaded.
                System.Threading.Thread.Sleep(100);
                _session.Unload();
            }
            _currentPosition.OnNext(TimeSpan.Zero);
            // Clearing capabilities disables CanStart, CanPause and CanSeek, which also ends
            // RequestSeek's loop at its next check.
            _sessionCapabilities.OnNext(SessionCapabilities.None);
            _segmentPositions.Clear();
            LogUtil.LogDebug(this, "Set SessionStartedEvent");
            // Set again in both paths so that, whether a movie was loaded or not, every event ends
            // in the set state.
            _sessionStartedEvent.Set();
            LogUtil.LogDebug(this, "Set ScrubCompletedEvent");
            _scrubCompletedEvent.Set();
            LogUtil.LogDebug(this, "Set SessionReadyEvent");
            _sessionReadyEvent.Set();
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Closes any previous movie, loads the project's files into the initialized session and
        /// prepares the editing state: duration, rotation, overlay toggles, in/out points, segment
        /// starts and the seek limit. Success is reported later by OnSessionReady; here only an
        /// exception from Load or the setup raises OpenFailed.
        /// </summary>
        public void OpenSession()
        {
            if (!this.IsInitialized)
            {
                return;
            }
            LogUtil.TraceMethodEnter(this);

            CloseSession();

            // Both the project and at least one source item are required; the item supplies the
            // logged media details and the rotation.
            var proj = ParentViewModel.Value?.Project;
            var item = ParentViewModel.Value?.Source.FirstOrDefault();
            if (proj == null || item == null)
            {
                return;
            }

            var fileNames = proj.Movie.FileNames;
            try
            {
                // Cleared before Load so the first OnSessionReady of this load reports its result.
                _openResultNotified = false;
                _session.Load(fileNames);
                LogUtil.LogInformation(this, "Open succeeded. FileNames={FileNames} ItemLocalDate={ItemLocalDate} Duration={Duration}", fileNames, item.ItemLocalDate, _session.TotalDuration);
                LogUtil.LogInformation(this, "Video: Size={Width}x{Height} {FrameRate:F3}fps", item.MediaInfo.Width, item.MediaInfo.Height, (float)item.MediaInfo.FrameRate.Value);
                LogUtil.LogInformation(this, "       AspectRatio={Numerator}:{Denominator} Rotation={Rotation}", item.MediaInfo.PixelAspectRatio.Numerator, item.MediaInfo.PixelAspectRatio.Denominator, item.MediaInfo.VideoRotation);
                LogUtil.LogInformation(this, "Audio: BitRate={BitRate:F0}Kbps SampleRate={SampleRate:G}KHz {NumChannels}ch", item.MediaInfo.AudioBitrate / 1000.0f , item.MediaInfo.SamplesPerSecond / 1000.0f, item.MediaInfo.NumChannels);
                _totalDuration.OnNext(_session.TotalDuration);
                _videoRotation.OnNext(item.MediaInfo.VideoRotation);

                // Overlays for data the project lacks are switched off: without GPS data the GPS
                // and speed panels, without sensor data every sensor panel.
                if (!this.ParentViewModel.Value.SensorData.Gps.HasData)
                {
                    this.OverlayData.IsGpsEnabled.Value = false;
                    this.OverlayData.IsSpeedEnabled.Value = false;
                }
                if (!this.ParentViewModel.Value.SensorData.HasData)
                {
                    this.OverlayData.IsAccelerationEnabled.Value = false;
                    this.OverlayData.IsGlevelEnabled.Value = false;
                    this.OverlayData.IsGyroEnabled.Value = false;
                    this.OverlayData.IsMagnetCounterEnabled.Value = false;
                    this.OverlayData.IsMagnetSwitchEnabled.Value = false;
                    this.OverlayData.IsRotationEnabled.Value = false;
                    this.OverlayData.IsTemperatureEnabled.Value = false;
                    this.OverlayData.IsPressureEnabled.Value = false;
                }

                // Stored positions are ticks, and zero or less means unset, falling back to the
                // start for In and the full duration for Out; a 60 s movie with both stored as 0
                // gets 0 s to 60 s.
                OverlayData.InPosition.Value = proj.Edit.InPosition > 0 ? TimeSpan.FromTicks(proj.Edit.InPosition) : TimeSpan.Zero;
                OverlayData.OutPosition.Value = proj.Edit.OutPosition > 0 ? TimeSpan.FromTicks(proj.Edit.OutPosition) : _session.TotalDuration;

                // Segment starts are read once per load and kept for the view in SegmentPositions.
                for (int i = 0; i < _session.SegmentCount; i++)
                {
                    _segmentPositions.Add(_session.GetSegmentPosition(i));
                }
                // 500000 ticks is 50 ms: a 60 s movie gets a limit of 59.95 s, and a movie shorter
                // than 50 ms a limit of zero.
                _terminalSeekLimit = _session.TotalDuration.Subtract(TimeSpan.FromTicks(500000));
                if (_terminalSeekLimit < TimeSpan.Zero)
                {
                    _terminalSeekLimit = TimeSpan.Zero;
                }
                // Drops any seek queued against the previous movie, then tells listeners the new
                // graph is ready.
                _nextSeekPosition.Clear();
                _graphInitialized.OnNext(this);
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Open failed. FileNames={FileNames}", fileNames);
                _openFailed.OnNext(Resources.MovieEdit_LoadError);
            }
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Reloads the same files into an already loaded session without closing it, so in/out
        /// points, segment list, seek limit and overlay toggles keep their values and
        /// _openResultNotified is not cleared. With nothing loaded it falls back to a full
        /// OpenSession.
        /// </summary>
        public void ReopenSession()
        {
            if (!IsLoaded)
            {
                OpenSession();
                return;
            }

            var proj = ParentViewModel.Value?.Project;
            if (proj == null)
            {
                return;
            }

            var fileNames = proj.Movie.FileNames;
            try
            {
                _session.Load(fileNames);
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Reopen failed. FileNames={FileNames}", fileNames);
                _openFailed.OnNext(Resources.MovieEdit_LoadError);
            }
        }

        /// <summary>
        /// Leaves for the first slide only after the user confirms the discard prompt.
        /// </summary>
        private async Task OnGoHomeCommand(SlideViewBase owner)
        {
            if (!await owner.ShowConfirmDialog(Resources.MovieEdit_ConfirmDiscard))
            {
                return;
            }
            SlideViewBase.JumpSlideCommand.Execute(0, owner);
        }

        /// <summary>
        /// Same confirmation, then moves back one slide through the transitioner.
        /// </summary>
        private async Task OnGoPreviousCommand(SlideViewBase owner)
        {
            if (!await owner.ShowConfirmDialog(Resources.MovieEdit_ConfirmDiscard))
            {
                return;
            }
            Transitioner.MovePreviousCommand.Execute(null, owner);
        }

        /// <summary>
        /// Pauses playback, opens the calibration dialog seeded from the overlay's sensor data and,
        /// only when the dialog returns true, writes the edited calibrations and offsets back.
        /// </summary>
        private async Task OnCalibrationCommand()
        {
            if (PauseCommand.CanExecute())
            {
                OnPauseCommand();
            }
            var sd = this.OverlayData.SensorData;
            using (var vm = new CalibrationViewModel())
            {
                vm.ParentViewModel.Value = this.ParentViewModel.Value;

                // Without sensor data the sensor tab is disabled and the dialog opens on tab 1
                // instead of 0.
                if (sd.HasData)
                {
                    vm.IsLog1Enabled.Value = true;
                    vm.DefaultTabIndex.Value = 0;
                    vm.NowPosition.Value = this._currentPosition.Value;
                    // One entry per sensor device in index order; the write-back below relies on
                    // the list keeping that order.
                    for (int i = 0; i < sd.GetDeviceNum(); i++)
                    {
                        vm.SensorDevices.Add(new CalibrationViewModel.SensorDeviceViewModel(sd.GetDeviceName(i), sd.GetCalibration(i), sd.GetStartTimeOffset(i).TotalSeconds));
                    }
                }
                else
                {
                    vm.IsLog1Enabled.Value = false;
                    vm.DefaultTabIndex.Value = 1;
                }

                if (sd.Gps.HasData)
                {
                    vm.IsGpsEnabled.Value = true;
                    vm.GpsOffsetSec.Value = sd.Gps.GetOffsettime().TotalSeconds;
                }
                else
                {
                    vm.IsGpsEnabled.Value = false;
                }

                // The video offset is offered only with two or more files and is read from the
                // drop time at index 1.
                if (this.ParentViewModel.Value.Project.Movie.FileNames.Length > 1)
                {
                    vm.IsVideoOffsetsEnabled.Value = true;
                    vm.VideoOffsetSec.Value = sd.GetVideoDropTime(1).TotalSeconds;
                }
                else
                {
                    vm.IsVideoOffsetsEnabled.Value = false;
                }

                var result = await DialogHost.Show(new CalibrationDialog { DataContext = vm }) as bool?;
                // A cancelled or dismissed dialog, false or null, leaves all sensor data
                // untouched.
                if (result != true)
                {
                    return;
                }

                for (int i = 0; i < vm.SensorDevices.Count; i++)
                {
                    sd.SetCalibration(i, vm.SensorDevices[i].CalibrationPosition.Value);
                    sd.SetStartTimeOffset(i, TimeSpan.FromSeconds(vm.SensorDevices[i].SensorOffsetSec.Value));
                }
                if (sd.Gps.HasData)
                {
                    sd.Gps.SetOffsettime(TimeSpan.FromSeconds(vm.GpsOffsetSec.Value));
                }
                // Written back on every confirmed dialog, whatever the file count.
                sd.SetVideoDropTime(TimeSpan.FromSeconds(vm.VideoOffsetSec.Value));
                this.OverlayData.UpdateSensorInOut();
            }
        }

        /// <summary>
        /// Round-trips the overlay's per-sensor visibility, labels and device choices plus the unit
        /// and peak-highlight settings of the sensor data through the options dialog; nothing
        /// changes unless the dialog returns true.
        /// </summary>
        private async Task OnSensorOptionCommand()
        {
            if (PauseCommand.CanExecute())
            {
                OnPauseCommand();
            }
            SensorDataManager sd = this.OverlayData.SensorData;
            using (var vm = new SensorOptionViewModel())
            {
                vm.ParentViewModel.Value = this.ParentViewModel.Value;
                for (int i = 0; i < sd.GetDeviceNum(); i++)
                {
                    vm.DeviceNames.Add(sd.GetDeviceName(i));
                }
                vm.IsPressureEnabled.Value = this.OverlayData.IsPressureEnabled.Value;
                vm.IsTemperatureEnabled.Value = this.OverlayData.IsTemperatureEnabled.Value;
                vm.IsRotationEnabled.Value = this.OverlayData.IsRotationEnabled.Value;
                vm.IsMagnetSwitchEnabled.Value = this.OverlayData.IsMagnetSwitchEnabled.Value;
                vm.IsMagnetCounterEnabled.Value = this.OverlayData.IsMagnetCounterEnabled.Value;
                vm.IsGyroEnabled.Value = this.OverlayData.IsGyroEnabled.Value;
                vm.IsAccelerationEnabled.Value = this.OverlayData.IsAccelerationEnabled.Value;
                vm.IsGlevelEnabled.Value = this.OverlayData.IsGlevelEnabled.Value;
                vm.IsGpsEnabled.Value = this.OverlayData.IsGpsEnabled.Value;
                vm.IsSpeedEnabled.Value = this.OverlayData.IsSpeedEnabled.Value;

                vm.PressureLabel.Value = this.OverlayData.PressureLabel.Value;
                vm.TemperatureLabel.Value = this.OverlayData.TemperatureLabel.Value;
                vm.RotationLabel.Value = this.OverlayData.RotationLabel.Value;
                vm.MagnetSwitchLabel.Value = this.OverlayData.MagnetSwitchLabel.Value;
                vm.MagnetCounterLabel.Value = this.OverlayData.MagnetCounterLabel.Value;
                vm.GyroLabel.Value = this.OverlayData.GyroLabel.Value;
                vm.AccelerationLabel.Value = this.OverlayData.AccelerationLabel.Value;
                vm.GlevelLabel.Value = this.OverlayData.GlevelLabel.Value;
                vm.AltitudeLabel.Value = this.OverlayData.AltitudeLabel.Value;
                vm.RouteLabel.Value = this.OverlayData.RouteLabel.Value;
                vm.SpeedLabel.Value = this.OverlayData.SpeedLabel.Value;

                vm.PressureDeviceIndex.Value = this.OverlayData.PressureDeviceIndex.Value;
                vm.TemperatureDeviceIndex.Value = this.OverlayData.TemperatureDeviceIndex.Value;
                vm.RotationDeviceIndex.Value = this.OverlayData.RotationDeviceIndex.Value;
                vm.MagnetSwitchDeviceIndex.Value = this.OverlayData.MagnetSwitchDeviceIndex.Value;
                vm.MagnetCounterDeviceIndex.Value = this.OverlayData.MagnetCounterDeviceIndex.Value;
                vm.GyroDeviceIndex.Value = this.OverlayData.GyroDeviceIndex.Value;
                vm.AccelerationDeviceIndex.Value = this.OverlayData.AccelerationDeviceIndex.Value;
                vm.GlevelDeviceIndex.Value = this.OverlayData.GlevelDeviceIndex.Value;

                // The dialog works with booleans that map to km/h versus mph and metres versus
                // feet, and they map back the same way on confirm.
                vm.IsSISpeedUnit.Value = sd.Gps.SpeedUnitMode == Gps.GpsModel.GPS_SPEED_UNIT.KIROMETER_HOUR;
                vm.IsSIAltitudeUnit.Value = sd.Gps.AltitudeUnitMode == Gps.GpsModel.GPS_ALTITUDE_UNIT.METER;
                vm.UseGyroPeakColor.Value = sd.UsePeakGyro;
                vm.UseAccelerationPeakColor.Value = sd.UsePeakAcceleration;
                vm.UseGlevelPeakColor.Value = sd.UsePeakGlevel;
                vm.UseSpeedPeakColor.Value = sd.Gps.UsePeakSpeed;
                vm.GyroPeakThreshold.Value = sd.PeakGyro_Threshold;
                vm.GlevelPeakThreshold.Value = sd.PeakGLevel_Threshold;
                vm.SpeedPeakThreshold.Value = sd.Gps.PeakSpeed_Threthold;
                vm.IsSpeedPeakThresholdAuto.Value = sd.Gps.PeakSpeed_AutoThrethold;

                var result = await DialogHost.Show(new SensorOptionDialog { DataContext = vm }) as bool?;
                if (result != true)
                {
                    return;
                }

                this.OverlayData.IsPressureEnabled.Value = vm.IsPressureEnabled.Value;
                this.OverlayData.IsTemperatureEnabled.Value = vm.IsTemperatureEnabled.Value;
                this.OverlayData.IsRotationEnabled.Value = vm.IsRotationEnabled.Value;
                this.OverlayData.IsMagnetSwitchEnabled.Value = vm.IsMagnetSwitchEnabled.Value;
                this.OverlayData.IsMagnetCounterEnabled.Value = vm.IsMagnetCounterEnabled.Value;
                this.OverlayData.IsGyroEnabled.Value = vm.IsGyroEnabled.Value;
                this.OverlayData.IsAccelerationEnabled.Value = vm.IsAccelerationEnabled.Value;
                this.OverlayData.IsGlevelEnabled.Value = vm.IsGlevelEnabled.Value;
                this.OverlayData.IsGpsEnabled.Value = vm.IsGpsEnabled.Value;
                this.OverlayData.IsSpeedEnabled.Value = vm.IsSpeedEnabled.Value;

                this.OverlayData.PressureLabel.Value = vm.PressureLabel.Value;
                this.OverlayData.TemperatureLabel.Value = vm.TemperatureLabel.Value;
                this.OverlayData.RotationLabel.Value = vm.RotationLabel.Value;
                this.OverlayData.MagnetSwitchLabel.Value = vm.MagnetSwitchLabel.Value;
                this.OverlayData.MagnetCounterLabel.Value = vm.MagnetCounterLabel.Value;
                this.OverlayData.GyroLabel.Value = vm.GyroLabel.Value;
                this.OverlayData.AccelerationLabel.Value = vm.AccelerationLabel.Value;
                this.OverlayData.GlevelLabel.Value = vm.GlevelLabel.Value;
                this.OverlayData.AltitudeLabel.Value = vm.AltitudeLabel.Value;
                this.OverlayData.RouteLabel.Value = vm.RouteLabel.Value;
                this.OverlayData.SpeedLabel.Value = vm.SpeedLabel.Value;

                this.OverlayData.PressureDeviceIndex.Value = vm.PressureDeviceIndex.Value;
                this.OverlayData.TemperatureDeviceIndex.Value = vm.TemperatureDeviceIndex.Value;
                this.OverlayData.RotationDeviceIndex.Value = vm.RotationDeviceIndex.Value;
                this.OverlayData.MagnetSwitchDeviceIndex.Value = vm.MagnetSwitchDeviceIndex.Value;
                this.OverlayData.MagnetCounterDeviceIndex.Value = vm.MagnetCounterDeviceIndex.Value;
                this.OverlayData.GyroDeviceIndex.Value = vm.GyroDeviceIndex.Value;
                this.OverlayData.AccelerationDeviceIndex.Value = vm.AccelerationDeviceIndex.Value;
                this.OverlayData.GlevelDeviceIndex.Value = vm.GlevelDeviceIndex.Value;
                sd.Gps.SpeedUnitMode = vm.IsSISpeedUnit.Value ? Gps.GpsModel.GPS_SPEED_UNIT.KIROMETER_HOUR : Gps.GpsModel.GPS_SPEED_UNIT.MILE_HOUR;
                sd.Gps.AltitudeUnitMode = vm.IsSIAltitudeUnit.Value ? Gps.GpsModel.GPS_ALTITUDE_UNIT.METER : Gps.GpsModel.GPS_ALTITUDE_UNIT.FEET;
                sd.UsePeakGyro = vm.UseGyroPeakColor.Value;
                sd.UsePeakAcceleration = vm.UseAccelerationPeakColor.Value;
                sd.UsePeakGlevel = vm.UseGlevelPeakColor.Value;
                sd.Gps.UsePeakSpeed = vm.UseSpeedPeakColor.Value;
                sd.PeakGyro_Threshold = vm.GyroPeakThreshold.Value;
                sd.PeakGLevel_Threshold = vm.GlevelPeakThreshold.Value;
                sd.Gps.PeakSpeed_Threthold = vm.SpeedPeakThreshold.Value;
                sd.Gps.PeakSpeed_AutoThrethold = vm.IsSpeedPeakThresholdAuto.Value;
                this.OverlayData.UpdateSensorInOut();
            }
        }

        /// <summary>
        /// Edits the title text and its font through EditTitleDialog, copying values in and, only
        /// on true, back out.
        /// </summary>
        private async Task OnSetTitleCommand()
        {
            if (PauseCommand.CanExecute())
            {
                OnPauseCommand();
            }
            using (var vm = new EditTitleViewModel())
            {
                vm.ParentViewModel.Value = this.ParentViewModel.Value;
                vm.Information.Value = OverlayData.Information.Value;
                vm.InformationFontFamily.Value = OverlayData.InformationFontFamily.Value;
                vm.InformationFontSize.Value = OverlayData.InformationFontSize.Value;
                vm.InformationFontStretch.Value = OverlayData.InformationFontStretch.Value;
                vm.InformationFontStyle.Value = OverlayData.InformationFontStyle.Value;
                vm.InformationFontWeight.Value = OverlayData.InformationFontWeight.Value;

                var result = await DialogHost.Show(new EditTitleDialog { DataContext = vm }) as bool?;
                if (result != true)
                {
                    return;
                }

                OverlayData.Information.Value = vm.Information.Value;
                OverlayData.InformationFontFamily.Value = vm.InformationFontFamily.Value;
                OverlayData.InformationFontSize.Value = vm.InformationFontSize.Value;
                OverlayData.InformationFontStretch.Value = vm.InformationFontStretch.Value;
                OverlayData.InformationFontStyle.Value = vm.InformationFontStyle.Value;
                OverlayData.InformationFontWeight.Value = vm.InformationFontWeight.Value;
            }
        }

        /// <summary>
        /// Pauses, asks for a project file path, remembers the chosen folder in SourceSetting, then
        /// copies the overlay, sensor offsets, in/out points and bit rate into the project and
        /// saves it. Errors from the copy or save raise ErrorRaised, and cancelling the dialog
        /// saves nothing.
        /// </summary>
        private async Task OnSaveProjectCommand(SlideViewBase owner)
        {
            if (owner == null || this.ParentViewModel == null || !this.IsLoaded)
            {
                return;
            }

            var proj = this.ParentViewModel.Value?.Project;
            if (proj == null)
            {
                return;
            }

            // The suggested file is the first movie's name with a .log1proj extension, in that
            // movie's folder.
            var firstFile = proj.Movie.FileNames[0];
            var sd = this.ParentViewModel.Value?.SensorData;

            LogUtil.TraceMethodEnter(this);
            if (this.PauseCommand.CanExecute())
            {
                this.OnPauseCommand();
            }

            // When a window owns the view, the dialog is shown modal to it.
            var window = Window.GetWindow(owner);
            var dialog = new SaveFileDialog
            {
                InitialDirectory = Path.GetDirectoryName(firstFile),
                AddExtension = true,
                CheckPathExists = true,
                OverwritePrompt = true,
                Filter = Resources.SourceSelect_ProjectFileFilter + "|*" + ProjectInfo.DefaultExt,
                DefaultExt = ProjectInfo.DefaultExt,
                FileName = Path.GetFileName(Path.ChangeExtension(firstFile, ".log1proj")),
            };
            var dialogResult = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
            if (dialogResult != true)
            {
                LogUtil.TraceMethodExit(this);
                return;
            }

            // The folder setting is rewritten only when it differs, and this happens outside the
            // try block.
            var setting = await Setting.LoadAsync<SourceSetting>();
            var folder = Path.GetDirectoryName(dialog.FileName);
            if (setting.ProjectFolder != folder)
            {
                setting.ProjectFolder = folder;
                await Setting.SaveAsync(setting);
            }

            try
            {
                this.OverlayData.SaveToProject(proj.Overlay);
                proj.Overlay.IsSISpeedUnit = sd.Gps.SpeedUnitMode == Gps.GpsModel.GPS_SPEED_UNIT.KIROMETER_HOUR;
                proj.Overlay.IsSIAltitudeUnit = sd.Gps.AltitudeUnitMode == Gps.GpsModel.GPS_ALTITUDE_UNIT.METER;
                proj.Overlay.UseGyroPeakColor = sd.UsePeakGyro;
                proj.Overlay.UseAccelerationPeakColor = sd.UsePeakAcceleration;
                proj.Overlay.UseGlevelPeakColor = sd.UsePeakGlevel;
                proj.Overlay.UseSpeedPeakColor = sd.Gps.UsePeakSpeed;
                proj.Overlay.GyroPeakThreshold = sd.PeakGyro_Threshold;
                proj.Overlay.GlevelPeakThreshold = sd.PeakGLevel_Threshold;
                proj.Overlay.SpeedPeakThreshold = sd.Gps.PeakSpeed_Threthold;
                proj.Overlay.IsSpeedPeakThresholdAuto = sd.Gps.PeakSpeed_AutoThrethold;
                proj.Movie.OffsetSec = sd.GetVideoDropTime(1).TotalSeconds;
                proj.Gps.OffsetSec = sd.Gps.GetOffsettime().TotalSeconds;
                // proj.Sensors is indexed by sensor device number, so it has to hold at least
                // GetDeviceNum entries.
                for (int i = 0; i < sd.GetDeviceNum(); i++)
                {
                    proj.Sensors[i].CalibrationSec = sd.GetCalibration(i).TotalSeconds;
                    proj.Sensors[i].OffsetSec = sd.GetStartTimeOffset(i).TotalSeconds;
                }
                // Positions are stored as ticks; OpenSession treats zero as unset when the project
                // is opened again.
                proj.Edit.InPosition = this.InPosition.Value.Ticks;
                proj.Edit.OutPosition = this.OutPosition.Value.Ticks;
                proj.Edit.ExportBitRate = this.ExportBitRate.Value;
                await Persistence.SaveAsync(dialog.FileName, proj);
                LogUtil.LogDebug(this, "SaveProject succeeded.");
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "SaveProject failed. FileName={FileName}", (object)dialog.FileName);
                this._errorRaised.OnNext(Resources.MovieEdit_SaveProjectError);
            }
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Pushes the volume to the session; before Initialize it does nothing, and a session that
        /// rejects the value only gets logged.
        /// </summary>
        private void OnAudioVolumeChanged(float newValue)
        {
            if (_session == null)
            {
                return;
            }
            try
            {
                _session.Volume = newValue;
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Set Volume failed.");
            }
        }

        /// <summary>
        /// Same pattern for mute; RequestSeek's temporary mute during a cross-segment scrub also
        /// arrives here.
        /// </summary>
        private void OnIsAudioMutedChanged(bool muted)
        {
            if (_session == null)
            {
                return;
            }
            LogUtil.TraceMethod(this);
            try
            {
                _session.IsMuted = muted;
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Set IsMuted failed.");
            }
        }

        /// <summary>
        /// Starts normal-rate playback. From any state other than Running or Paused, such as
        /// Stopped after the movie ended, it first scrubs to zero so playback restarts from the
        /// beginning.
        /// </summary>
        private async Task OnStartCommand()
        {
            if (!IsLoaded)
            {
                return;
            }
            LogUtil.TraceMethodEnter(this);
            try
            {
                // Discards any queued seek target so it isn't applied after playback starts.
                _nextSeekPosition.Clear();
                if (_session.State != ClockState.Running && _session.State != ClockState.Paused)
                {
                    // After ConfigureAwait(false) the rest of this method may continue off the UI
                    // thread.
                    await ProcessScrub(TimeSpan.Zero).ConfigureAwait(false);
                }
                this.ChangePlaybackMode(false);
                _session.Start();
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Start failed.");
            }
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Pausing is done as scrub mode: ChangePlaybackMode pauses and sets rate 0, then Start
        /// leaves the session started at that rate so the frame holds still while scrubbing stays
        /// possible. IsPositionAdvancing reads false in this state.
        /// </summary>
        private void OnPauseCommand()
        {
            if (!IsLoaded)
            {
                return;
            }
            LogUtil.TraceMethodEnter(this);
            try
            {
                this.ChangePlaybackMode(true);
                _session.Start();
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Pause failed.");
            }
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Sets In from a tick value; a position equal to Out is accepted, one after it is ignored.
        /// GraphUpdated tells listeners the range changed.
        /// </summary>
        private void OnSetInPositionCommand(TimeSpan pos)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (pos > OutPosition.Value)
            {
                return;
            }
            LogUtil.TraceMethodEnter(this);
            this.InPosition.Value = pos;
            _graphUpdated.OnNext(this);
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Sets Out; a position equal to In is accepted, one before it is ignored.
        /// </summary>
        private void OnSetOutPositionCommand(TimeSpan pos)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (pos < InPosition.Value)
            {
                return;
            }
            LogUtil.TraceMethodEnter(this);
            this.OutPosition.Value = pos;
            _graphUpdated.OnNext(this);
            LogUtil.TraceMethodExit(this);
        }

        #region Seek

        /// <summary>
        /// Clamps the target to the range from zero to _terminalSeekLimit and runs seeks one at a
        /// time on a worker thread; on a 60 s movie a request for 75 s becomes 59.95 s. A call that
        /// finds a seek in progress only stores its target, and the running loop takes it after its
        /// current step, so fast drags don't pile up.
        /// </summary>
        public async Task RequestSeek(TimeSpan pos)
        {
            TimeSpan newpos = pos;
            if (newpos < TimeSpan.Zero)
            {
                newpos = TimeSpan.Zero;
            }
            else if (newpos > _terminalSeekLimit)
            {
                newpos = _terminalSeekLimit;
            }

            // Zero timeout, so the caller is never blocked.
            if (!_seekProcessingSemaphore.Wait(0))
            {
                _nextSeekPosition.Set(newpos);
                return;
            }
            try
            {
                // Disables Start and Pause and shows busy for the whole run.
                _isSeekAvailable.OnNext(false);
                await Task.Run(async () =>
                    {
                        // Loops while a movie is loaded and scrubbing is supported; when either
                        // turns false, for example after CloseSession cleared the capabilities,
                        // remaining targets are dropped.
                        while (IsLoaded && CanSeek.Value)
                        {
                            // Three strategies: while playing, a seek that resumes playback; while
                            // paused with the target in another segment, a stop-and-reload scrub;
                            // otherwise a scrub within the current segment.
                            if (IsPositionAdvancing.Value)
                            {
                                await ProcessSeek(newpos).ConfigureAwait(false);
                            }
                            else if (_session.CurrentSegmentIndex != _session.GetSegmentIndex(newpos))
                            {
                                LogUtil.LogDebug(this, "Seek will cause switch segment.");
                                // Audio is muted across the segment switch, and the previous mute
                                // state comes back even if the scrub throws.
                                var prevmute = IsAudioMuted.Value;
                                try
                                {
                                    IsAudioMuted.Value = true;
                                    await ProcessCrossSegmentScrub(newpos).ConfigureAwait(false);
                                }
                                finally
                                {
                                    IsAudioMuted.Value = prevmute;
                                }
                            }
                            else
                            {
                                await ProcessScrub(newpos).ConfigureAwait(false);
                            }

                            // Takes the queued target if one arrived during the step; otherwise
                            // the loop ends.
                            if (!_nextSeekPosition.TryGetAndClear(ref newpos))
                            {
                                break;
                            }
                        }
                    }).ConfigureAwait(false);
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Seek failed.");
            }
            finally
            {
                // Runs after an exception too: re-enables the commands, refreshes the position
                // from the session and frees the slot.
                _isSeekAvailable.OnNext(true);
                ForceUpdateCurrentPosition();
                _seekProcessingSemaphore.Release();
            }
            // 処理中に届いて待ち行列に残ったシーク
            if (_nextSeekPosition.TryGetAndClear(ref newpos))
            {
                // The recursive call handles a target stored between the loop's last check and
                // Release, with the same clamping and locking.
                await RequestSeek(newpos);
            }
        }

        /// <summary>
        /// Playback seek: switches to rate 1, seeks and waits until OnSessionStarted sets the
        /// started event, so the next step sees the session running.
        /// </summary>
        private async Task ProcessSeek(TimeSpan pos)
        {
            LogUtil.TraceMethodEnter(this);
            ChangePlaybackMode(false);
            LogUtil.LogDebug(this, "Reset SessionStartedEvent");
            _sessionStartedEvent.Reset();
            _session.Seek(pos);
            LogUtil.LogDebug(this, "Wait for SessionStartedEvent...");
            await _sessionStartedEvent.WaitAsync().ConfigureAwait(false);
            LogUtil.LogDebug(this, "...Wait SessionStartedEvent OK");
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Scrub within the segment: rate 0, seek, then wait for OnScrubCompleted or for the 500 ms
        /// fallback that OnSessionStarted arms.
        /// </summary>
        private async Task ProcessScrub(TimeSpan pos)
        {
            LogUtil.TraceMethodEnter(this);
            ChangePlaybackMode(true);
            LogUtil.LogDebug(this, "Reset SessionStartedEvent");
            // Both events are reset before Seek so a signal raised by this seek can't be missed or
            // confused with an older one.
            _sessionStartedEvent.Reset();
            LogUtil.LogDebug(this, "Reset ScrubCompletedEvent");
            _scrubCompletedEvent.Reset();
            _session.Seek(pos);
            LogUtil.LogDebug(this, "Wait for ScrubCompletedEvent...");
            await _scrubCompletedEvent.WaitAsync().ConfigureAwait(false);
            LogUtil.LogDebug(this, "...Wait ScrubCompletedEvent OK");
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Scrub into another file segment: stop and seek at rate 1 so the session switches
        /// segment, wait for OnSessionReady, allow 100 ms, then pause at rate 0 and seek again to
        /// land on the exact frame, waiting for that scrub to complete.
        /// </summary>
        private async Task ProcessCrossSegmentScrub(TimeSpan pos)
        {
            LogUtil.TraceMethodEnter(this);
            LogUtil.LogDebug(this, "Reset SessionReadyEvent");
            // Reset before Stop so that only the ready event of this switch releases the wait.
            _sessionReadyEvent.Reset();
            _session.Stop();
            LogUtil.LogDebug(this, "Set PlaybackRate = 1.0");
            _session.PlaybackRate = 1.0f;
            _session.Seek(pos);
            LogUtil.LogDebug(this, "Wait for SessionReadyEvent...");
            await _sessionReadyEvent.WaitAsync().ConfigureAwait(false);
            LogUtil.LogDebug(this, "...Wait SessionReadyEvent OK");
            await Task.Delay(100);
            _session.Pause();
            LogUtil.LogDebug(this, "Set PlaybackRate = 0.0");
            _session.PlaybackRate = 0.0f;
            LogUtil.LogDebug(this, "Reset ScrubCompletedEvent");
            _scrubCompletedEvent.Reset();
            // This second seek, at rate 0, is the one whose completion OnScrubCompleted reports.
            _session.Seek(pos);
            LogUtil.LogDebug(this, "Wait for ScrubCompletedEvent...");
            await _scrubCompletedEvent.WaitAsync().ConfigureAwait(false);
            LogUtil.LogDebug(this, "...Wait ScrubCompletedEvent OK");
            LogUtil.TraceMethodExit(this);
        }
        #endregion

        #region Summary

        /// <summary>
        /// Copies the session's position into _currentPosition and through it into the overlay;
        /// ignored when nothing is loaded.
        /// </summary>
        public void ForceUpdateCurrentPosition()
        {
            if (!IsLoaded)
            {
                return;
            }
            _currentPosition.OnNext(_session.CurrentPosition);
        }

        /// <summary>
        /// Reads _session.State directly, so it runs only from callbacks of an existing session;
        /// IsPositionAdvancing re-evaluates on each push.
        /// </summary>
        private void UpdateClockState()
        {
            _clockState.OnNext(_session.State);
        }

        /// <summary>
        /// Switches between normal playback at rate 1 and scrub mode at rate 0, pausing a running
        /// clock first. It never restarts the session; callers do that with Start or Seek. Nothing
        /// happens when the session is already in the requested mode.
        /// </summary>
        private void ChangePlaybackMode(bool scrubbing)
        {
            if (scrubbing == _session.IsScrubbing)
            {
                return;
            }
            LogUtil.LogVerbose(this, scrubbing ? "Enter Scrub mode." : "Enter Playback mode.");
            if (_clockState.Value == ClockState.Running)
            {
                _session.Pause();
            }
            if (scrubbing)
            {
                LogUtil.LogDebug(this, "Set PlaybackRate = 0.0");
                _session.PlaybackRate = 0.0f;
            }
            else
            {
                LogUtil.LogDebug(this, "Set PlaybackRate = 1.0");
                _session.PlaybackRate = 1.0f;
            }
        }
        #endregion

        #region Export

        /// <summary>
        /// Exports the In to Out range as MP4 with the overlay drawn in: pauses, asks for a target
        /// file, builds an ExportContext with a source bitmap, an offscreen overlay tree and a
        /// render target, then runs Export on a worker while a cancellable progress dialog and the
        /// taskbar show progress. Success, cancel and failure each close the dialog and reset the
        /// taskbar before reporting.
        /// </summary>
        private async Task OnExportCommand(SlideViewBase owner)
        {
            if (owner == null || this.ParentViewModel == null || !this.IsLoaded)
            {
                return;
            }

            var proj = this.ParentViewModel.Value?.Project;
            var item = this.ParentViewModel.Value?.Source.FirstOrDefault();
            if (proj == null || item == null)
            {
                return;
            }

            var fileNames = proj.Movie.FileNames;
            // The suggested file name comes from the clock time of the In point according to the
            // sensor data, formatted as yyyyMMdd_HHmmss.
            var date = this.OverlayData.SensorData.FromElapsedTime(this.OverlayData.InPosition.Value);

            LogUtil.TraceMethodEnter(this);
            if (this.PauseCommand.CanExecute())
            {
                this.OnPauseCommand();
            }

            var window = Window.GetWindow(owner);
            var dialog = new SaveFileDialog
            {
                InitialDirectory = this.ExportFolder,
                AddExtension = true,
                CheckPathExists = true,
                OverwritePrompt = true,
                Filter = string.Concat(Resources.MovieEdit_ExportFileFilter, "|*.mp4"),
                DefaultExt = ".mp4",
                FileName = string.Format("Movie_{0:yyyyMMdd_HHmmss}.mp4", date),
            };
            var dialogResult = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
            if (dialogResult != true)
            {
                LogUtil.TraceMethodExit(this);
                return;
            }
            // Remembered as the start folder for the next export dialog.
            this.ExportFolder = Path.GetDirectoryName(dialog.FileName);

            var context = new ExportContext
            {
                SrcFiles = fileNames,
                DestFile = dialog.FileName,
                BitRate = this.ExportBitRate.Value,
                IsDisableGpu = this.DisableGpuEncode,
                SrcBitmap = new WriteableBitmap((int)item.MediaInfo.Width, (int)item.MediaInfo.Height, 96, 96, PixelFormats.Pbgra32, null),
            };
            // Same size, dpi and format as SrcBitmap, so pixels rendered here can be copied
            // straight back into the frame buffer with the same stride.
            context.TargetBitmap = new RenderTargetBitmap(
                context.SrcBitmap.PixelWidth, context.SrcBitmap.PixelHeight, context.SrcBitmap.DpiX, context.SrcBitmap.DpiY,
                context.SrcBitmap.Format);
            // Offscreen composition: the frame fills the grid and the overlay view scales
            // uniformly on top of it; it is never shown, only rendered once per frame.
            var container = new Grid();
            container.Children.Add(new Image { Stretch = Stretch.Uniform, Source = context.SrcBitmap, });
            container.Children.Add(new Viewbox
            {
                Stretch = Stretch.Uniform,
                Child = new OriginalView
                {
                    DataContext = context.OverlayData,
                }
            });
            context.Overlay = container;
            // Export draws from context.OverlayData, a separate instance filled here with the
            // editor's current overlay settings.
            this.OverlayData.CopyTo(context.OverlayData);

            var cts = new CancellationTokenSource();
            var token = cts.Token;
            var controller = await owner.ShowProgressDialog(Resources.MovieEdit_ExportProgressMessage, Resources.MovieEdit_ExportProgressTitle, true);
            // Cancel in the progress dialog cancels the token given to Task.Run and session.Write;
            // the resulting OperationCanceledException lands in the cancel branch.
            controller.Canceled += (s, e) => cts.Cancel();
            controller.Minimum = 0;
            controller.Maximum = 1;

            try
            {
                var value = this.ParentViewModel.Value.ProgressValue;
                value.Value = 0;
                this.ParentViewModel.Value.ProgressState.Value = TaskbarItemProgressState.Normal;
                // Export blocks, so it runs on the thread pool; per-frame overlay drawing goes
                // back to the UI thread through the overlay's dispatcher.
                await Task.Run(() =>
                {
                    Export(context, value, controller, token);
                }, token);
                LogUtil.LogInformation(this, "Export succeeded.");
                await controller.CloseAsync();
                this.ParentViewModel.Value.ProgressState.Value = TaskbarItemProgressState.None;
                await owner.ShowMessageDialog(Resources.MovieEdit_ExportFinished);
            }
            catch (OperationCanceledException)
            {
                LogUtil.LogInformation(this, "Export canceled.");
                await controller.CloseAsync();
                this.ParentViewModel.Value.ProgressState.Value = TaskbarItemProgressState.None;
                await owner.ShowMessageDialog(Resources.MovieEdit_ExportCanceled);
            }
            catch (Exception x)
            {
                LogUtil.LogError(this, x, "Export failed. FileName={FileName}", (object)dialog.FileName);
                await controller.CloseAsync();
                this.ParentViewModel.Value.ProgressState.Value = TaskbarItemProgressState.None;
                this._errorRaised.OnNext(Resources.MovieEdit_ExportError);
            }
            // Disposed after every outcome, releasing the token source and the export context.
            cts.Dispose();
            context.Dispose();
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Encodes SrcFiles between the context's begin and end positions into DestFile, with
        /// DrawFunction called for each decoded frame to report progress and paint the overlay into
        /// the frame buffer before encoding. Arguments are checked first, and a BitRate below 1 is
        /// rejected. It blocks its worker thread until Write returns or the token cancels it.
        /// </summary>
        private static void Export(ExportContext context, IReactiveProperty<double> progressValue, ProgressDialogController controller, CancellationToken token)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (progressValue == null)
            {
                throw new ArgumentNullException(nameof(progressValue));
            }
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }
            if (context.BitRate < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(context.BitRate));
            }

            LogUtil.TraceMethodEnter(typeof(MovieEditViewModel));
            using (var session = new Mp4WriterSession())
            {
                session.Initialize();
                // Disabling the GPU turns off both hardware decode and hardware encode.
                session.DecodeAcceleration = !context.IsDisableGpu;
                session.EncodeAcceleration = !context.IsDisableGpu;
                session.VideoBitRate = (uint)(context.BitRate * 1024);
                session.DrawFunction = (timestamp, buffer, len) =>
                    {
                        // Progress is the fraction of the range done: with begin 10 s, end 70 s
                        // and a frame at 40 s, (40 - 10) / (70 - 10) gives 0.5.
                        var progress = (double)(timestamp.Ticks - context.BeginPosition.Ticks) /
                                       (double)(context.EndPosition.Ticks - context.BeginPosition.Ticks);
                        controller.SetProgress(progress);
                        progressValue.Value = progress;
                        // WPF elements belong to their UI thread, so drawing is marshalled there
                        // with a blocking Invoke; the encoder callback returns only after the
                        // buffer has been overwritten.
                        context.Overlay.Dispatcher.Invoke(() =>
                        {
                            DrawOverlayInExport(context, timestamp, buffer, len);
                        });
                    };
                session.Load(context.SrcFiles);
                session.BeginPosition = context.BeginPosition;
                session.EndPosition = context.EndPosition;
                LogUtil.LogInformation(typeof(MovieEditViewModel), "Export started. OutputFile={OutputFile} From={From} To={To}", context.DestFile, context.BeginPosition, context.EndPosition);
                session.Write(context.DestFile, token);
            }
            LogUtil.TraceMethodExit(typeof(MovieEditViewModel));
        }

        /// <summary>
        /// Composites the overlay onto one decoded frame in place: copies the frame into SrcBitmap,
        /// moves the overlay to the frame's timestamp, renders the whole grid into TargetBitmap and
        /// copies the result back over the original buffer.
        /// </summary>
        private static void DrawOverlayInExport(ExportContext context, TimeSpan timeStamp, IntPtr buffer, uint len)
        {
            var w = context.SrcBitmap.PixelWidth;
            var h = context.SrcBitmap.PixelHeight;
            // Stride in bytes: Pbgra32 has 32 bits per pixel, so a 1920x1080 frame has a stride of
            // 7680 and an expected len of 8,294,400.
            var s = w * context.SrcBitmap.Format.BitsPerPixel / 8;
            // A buffer of any other length is left unmodified and encoded without the overlay.
            if (len != s * h)
            {
                LogUtil.LogWarning<int, uint>(typeof(MovieEditViewModel), "Invalid Buffer Length. Desired={Desired} but Real={Real}.", s * h, len, nameof(DrawOverlayInExport));
                return;
            }
            // The bitmap stays locked while its back buffer is written, and the dirty rect makes
            // WPF pick up the new pixels before rendering.
            using (new WriteableBitmapLocker(context.SrcBitmap))
            {
                Mp4WriterSession.CopyIntPtrMemory(context.SrcBitmap.BackBuffer, buffer, len);
                context.SrcBitmap.AddDirtyRect(new Int32Rect(0, 0, w, h));
            }
            // Moves the overlay data to this frame's timestamp so the drawn values match the
            // frame.
            context.SetCurrentPosition(timeStamp);
            context.Overlay.Arrange(new Rect(0, 0, w, h));
            context.TargetBitmap.Render(context.Overlay);
            // An empty rect copies the whole bitmap, and the stride matches the source so the
            // pixel layout is unchanged.
            context.TargetBitmap.CopyPixels(Int32Rect.Empty, buffer, (int)len, s);
        }
        #endregion

        #region SessionEvent handlers
        /// <summary>
        /// Only logs; the result is an HRESULT printed as eight hex digits.
        /// </summary>
        private void OnMediaError(uint eventType, int result)
        {
            LogUtil.LogError(this, "OnMediaError() Event={eventType} HRESULT={result:X8}", eventType, result);
        }

        /// <summary>
        /// Republishing the full mask updates CanStart, CanPause and CanSeek; delta is not used.
        /// </summary>
        private void OnCapabilitiesChanged(SessionCapabilities caps, SessionCapabilities delta)
        {
            _sessionCapabilities.OnNext(caps);
        }

        private void OnRateChanged(float rate)
        {
            LogUtil.TraceMethod(this);
        }

        /// <summary>
        /// Runs when the session finishes building a playback graph, for the first segment of a
        /// load (oldIndex below zero) or for a segment switch. Failure clears capabilities and
        /// reports an open failure at most once per load; either way the ready event is set so
        /// ProcessCrossSegmentScrub stops waiting.
        /// </summary>
        private void OnSessionReady(bool success, int oldIndex, int newIndex)
        {
            LogUtil.TraceMethodEnter(this);
            if (!success)
            {
                LogUtil.LogError(this, "Topology failed.");
                _sessionCapabilities.OnNext(SessionCapabilities.None);
                if (!_openResultNotified)
                {
                    _openFailed.OnNext(Resources.MovieEdit_LoadError);
                    _openResultNotified = true;
                }

                LogUtil.LogDebug(this, "Set SessionReadyEvent");
                _sessionReadyEvent.Set();
                LogUtil.TraceMethodExit(this);
                return;
            }

            _sessionCapabilities.OnNext(_session.Capabilities);
            UpdateClockState();
            ForceUpdateCurrentPosition();
            // First segment of a load: the session gets the current volume, mute and rate 1,
            // seeking is re-enabled and OpenSucceeded fires once. Segment switches skip this
            // block.
            if (oldIndex < 0)
            {
                _session.Volume = (float)AudioVolume.Value;
                _session.IsMuted = IsAudioMuted.Value;
                _session.PlaybackRate = 1.0f;
                _isSeekAvailable.OnNext(true);
                if (!_openResultNotified)
                {
                    _openSucceeded.OnNext(this);
                    _openResultNotified = true;
                }
            }

            LogUtil.LogDebug(this, "Set SessionReadyEvent");
            _sessionReadyEvent.Set();
            LogUtil.TraceMethodExit(this);
            return;
        }

        private void OnSinkSwitched()
        {
            LogUtil.TraceMethod(this);
        }

        /// <summary>
        /// Publishes the clock change and releases ProcessSeek. In scrub mode it also arms a
        /// fallback: if no scrub completion arrives within 500 ms, the scrub event is set anyway so
        /// ProcessScrub stops waiting.
        /// </summary>
        private void OnSessionStarted()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
            LogUtil.LogDebug(this, "Set SessionStartedEvent");
            _sessionStartedEvent.Set();
            if (!_session.IsScrubbing)
            {
                return;
            }
            Task.Run(() =>
            {
                // Blocks a pool thread for up to 500 ms; true means the event was set in time.
                if (_scrubCompletedEvent.WaitAsync().Wait(500))
                {
                    return;
                }
                LogUtil.LogDebug(this, "Set ScrubCompletedEvent (force)");
                _scrubCompletedEvent.Set();
            });
        }

        private void OnSessionPaused()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
        }

        private void OnSessionStopped()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
        }

        private void OnScrubCompleted()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
            LogUtil.LogDebug(this, "Set ScrubCompletedEvent");
            _scrubCompletedEvent.Set();
        }

        /// <summary>
        /// At the end of the media it clears the render surface, releases every pending wait, shows
        /// the position at the total duration, stops the session and raises MovieEnded. Being
        /// Stopped afterwards makes the next Start scrub back to zero first.
        /// </summary>
        private void OnSessionEnded()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
            _session.FillRenderSurface(255, 0, 0, 0);
            LogUtil.LogDebug(this, "Set SessionStartedEvent");
            _sessionStartedEvent.Set();
            LogUtil.LogDebug(this, "Set ScrubCompletedEvent");
            _scrubCompletedEvent.Set();
            LogUtil.LogDebug(this, "Set SessionReadyEvent");
            _sessionReadyEvent.Set();
            _currentPosition.OnNext(TotalDuration.Value);
            _session.Stop();
            _movieEnded.OnNext(this);
        }

        private void OnSessionClosed()
        {
            LogUtil.TraceMethod(this);
            UpdateClockState();
        }

        /// <summary>
        /// Runs on the dispatcher when the session creates or resets its render surface, handing
        /// the surface pointer to the D3DImage as its back buffer while the image is locked. A zero
        /// pointer detaches the back buffer.
        /// </summary>
        private void OnSurfaceCreated()
        {
            if (_d3dImage == null || _session == null)
            {
                return;
            }
            using (var locker = new D3DImageLocker(_d3dImage))
            {
                if (locker.Locked)
                {
                    _session.UseRenderSurfacePointer(surface =>
                    {
                        try
                        {
                            _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface, true);
                        }
                        catch (Exception x)
                        {
                            LogUtil.LogError(this, x, "SetBackBuffer failed.");
                        }
                        if (surface == IntPtr.Zero)
                        {
                            LogUtil.LogDebug(this, "Surface reset.");
                        }
                        else if (IntPtr.Size <= 4)
                        {
                            // A 32-bit process logs the address with eight hex digits, a 64-bit
                            // one with sixteen.
                            LogUtil.LogDebug(this, "Surface created. Address={Address:X8}", ((IntPtr)surface).ToInt32());
                        }
                        else
                        {
                            LogUtil.LogDebug(this, "Surface created. Address={Address:X16}", ((IntPtr)surface).ToInt64());
                        }
                    });
                }
                else
                {
                    LogUtil.LogDebug(this, "Lock failed.");
                }
            }
        }

        /// <summary>
        /// Marks the whole image dirty so WPF presents the frame the session just rendered; if the
        /// lock isn't taken within the timeout, that frame is not invalidated.
        /// </summary>
        private void OnSurfaceUpdated()
        {
            if (_d3dImage == null)
            {
                return;
            }
            using (var locker = new D3DImageLocker(_d3dImage, _surfaceUpdateTimeout))
            {
                if (locker.Locked)
                {
                    try
                    {
                        _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                    }
                    catch (Exception x)
                    {
                        LogUtil.LogError(this, x, "AddDirtyRect failed.");
                    }
                }
                else
                {
                    LogUtil.LogDebug(this, "Lock failed.");
                }
            }
        }
        #endregion
    }
}
