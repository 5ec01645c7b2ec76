// Stand-in for MaterialDesignThemes' DialogHost (the package is not served here).
// Shows its DialogContent over its Content while IsOpen; CloseDialogCommand closes it with the command's parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Shows DialogContent on a dimming overlay with a white card while IsOpen is true, and Show
    /// completes with the parameter given to CloseDialogCommand. Handlers of DialogClosing run but
    /// cannot stop the close. In MaterialDesignThemes, DialogClosingEventArgs has a Cancel method
    /// that keeps the dialog open, but this stub's arguments carry only the parameter.
    /// </summary>
    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogClosingEventArgs : RoutedEventArgs
    {
        public DialogClosingEventArgs(object parameter, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public class DialogHost : ContentControl
    {
        static readonly List<DialogHost> _loaded = new List<DialogHost>();

        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand("CloseDialog", typeof(DialogHost));

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost));

        public static readonly RoutedEvent DialogClosingEvent = EventManager.RegisterRoutedEvent(
            "DialogClosing", RoutingStrategy.Bubble, typeof(DialogClosingEventHandler), typeof(DialogHost));

        TaskCompletionSource<object> _showing;
        object _ownContent;

        static DialogHost()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter(),
            });
            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(Border.BackgroundProperty, Brushes.White);
            card.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogContent)) { RelativeSource = RelativeSource.TemplatedParent });
            card.AppendChild(dialog);
            overlay.AppendChild(card);
            root.AppendChild(overlay);

            TemplateProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DialogHost)) { VisualTree = root }));
        }

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => Close(e.Parameter)));
            Loaded += (s, e) => _loaded.Add(this);
            Unloaded += (s, e) => _loaded.Remove(this);
        }

        public object Identifier
        {
            get { return GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public event DialogClosingEventHandler DialogClosing
        {
            add { AddHandler(DialogClosingEvent, value); }
            remove { RemoveHandler(DialogClosingEvent, value); }
        }

        public static Task<object> Show(object content)
            => Show(content, null);

        /// <summary>
        /// Shows the content in the loaded DialogHost with that identifier; completes with the parameter it is closed with.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            var host = _loaded.Where(h => Equals(h.Identifier, dialogIdentifier)).ToList();
            if (host.Count != 1)
            {
                throw new InvalidOperationException($"{host.Count} loaded DialogHost with the identifier '{dialogIdentifier}'.");
            }
            return host[0].ShowContent(content);
        }

        Task<object> ShowContent(object content)
        {
            if (IsOpen) throw new InvalidOperationException("The DialogHost is already open.");

            _ownContent = DialogContent;
            _showing = new TaskCompletionSource<object>();
            DialogContent = content;
            IsOpen = true;
            return _showing.Task;
        }

        void Close(object parameter)
        {
            RaiseEvent(new DialogClosingEventArgs(parameter, DialogClosingEvent));
            IsOpen = false;
            if (_showing != null)
            {
                var showing = _showing;
                _showing = null;
                DialogContent = _ownContent;
                showing.SetResult(parameter);
            }
        }
    }
}
