// Stand-in for MahApps.Metro (the package is not served here): a plain Window with the members XonLog1 calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public WindowButtonCommands WindowButtonCommands { get; } = new WindowButtonCommands();
    }

    /// <summary>The minimize/maximize/close buttons; the stand-in keeps the system caption buttons.</summary>
    public class WindowButtonCommands : ContentControl
    {
    }
}
