/*
 * Code-behind only loads the calibration dialog's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Views.Dialogs
{
    public partial class CalibrationDialog : UserControl
    {
        public CalibrationDialog()
        {
            InitializeComponent();
        }
    }
}
