/*
 * Holds a progress message, a progress value and a cancellation token source, and reports changes
 * through three events that the window turns into popup updates. Show creates a new token source
 * and raises the show event. Close raises the close event, then disposes and clears the token
 * source. Value and message changes raise the set-value event with both current values.
 * SetProgressValue2 goes through a Progress<int>, which posts each report to the synchronization
 * context that was current when the control was constructed.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    public class SmallProgressControl
    {
        public event EventHandler EventShowProgressRing;
        public event EventHandler EventCloseProgressRing;

        public event EventHandler EventSetProgressRingValue;

        public double Value { get; private set; }
        public string Message { get; private set; }

        private Progress<int> _progress;

        private System.Threading.CancellationTokenSource _cancellationTokenSource = null;

        /// <summary>
        /// Null before the first Show and again after Close. Each Show replaces it with a new
        /// source.
        /// </summary>
        public System.Threading.CancellationTokenSource cts {
            get { return this._cancellationTokenSource; }
        }

        private void _ShowProgress(int percent) {
            SetProgressValue(percent);
        }

        public SmallProgressControl()
        {
            _progress = new Progress<int>(_ShowProgress);
        }

        public void Close()
        {
            EventCloseProgressRing(this, EventArgs.Empty);
            if(_cancellationTokenSource!=null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }


        }

        public void Show(string message) {
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            Message = message;
            EventShowProgressRing(this, new SmallProgressControlArgs(this.Message, this.Value));
        }

        public void SetProgressValue(double value)
        {
            this.Value = value;
            // The event is raised directly on the calling thread, so this method suits callers
            // already on the UI thread.
            EventSetProgressRingValue(this, new SmallProgressControlArgs(this.Message, this.Value));
        }

        public void SetProgressMessage(string message)
        {
            this.Message = message;
            EventSetProgressRingValue(this, new SmallProgressControlArgs(this.Message, this.Value));
        }

        /// <summary>
        /// The fractional part is truncated, so 42.9 is reported as 42. The value then reaches
        /// SetProgressValue later, through Progress&lt;int&gt;.
        /// </summary>
        public void SetProgressValue2(double value)
        {
            ((IProgress<int>)_progress).Report( (int)value);
        }
    }

    public class SmallProgressControlArgs : EventArgs
    {
        public double Value;
        public string Message;
        public SmallProgressControlArgs(string _Message, double _Value)
        {
            this.Value = _Value;
            this.Message = _Message;
        }
    }

}
