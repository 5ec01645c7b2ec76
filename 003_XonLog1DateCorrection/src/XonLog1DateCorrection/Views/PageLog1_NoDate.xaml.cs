/*
 * Code-behind for the PageLog1_NoDate page: it installs a new PageLog1_NoDateViewModel as data
 * context before the XAML content is built.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    /// <summary>
    /// PageLog1_NoDate.xaml の相互作用ロジック
    /// </summary>
    public partial class PageLog1_NoDate : Page
    {

        public PageLog1_NoDate()
        {
            DataContext = new ViewModels.PageLog1_NoDateViewModel();
            InitializeComponent();
        }

        // Get DataContext
        private ViewModels.PageLog1_NoDateViewModel ViewModel {
            // Returns null if the DataContext is no longer a PageLog1_NoDateViewModel.
            get { return this.DataContext as ViewModels.PageLog1_NoDateViewModel; }
        }
    }
}
