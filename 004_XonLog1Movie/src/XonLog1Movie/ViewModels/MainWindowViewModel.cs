/*
 * Holds the main window state that other view models share: the UI language, a resources object
 * bound for localized strings, taskbar progress, and the loaded project, sources and sensor data.
 * Dialog and page view models receive this instance through their ParentViewModel and read
 * SensorData or call SetLanguage on it. Changing the language updates the static resource culture
 * and the sensor manager's culture, then forces a notification on Resources so bindings refresh.
 * The help command opens a link, and the about command shows a modal dialog.
 */
using MaterialDesignThemes.Wpf;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Properties;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Settings;
using Lanvalor.SS2_Win.ViewModels.Dialogs;
using Lanvalor.SS2_Win.Views.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Markup;
using System.Windows.Shell;
using System.Threading.Tasks;
using Lanvalor.SS2_Win.Common;
using OxyPlot;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// メインウィンドウのビューモデル
    /// </summary>
    public class MainWindowViewModel : Common.DisposableBase, Common.ILogEnabled
    {

        #region リアクティブプロパティ

        public ReactiveProperty<XmlLanguage> Language { get; }

        /// <summary>
        /// Wraps a single resources instance that is not replaced here, so a language switch
        /// reaches the bindings only through ForceNotify in the language methods.
        /// </summary>
        public ReactiveProperty<Properties.Resources> Resources { get; }

        //メインウィンドウの現在値
        public ReactiveProperty<TaskbarItemProgressState> ProgressState { get; }
        public ReactiveProperty<double> ProgressValue { get; }

        public ReactiveCommand HelpCommand { get; }
        public AsyncReactiveCommand AboutCommand { get; }
#endregion

        #region プロパティ
        public ProjectInfo Project { get; set; } = new ProjectInfo();
        public List<SourceItem> Source { get; } = new List<SourceItem>();
        /// <summary>
        /// Settable, so the whole manager can be swapped. The calibration dialog queries it for
        /// start-time offsets.
        /// </summary>
        public SensorDataManager SensorData { get; set; } = new SensorDataManager();

        #endregion

#pragma warning disable CS1591
        public MainWindowViewModel()
        {
            Language = new ReactiveProperty<XmlLanguage>().AttachTo(this);
            Resources = new ReactiveProperty<Properties.Resources>(new Properties.Resources(), mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            ProgressState = new ReactiveProperty<TaskbarItemProgressState>(TaskbarItemProgressState.None, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            ProgressValue = new ReactiveProperty<double>(0.0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            HelpCommand = new ReactiveCommand().AttachTo(this);
            HelpCommand.Subscribe(_ => OnHelpCommand()).AttachTo(this);

            // An AsyncReactiveCommand stays disabled while its returned task runs, so the About
            // dialog cannot be opened a second time while it is showing.
            AboutCommand = new AsyncReactiveCommand().AttachTo(this);
            AboutCommand.Subscribe(_ => OnAboutCommand()).AttachTo(this);
        }
#pragma warning restore CS1591
        #region コマンドハンドラ

        private void OnHelpCommand()
        {
            System.Diagnostics.Process.Start(Lanvalor.SS2_Win.Properties.Resources.App_HelpLink);
        }

        private async Task OnAboutCommand()
        {
            // Awaiting DialogHost.Show keeps the using block open until the dialog closes, and
            // only then is the dialog view model disposed.
            using (var vm = new AboutViewModel())
            {
                vm.ParentViewModel.Value = this;

                await DialogHost.Show(new AboutDialog { DataContext = vm });
            }
        }

        #endregion

        public void SetLanguage(string language)
        {
            Language.Value = XmlLanguage.GetLanguage(language);
            var culture = Language.Value.GetSpecificCulture();
            // Resources.Culture is static, so the new culture applies to every resource lookup in
            // the program, not just this window.
            Properties.Resources.Culture = culture;
            SensorDataManager.SetLanguage(culture);

            Resources.ForceNotify(); //★Cultureに関して更新を通知させたいのでForceNotifyが必要
        }
        public void SetLanguageByDefault()
        {
            var culture = CultureInfo.CurrentUICulture;
            Language.Value = XmlLanguage.GetLanguage(culture.Name);
            Properties.Resources.Culture = culture;
            SensorDataManager.SetLanguage(culture);

            Resources.ForceNotify(); //★Cultureに関して更新を通知させたいのでForceNotifyが必要
        }
    }
}
