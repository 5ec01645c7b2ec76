/*
 * Code-behind for the Menu page: it sets the data context to a new PageMenuViewModel before
 * building the XAML content.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    /// <summary>
    /// Menu.xaml の相互作用ロジック
    /// </summary>
    public partial class Menu : Page
    {
        public Menu()
        {
            DataContext = new ViewModels.PageMenuViewModel();
            InitializeComponent();
        }
    }
}
