/*
 * A Page subclass with an empty constructor and no content of its own.
 */
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    public class PageMenu : Page
    {
        public PageMenu()
        {
        }
    }
}
