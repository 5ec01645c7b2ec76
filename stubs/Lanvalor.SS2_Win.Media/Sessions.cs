// Stand-in for the maker's Lanvalor.SS2_Win.Media player (Dx9RenderSession) and MP4 writer (Mp4WriterSession).
// A renderer is not rebuilt: the player keeps the clock, position and segments of the loaded files and raises
// the session events in the order the editor waits for them, but decodes and shows no frame; the writer calls
// the draw function for each frame between BeginPosition and EndPosition, but encodes and writes nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lanvalor.SS2_Win.Media
{
    public enum ClockState
    {
        Stopped,
        Running,
        Paused,
    }

    [Flags]
    public enum SessionCapabilities
    {
        None = 0,
        Start = 1,
        Seek = 2,
        Pause = 4,
        Rate = 16,
        Scrub = 64,
    }

    public class MediaEventEventArgs : EventArgs
    {
    }

    public class SessionReadyEventArgs : EventArgs
    {
        public bool IsStatusSuccess { get; set; }
        public int OldSegmentIndex { get; set; }
        public int NewSegmentIndex { get; set; }
    }

    public class MediaErrorEventArgs : EventArgs
    {
        public uint EventType { get; set; }
        public int Result { get; set; }
    }

    public class CapabilitiesChangedEventArgs : EventArgs
    {
        public SessionCapabilities NewCaps { get; set; }
        public SessionCapabilities Delta { get; set; }
    }

    public class RateChangedEventArgs : EventArgs
    {
        public float Rate { get; set; }
    }

    public class Dx9RenderSession : IDisposable
    {
        readonly List<TimeSpan> _segmentPositions = new List<TimeSpan>();
        readonly Stopwatch _clock = new Stopwatch();
        readonly Timer _endTimer;
        TimeSpan _position;
        float _rate = 1.0f;

        public Dx9RenderSession()
        {
            _endTimer = new Timer(_ => OnEnd());
        }

        public event EventHandler<SessionReadyEventArgs> SessionReady;
        public event EventHandler<MediaEventEventArgs> SessionClosed;
        public event EventHandler<MediaEventEventArgs> SessionStarted;
        public event EventHandler<MediaEventEventArgs> SessionPaused;
        public event EventHandler<MediaEventEventArgs> SessionStopped;
        public event EventHandler<MediaEventEventArgs> SessionEnded;
        public event EventHandler<MediaEventEventArgs> ScrubCompleted;
        public event EventHandler<MediaEventEventArgs> SinkSwitched;
        public event EventHandler<MediaErrorEventArgs> MediaError;
        public event EventHandler<CapabilitiesChangedEventArgs> CapabilitiesChanged;
        public event EventHandler<RateChangedEventArgs> RateChanged;
        public event EventHandler SurfaceCreated;
        public event EventHandler SurfaceUpdated;

        public bool NoAudio { get; set; }
        public bool IsInitialized { get; private set; }
        public bool IsLoaded => SegmentCount > 0;
        public float Volume { get; set; }
        public bool IsMuted { get; set; }
        public ClockState State { get; private set; }
        public SessionCapabilities Capabilities { get; private set; }
        public TimeSpan TotalDuration { get; private set; }
        public int SegmentCount => _segmentPositions.Count;
        public int CurrentSegmentIndex { get; private set; } = -1;
        public bool IsScrubbing => _rate == 0.0f;

        public float PlaybackRate
        {
            get { return _rate; }
            set
            {
                _position = CurrentPosition;
                _clock.Restart();
                _rate = value;
                ScheduleEnd();
                RateChanged?.Invoke(this, new RateChangedEventArgs { Rate = value });
            }
        }

        public TimeSpan CurrentPosition
        {
            get
            {
                if (State != ClockState.Running) return _position;
                var advanced = _position + TimeSpan.FromTicks((long)(_clock.Elapsed.Ticks * _rate));
                return advanced < TotalDuration ? advanced : TotalDuration;
            }
        }

        /// <summary>
        /// The window handle is ignored; this stub creates no renderer and only sets IsInitialized.
        /// </summary>
        public void Initialize(IntPtr windowHandle)
        {
            IsInitialized = true;
        }

        public void Load(IList<string> fileNames)
        {
            _segmentPositions.Clear();
            var total = TimeSpan.Zero;
            foreach (var file in fileNames)
            {
                _segmentPositions.Add(total);
                total += MediaFoundation.GetMediaFileInfo(file).Duration;
            }
            TotalDuration = total;
            _position = TimeSpan.Zero;
            State = ClockState.Stopped;
            CurrentSegmentIndex = 0;
            SessionReady?.Invoke(this, new SessionReadyEventArgs { IsStatusSuccess = true, OldSegmentIndex = -1, NewSegmentIndex = 0 });
            var caps = SessionCapabilities.Start | SessionCapabilities.Seek | SessionCapabilities.Pause | SessionCapabilities.Rate | SessionCapabilities.Scrub;
            CapabilitiesChanged?.Invoke(this, new CapabilitiesChangedEventArgs { NewCaps = caps, Delta = caps ^ Capabilities });
            Capabilities = caps;
        }

        public void Unload()
        {
            _segmentPositions.Clear();
            State = ClockState.Stopped;
            Capabilities = SessionCapabilities.None;
            CurrentSegmentIndex = -1;
            SessionClosed?.Invoke(this, new MediaEventEventArgs());
        }

        public TimeSpan GetSegmentPosition(int index) => _segmentPositions[index];

        public int GetSegmentIndex(TimeSpan position) => Math.Max(0, _segmentPositions.FindLastIndex(p => p <= position));

        public void Start()
        {
            _position = CurrentPosition;
            _clock.Restart();
            State = ClockState.Running;
            ScheduleEnd();
            SessionStarted?.Invoke(this, new MediaEventEventArgs());
        }

        public void Pause()
        {
            _position = CurrentPosition;
            State = ClockState.Paused;
            SessionPaused?.Invoke(this, new MediaEventEventArgs());
        }

        public void Stop()
        {
            _position = CurrentPosition;
            State = ClockState.Stopped;
            SessionStopped?.Invoke(this, new MediaEventEventArgs());
        }

        public void Seek(TimeSpan position)
        {
            _position = position < TotalDuration ? position : TotalDuration;
            _clock.Restart();
            ScheduleEnd();
            int index = GetSegmentIndex(_position);
            if (index != CurrentSegmentIndex)
            {
                var old = CurrentSegmentIndex;
                CurrentSegmentIndex = index;
                SessionReady?.Invoke(this, new SessionReadyEventArgs { IsStatusSuccess = true, OldSegmentIndex = old, NewSegmentIndex = index });
            }
            SessionStarted?.Invoke(this, new MediaEventEventArgs());
            if (IsScrubbing)
            {
                ScrubCompleted?.Invoke(this, new MediaEventEventArgs());
            }
        }

        /// <summary>Sets the end timer to the time the running clock takes to reach TotalDuration.</summary>
        void ScheduleEnd()
        {
            var remaining = State == ClockState.Running && _rate > 0 ? TimeSpan.FromTicks((long)((TotalDuration - _position).Ticks / _rate)) : Timeout.InfiniteTimeSpan;
            _endTimer.Change(remaining, Timeout.InfiniteTimeSpan);
        }

        /// <summary>The running clock has reached TotalDuration: it stops and the session ends.</summary>
        void OnEnd()
        {
            if (State != ClockState.Running) return;
            _position = TotalDuration;
            State = ClockState.Stopped;
            SessionEnded?.Invoke(this, new MediaEventEventArgs());
        }

        /// <summary>There is no render surface: the action is given IntPtr.Zero.</summary>
        public void UseRenderSurfacePointer(Action<IntPtr> action) => action(IntPtr.Zero);

        /// <summary>
        /// Empty body in this stub: the surface is never filled with the given color.
        /// </summary>
        public void FillRenderSurface(byte a, byte r, byte g, byte b)
        {
        }

        public void Dispose()
        {
            _clock.Stop();
            _endTimer.Dispose();
        }
    }

    public delegate void DrawFunction(TimeSpan timestamp, IntPtr buffer, uint length);

    public class Mp4WriterSession : IDisposable
    {
        IList<string> _files = new string[0];

        public bool DecodeAcceleration { get; set; }
        public bool EncodeAcceleration { get; set; }
        public uint VideoBitRate { get; set; }
        public DrawFunction DrawFunction { get; set; }
        public TimeSpan BeginPosition { get; set; }
        public TimeSpan EndPosition { get; set; }

        public void Initialize()
        {
        }

        public void Load(IList<string> fileNames) => _files = fileNames;

        /// <summary>Calls DrawFunction for each frame of the range with a 32-bit frame buffer; no file is encoded.</summary>
        public void Write(string destFile, CancellationToken token)
        {
            var info = MediaFoundation.GetMediaFileInfo(_files.First());
            uint length = (uint)(info.Width * info.Height * 4);
            var frame = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond / info.FrameRate.Value));
            IntPtr buffer = Marshal.AllocHGlobal((int)length);
            try
            {
                for (var t = BeginPosition; t < EndPosition; t += frame)
                {
                    token.ThrowIfCancellationRequested();
                    DrawFunction?.Invoke(t, buffer, length);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static unsafe void CopyIntPtrMemory(IntPtr dest, IntPtr src, uint length)
            => Buffer.MemoryCopy((void*)src, (void*)dest, length, length);

        public void Dispose()
        {
        }
    }
}
