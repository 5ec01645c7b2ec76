/*
 * Holds the editable title text in Information together with its typeface settings, plus a slot
 * for the main window view model. Each value is a ReactiveProperty given to AttachTo(this), so its
 * disposal follows this object's. The text starts empty and the font settings start at fixed
 * defaults.
 */
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;
using System.Windows.Media;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    public class EditTitleViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        public ReactiveProperty<string> Information { get; }
        public ReactiveProperty<FontFamily> InformationFontFamily { get; }
        public ReactiveProperty<double> InformationFontSize { get; }
        public ReactiveProperty<System.Windows.FontStretch> InformationFontStretch { get; }
        public ReactiveProperty<System.Windows.FontStyle> InformationFontStyle { get; }
        public ReactiveProperty<System.Windows.FontWeight> InformationFontWeight { get; }

        public EditTitleViewModel()
        {
            // Starts null; the constructor takes no argument, so this is assigned from outside.
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            Information = new ReactiveProperty<string>().AttachTo(this);
            // Default mode raises the current value to new subscribers and skips repeats of an
            // equal value, so a binding sees these defaults at once.
            InformationFontFamily = new ReactiveProperty<FontFamily>(new FontFamily("GlobalSanSerif.CompositeFont"), ReactivePropertyMode.Default).AttachTo(this);
            // WPF font sizes are in device-independent units of 1/96 inch, so 24 is a quarter
            // inch.
            InformationFontSize = new ReactiveProperty<double>(24, ReactivePropertyMode.Default).AttachTo(this);
            InformationFontStretch = new ReactiveProperty<System.Windows.FontStretch>(System.Windows.FontStretches.Normal, ReactivePropertyMode.Default).AttachTo(this);
            InformationFontStyle = new ReactiveProperty<System.Windows.FontStyle>(System.Windows.FontStyles.Normal, ReactivePropertyMode.Default).AttachTo(this);
            InformationFontWeight = new ReactiveProperty<System.Windows.FontWeight>(System.Windows.FontWeights.Normal, ReactivePropertyMode.Default).AttachTo(this);
        }

    }
}
