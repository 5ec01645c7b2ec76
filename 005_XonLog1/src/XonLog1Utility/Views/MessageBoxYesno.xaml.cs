/*
 * Code-behind with no logic; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Utility.Views
{
    public partial class MessageBoxYesno : UserControl
    {
        public MessageBoxYesno()
        {
            InitializeComponent();
        }
    }
}
