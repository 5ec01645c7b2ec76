/*
 * The main window turns view-model events into dialogs: OK and after-read message boxes, a
 * progress ring and a progress bar. It takes the text from MessageEventArgs, picks the Windows 10
 * caption-button style when that style exists, and opens the configured sensor folder when the
 * after-read dialog closes with "OpenFolder".
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Lanvalor.SS2_Win.Utility.Properties;
using Lanvalor.SS2_Win.Common;
using System.Globalization;
using Lanvalor.SS2_Win.Utility.ViewModels;
using System.Windows.Controls;
using Lanvalor.SS2_Win.Utility.Settings;

namespace Lanvalor.SS2_Win.Utility.Views
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindowViewModel ViewModel { get; }

        private ProgressDialogController progress { get; set; }

        public MainWindow() {
            // These handlers use named controls, which exist only once InitializeComponent runs at
            // the end of the constructor.
            this.ViewModel = new MainWindowViewModel();
            this.ViewModel.EventShowMessageBox += (object sender, EventArgs arg) => {
                // The cast expects MessageEventArgs; any other argument type throws
                // InvalidCastException.
                var ea = (MessageEventArgs)arg;
                MessageBoxOK.IsOpen = true;
                MessageBoxOk_Message.Text = ea.message;
                MessageBoxOK.Focus();
            };
            this.ViewModel.EventShowMessageBox_AfterRead += (object sender, EventArgs arg) => {
                var ea = (MessageEventArgs)arg;
                MessageBox_AfterRead.IsOpen = true;
                MessageBox_AfterRead_Message.Text = ea.message;
                MessageBox_AfterRead.Focus();
            };

            this.ViewModel.EventShowProgressRing += (object sender, EventArgs arg) => {
                var ea = (MessageEventArgs)arg;
                ProgressRingBox.IsOpen = true;
                ProgressRingBox_Message.Text = ea.message;
            };
            this.ViewModel.EventCloseProgressRing += (object sender, EventArgs arg) => {
                ProgressRingBox.IsOpen = false;
            };

            this.ViewModel.EventShowProgressBar += (object sender, EventArgs arg) => {
                ProgressBarBox.IsOpen = true;
                ProgressBarBox_Message.Text = ((MessageEventArgs)arg).message;
                ProgressBarBox.Focus();
            };
            this.ViewModel.EventCloseProgressBar += (object sender, EventArgs arg) => {
                ProgressBarBox.IsOpen = false;
            };

            // Set before InitializeComponent so resource strings read while the XAML loads use the
            // current UI culture.
            Properties.Resources.Culture = CultureInfo.CurrentUICulture;

            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The style is applied only when the resource is found and is a Style; otherwise the
            // default buttons stay.
            if (Environment.OSVersion.Version.Major >= 10) {
                if (FindResource("MahApps.Metro.Styles.WindowButtonCommands.Win10") is Style win10Style) {
                    this.WindowButtonCommands.Style = win10Style;
                }
            }
        }

        private void Button_Close(object sender, RoutedEventArgs e) {
            Close();
        }

        private async void MessageBox_AfterRead_DialogClosing(object sender, MaterialDesignThemes.Wpf.DialogClosingEventArgs eventArgs)
        {
            // Any other or null parameter closes the dialog without action; "OpenFolder" loads the
            // settings and passes SensorFolder to Process.Start.
            if (eventArgs.Parameter?.ToString() == "OpenFolder") {
                var setting = await Setting.LoadAsync<UtilitySetting>();
                System.Diagnostics.Process.Start(setting.SensorFolder);
            }
        }
    }
}
