/*
 * Holds state for the options dialog: a slot for the parent view model and four boolean properties
 * for sampling rate high/low and magnet on/off. All are attached to this object's disposal and
 * start false. This class does not link the high/low or on/off pairs to each other; the values are
 * read and written elsewhere.
 */
using Microsoft.Win32;
using Reactive.Bindings;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization.Json;
using Lanvalor.SS2_Win.Common;

namespace Lanvalor.SS2_Win.Utility.ViewModels
{
    public class OptionViewModel : DisposableBase,ILogEnabled
    {
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        public ReactiveProperty<bool> IsSamplingRateHigh { get; }
        public ReactiveProperty<bool> IsSamplingRateLow { get; }
        public ReactiveProperty<bool> IsMagnetEnableON { get; }
        public ReactiveProperty<bool> IsMagnetEnableOFF { get; }

         public OptionViewModel()
        {
            //親ViewModel 
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);

            // Default ReactiveProperty settings, so each starts false and notifies only when its
            // value changes.
            IsSamplingRateHigh = new ReactiveProperty<bool>().AttachTo(this);
            IsSamplingRateLow = new ReactiveProperty<bool>().AttachTo(this);
            IsMagnetEnableON = new ReactiveProperty<bool>().AttachTo(this);
            IsMagnetEnableOFF = new ReactiveProperty<bool>().AttachTo(this);


        }
    }
}
