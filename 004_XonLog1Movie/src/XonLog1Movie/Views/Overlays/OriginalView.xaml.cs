/*
 * Code-behind does nothing beyond loading the markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.Views.Overlays
{
    /// <summary>
    /// OverlayDataViewModel の値を動画に重ねて表示するオーバーレイ
    /// </summary>
    public partial class OriginalView : UserControl
    {
        public OriginalView()
        {
            InitializeComponent();
        }
    }
}
