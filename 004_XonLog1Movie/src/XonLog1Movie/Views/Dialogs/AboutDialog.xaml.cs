/*
 * Code-behind only loads the XAML of this about dialog.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Views.Dialogs
{
    public partial class AboutDialog : UserControl
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
