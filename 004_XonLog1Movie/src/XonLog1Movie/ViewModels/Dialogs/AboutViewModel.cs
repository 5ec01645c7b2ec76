/*
 * Backs the About dialog by showing the entry assembly's version as a three-part string and
 * offering a command that opens the license link from the resources. Every property and the
 * command subscription are attached to the instance, so disposing it releases them all.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Properties;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reflection;

namespace Lanvalor.SS2_Win.ViewModels.Dialogs
{
    /// <summary>
    /// About ダイアログのビューモデル
    /// </summary>
    public class AboutViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        #region リアクティブプロパティ

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        public ReactiveProperty<string> VersionString { get; }
        public ReactiveCommand LicenseInfoCommand { get; }

        #endregion

#pragma warning disable CS1591
        public AboutViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);

            //Assembly.GetName().Versionだと4要素になってしまうのでMajorMinorBuildで利用する
            var version = Assembly.GetEntryAssembly().GetName().Version;
            VersionString = new ReactiveProperty<string>($"{version.Major}.{version.Minor}.{version.Build}", ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            LicenseInfoCommand = new ReactiveCommand().AttachTo(this);
            LicenseInfoCommand.Subscribe(_ => OnLicenseInfoCommand()).AttachTo(this);
        }

#pragma warning restore CS1591
        #region コマンドハンドラ

        private void OnLicenseInfoCommand()
        {
            // The resource string goes straight to Process.Start, so the shell opens it with
            // whatever handler is registered for it.
            System.Diagnostics.Process.Start(Lanvalor.SS2_Win.Properties.Resources.About_LicenseLink);
        }

        #endregion
    }
}
