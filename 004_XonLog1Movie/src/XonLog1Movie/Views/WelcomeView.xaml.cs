/*
 * Slide view that hands the parent model to its WelcomeViewModel; a model of any other type sets
 * null there.
 */
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.ViewModels;

namespace Lanvalor.SS2_Win.Views
{
    public partial class WelcomeView : SlideViewBase
    {
        public WelcomeViewModel ViewModel { get; } = new WelcomeViewModel();

        public WelcomeView()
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
