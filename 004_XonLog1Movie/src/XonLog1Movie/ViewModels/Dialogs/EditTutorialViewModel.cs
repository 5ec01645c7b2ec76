/*
 * Holds the skip-tutorial choice as a ReactiveProperty, plus a slot for the main window view
 * model; both are disposed along with this object.
 */
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    public class EditTutorialViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        public ReactiveProperty<bool> SkipTutorial { get; }

        public EditTutorialViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            // Starts false, so the tutorial is not skipped unless the user changes it.
            SkipTutorial = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AttachTo(this);
        }
    }
}
