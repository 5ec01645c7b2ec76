/*
 * Code-behind for the video page: it binds a fresh PageVideoViewModel as data context before
 * InitializeComponent.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    /// <summary>
    /// PageVideo.xaml の相互作用ロジック
    /// </summary>
    public partial class PageVideo : Page
    {
        public PageVideo()
        {
            DataContext = new ViewModels.PageVideoViewModel();
            InitializeComponent();
        }
    }
}
