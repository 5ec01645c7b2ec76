// Stand-in for MaterialDesignThemes' Transitioner (the package is not served here):
// a selector that shows its current item only; MoveNextCommand and MovePreviousCommand change the current item.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf.Transitions
{
    /// <summary>
    /// Shows only the selected item through a plain ContentPresenter. Unlike the
    /// MaterialDesignThemes Transitioner, which animates each move between slides, changing the
    /// selection here plays no transition.
    /// </summary>
    public class Transitioner : Selector
    {
        public static readonly RoutedCommand MoveNextCommand = new RoutedCommand("MoveNext", typeof(Transitioner));
        public static readonly RoutedCommand MovePreviousCommand = new RoutedCommand("MovePrevious", typeof(Transitioner));

        static Transitioner()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(SelectedItem)) { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(Transitioner), new FrameworkPropertyMetadata(new ControlTemplate(typeof(Transitioner)) { VisualTree = presenter }));
        }

        public Transitioner()
        {
            CommandBindings.Add(new CommandBinding(MoveNextCommand, (s, e) => SelectedIndex = System.Math.Min(SelectedIndex + 1, Items.Count - 1)));
            CommandBindings.Add(new CommandBinding(MovePreviousCommand, (s, e) => SelectedIndex = System.Math.Max(SelectedIndex - 1, 0)));
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }
    }
}
