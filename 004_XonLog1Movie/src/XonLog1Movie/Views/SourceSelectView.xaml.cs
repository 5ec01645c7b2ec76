/*
 * Slide view that passes its parent model on to its own SourceSelectViewModel. It rescans movies
 * each time the view is selected and reports the list's selection count to the model.
 */
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.ViewModels;

namespace Lanvalor.SS2_Win.Views
{
    public partial class SourceSelectView : SlideViewBase
    {
        public SourceSelectViewModel ViewModel { get; } = new SourceSelectViewModel();

        public SourceSelectView()
        {
            InitializeComponent();
        }

        protected override void OnParentViewModelChanged(object model)
        {
            base.OnParentViewModelChanged(model);
            // A parent model that is not a MainWindowViewModel sets the value to null.
            ViewModel.ParentViewModel.Value = model as MainWindowViewModel;
        }

        protected override void OnViewSelected()
        {
            base.OnViewSelected();
            // Runs on every selection of the view, not only the first.
            ViewModel.ScanMoviesCommand.Execute();
        }

        private void SourceList_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the count is passed; the model does not get the selected items themselves.
            ViewModel.SelectedCount.Value = SourceList.SelectedItems.Count;
        }
    }
}
