/*
 * Wraps the lock and unlock pairing of WPF WriteableBitmap and D3DImage in disposable scopes, and
 * bundles export settings with a reactive playback position. Each locker takes its lock in the
 * constructor, either blocking or with a timeout, and releases it in Dispose only if the lock was
 * obtained. ExportContext pushes positions from SetCurrentPosition into a subject that its
 * OverlayDataViewModel observes.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using Lanvalor.SS2_Win.Common;

namespace Lanvalor.SS2_Win.ViewModels
{
    class WriteableBitmapLocker : IDisposable
    {
        private readonly WriteableBitmap _bitmap;

        public bool Locked { get; private set; }


        public WriteableBitmapLocker(WriteableBitmap bmp)
        {
            _bitmap = bmp;
            _bitmap.Lock();
            this.Locked = true;
        }

        public WriteableBitmapLocker(WriteableBitmap bmp, Duration timeout)
        {
            _bitmap = bmp;
            // TryLock returns false when the timeout elapses, so Locked stays false and Dispose
            // skips Unlock; check Locked before touching the back buffer.
            this.Locked = _bitmap.TryLock(timeout);
        }

        public void Dispose()
        {
            // Skips Unlock when no lock was taken and makes a second Dispose call do nothing.
            if (!this.Locked) return;
            _bitmap.Unlock();
            this.Locked = false;
        }
    }

    class ExportContext : DisposableBase
    {
        public IList<string>       SrcFiles       { get; set; }
        public string              DestFile       { get; set; }
        /// <summary>
        /// Begin and end are read from the overlay view model, so they follow its in and out
        /// positions rather than being set here.
        /// </summary>
        public TimeSpan            BeginPosition  { get { return this.OverlayData.InPosition.Value; } }
        public TimeSpan            EndPosition    { get { return this.OverlayData.OutPosition.Value; } }
        public int                 BitRate        { get; set; }
        public bool                IsDisableGpu   { get; set; }
        public FrameworkElement    Overlay        { get; set; }
        public OverlayDataViewModel OverlayData   { get; }
        public WriteableBitmap     SrcBitmap      { get; set; }
        public RenderTargetBitmap  TargetBitmap   { get; set; }
        public TimeSpan            CurrentPosition { get { return _currentPosition.Value; } }

        private readonly BehaviorSubject<TimeSpan> _currentPosition;


        public ExportContext()
        {
            // The subject starts at zero and holds the latest position, which CurrentPosition
            // reads back.
            _currentPosition = new BehaviorSubject<TimeSpan>(TimeSpan.Zero).AttachTo(this);
            this.OverlayData = new OverlayDataViewModel(_currentPosition, System.Reactive.Concurrency.ImmediateScheduler.Instance).AttachTo(this);
        }

        public void SetCurrentPosition(TimeSpan pos)
        {
            _currentPosition.OnNext(pos);
        }
    }

    class D3DImageLocker : IDisposable
    {
        private readonly D3DImage _img;

        public bool Locked { get; private set; }


        public D3DImageLocker(D3DImage img)
        {
            _img = img;
            _img.Lock();
            this.Locked = true;
        }

        public D3DImageLocker(D3DImage img, Duration timeout)
        {
            _img = img;
            // As with the bitmap locker, a timed-out TryLock leaves Locked false and Dispose does
            // nothing.
            this.Locked = _img.TryLock(timeout);
        }

        public void Dispose()
        {
            if (!this.Locked) return;
            _img.Unlock();
            this.Locked = false;
        }
    }
}
