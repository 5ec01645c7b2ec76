/*
 * Code-behind for the PageLog1 page: it creates its PageLog1ViewModel before InitializeComponent,
 * so bindings resolve against it from the start.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    /// <summary>
    /// PageLog1.xaml の相互作用ロジック
    /// </summary>
    public partial class PageLog1 : Page
    {
        public PageLog1()
        {
            DataContext = new ViewModels.PageLog1ViewModel();
            InitializeComponent();
        }

        // Get DataContext
        private ViewModels.PageLog1ViewModel ViewModel {
            // Returns null if the DataContext has been replaced with an object of another type.
            get { return this.DataContext as ViewModels.PageLog1ViewModel; }
        }
    }
}
