/*
 * Main application window that loads stored settings synchronously to set the view model's
 * language, falling back to a default language if loading fails. Reload turns the stored window
 * placement into the Placement property, and Save writes Placement back by loading the whole
 * setting, replacing its placement and saving it. Settings errors are logged, not thrown.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using MahApps.Metro.Controls;
using MahApps.Metro.Native;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Settings;
using Lanvalor.SS2_Win.ViewModels;

namespace Lanvalor.SS2_Win.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MetroWindow, IWindowPlacementSettings, ILogEnabled
    {
        public MainWindowViewModel ViewModel { get; } = new MainWindowViewModel();

        public MainWindow()
        {
            try
            {
                var setting = TaskUtil.AwaitTaskSynchronously(Setting.LoadAsync<MainWindowSetting>);
                ViewModel.SetLanguage(setting.Language);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(this, ex, "Failed to set language.");
                ViewModel.SetLanguageByDefault();
            }

            InitializeComponent();
            // Passing the window as both target and settings routes MahApps' placement loading and
            // saving to Reload and Save below.
            WindowSettings.SetSave(this, this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Environment.OSVersion.Version.Major >= 10)
            {
                // The style is applied only if the resource resolves to a Style; otherwise the
                // default buttons stay.
                if (FindResource("MahApps.Metro.Styles.WindowButtonCommands.Win10") is Style win10Style)
                {
                    WindowButtonCommands.Style = win10Style;
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            LogUtil.TraceMethodEnter(this);
            try
            {
                // Dispose errors are logged and swallowed so base.OnClosing still runs.
                ViewModel.Dispose();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(this, ex, "An error occurred in Disposing.");
            }
            base.OnClosing(e);
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// A placement is valid only when its length field equals the marshalled struct size, so a
        /// default struct (length 0) fails.
        /// </summary>
        private static bool IsValidWindowPlacement(WINDOWPLACEMENT p) => p.length == Marshal.SizeOf(typeof(WINDOWPLACEMENT));

        public WINDOWPLACEMENT? Placement { get; set; }
        public void Reload()
        {
            LogUtil.TraceMethodEnter(this);
            try
            {
                var setting = TaskUtil.AwaitTaskSynchronously(Setting.LoadAsync<MainWindowSetting>);
                // If loading throws, Placement keeps its previous value.
                Placement = IsValidWindowPlacement(setting.WindowPlacement) ? setting.WindowPlacement : (WINDOWPLACEMENT?)null;
            }
            catch(Exception ex)
            {
                LogUtil.LogError(this, ex, "Failed to load setting.");
            }
            LogUtil.TraceMethodExit(this);
        }

        public void Save()
        {
            LogUtil.TraceMethodEnter(this);
            // Placement is read once here, so the async body saves the value current at call time.
            var place = Placement;
            TaskUtil.AwaitTaskSynchronously(async () =>
            {
                try
                {
                    var setting = await Setting.LoadAsync<MainWindowSetting>();
                    // A null placement is stored as the default struct, which Reload later rejects
                    // and turns back into null.
                    setting.WindowPlacement = place ?? default(WINDOWPLACEMENT);
                    await Setting.SaveAsync(setting);
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(this, ex, "Failed to save setting.");
                }
            });
            LogUtil.TraceMethodExit(this);
        }

        public bool UpgradeSettings { get; set; }
        public void Upgrade() => LogUtil.LogWarning(this, "Not implemented.");
    }
}
