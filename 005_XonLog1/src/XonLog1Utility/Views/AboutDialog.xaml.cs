/*
 * Code-behind that only loads this dialog's XAML markup.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Utility.Views
{
    public partial class AboutDialog : UserControl
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
