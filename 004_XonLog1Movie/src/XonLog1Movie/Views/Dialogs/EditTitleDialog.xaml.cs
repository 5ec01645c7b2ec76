/*
 * Code-behind only loads the title editing dialog's XAML.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Views.Dialogs
{
    public partial class EditTitleDialog : UserControl
    {
        public EditTitleDialog()
        {
            InitializeComponent();
        }
    }
}
