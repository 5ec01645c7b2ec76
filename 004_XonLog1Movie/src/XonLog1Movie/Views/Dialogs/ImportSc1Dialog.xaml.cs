/*
 * Code-behind only loads this import dialog's XAML markup.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Views.Dialogs
{
    public partial class ImportSc1Dialog : UserControl
    {
        public ImportSc1Dialog()
        {
            InitializeComponent();
        }
    }
}
