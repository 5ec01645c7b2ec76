/*
 * Backs the About dialog: a slot for the parent view model, the application version text, and a
 * command that opens the license resource. AttachTo ties each property and the command
 * subscription to this object's disposal.
 */
using Microsoft.Win32;
using Reactive.Bindings;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization.Json;
using System.Diagnostics;
using System.Reflection;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Utility.Properties;

namespace Lanvalor.SS2_Win.Utility.ViewModels
{
    public class AboutViewModel : DisposableBase, ILogEnabled
    {
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        public ReactiveProperty<string> VersionString { get; }
        public ReactiveCommand LicenseInfoCommand { get; }

        public AboutViewModel()
        {
            //親ViewModel 
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);


            //アプリケーションバージョン
            Version AppVer = Assembly.GetEntryAssembly().GetName().Version;
            VersionString = new ReactiveProperty<string>(
                string.Format("{0}.{1}.{2}", AppVer.Major, AppVer.Minor, AppVer.Build),
                    ReactivePropertyMode.DistinctUntilChanged).AttachTo(this);

            //LicenseInfoボタン
            LicenseInfoCommand = new ReactiveCommand().AttachTo(this);
            LicenseInfoCommand
                .Subscribe(_ => OnLicenseInfoCommand())
                .AttachTo(this);

        }


        private void OnLicenseInfoCommand()
        {
            // Passes the resource string to Process.Start, so the shell opens it with its default
            // handler.
            Process.Start(Resources.About_LicenseLink);
        }
    }
}
