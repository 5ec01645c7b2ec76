/*
 * Code-behind with no logic; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Utility.Views
{
    public partial class SettingDialog : UserControl
    {
        public SettingDialog()
        {
            InitializeComponent();
        }
    }
}
