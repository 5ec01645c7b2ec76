/*
 * Code-behind only loads the XAML of the about dialog.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    public partial class AboutDialog : UserControl
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
