/*
 * Code-behind for a user control that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Controls
{
    public partial class SmallMessageDialog : UserControl
    {
        public SmallMessageDialog()
        {
            InitializeComponent();
        }
    }
}
