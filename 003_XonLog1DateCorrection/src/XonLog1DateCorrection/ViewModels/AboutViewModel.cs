using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;
using System.Reflection;
using System.Diagnostics;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    public class AboutViewModel : DisposableBase, ILogEnabled
    {
        /// <summary>
        /// Starts empty. Nothing in this class sets it.
        /// </summary>
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; private set; }
        public ReactiveProperty<string> VersionString { get; private set; }
        public ReactiveCommand LicenseInfoCommand { get; private set; }

        public AboutViewModel()
        {
            this.ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            var v = Assembly.GetEntryAssembly().GetName().Version;
            this.VersionString = new ReactiveProperty<string>(
                $"{v.Major}.{v.Minor}.{v.Build}", ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe
            ).AttachTo(this);

            this.LicenseInfoCommand = new ReactiveCommand().AttachTo(this);
            this.LicenseInfoCommand.Subscribe(_ => this.OnLicenseInfoCommand()).AttachTo(this);
        }

        void OnLicenseInfoCommand()
        {
            // Process.Start hands the resource string to the shell, which opens it with whatever
            // application is registered for it.
            Process.Start(Properties.Resources.About_LicenseLink);
        }
    }
}
