/*
 * Slide view whose code only hands the parent model to its ThemeCustomViewModel; any model other
 * than MainWindowViewModel becomes null.
 */
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.ViewModels;

namespace Lanvalor.SS2_Win.Views
{
    public partial class ThemeCustomView : SlideViewBase
    {
        public ThemeCustomViewModel ViewModel { get; } = new ThemeCustomViewModel();

        public ThemeCustomView()
        {
            InitializeComponent();
        }

        protected override void OnParentViewModelChanged(object model)
        {
            base.OnParentViewModelChanged(model);
            ViewModel.ParentViewModel.Value = model as MainWindowViewModel;
        }
    }
}
