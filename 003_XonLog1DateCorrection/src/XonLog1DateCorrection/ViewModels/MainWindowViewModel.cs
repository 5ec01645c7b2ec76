/*
 * Exposes the main window's three toolbar commands. Home asks the main view to jump to page 0,
 * Help opens the help link resource through the shell, and About shows the about dialog in the
 * dialog host named "RootDialog". Each command and its subscription is attached to this view
 * model, so they are released with it.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.DateCorrection.Models;
using Lanvalor.SS2_Win.DateCorrection.Properties;
using Lanvalor.SS2_Win.DateCorrection.Views;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        public Reactive.Bindings.ReactiveCommand HomeCommand { get; }
        public Reactive.Bindings.ReactiveCommand HelpCommand { get; }
        public Reactive.Bindings.AsyncReactiveCommand AboutCommand { get; }


        public MainWindowViewModel()
        {
            HomeCommand = new ReactiveCommand().AttachTo(this);
            HomeCommand.Subscribe(_ => MainView.JumpPage(0)).AttachTo(this);

            HelpCommand = new ReactiveCommand().AttachTo(this);
            HelpCommand.Subscribe(_ => OnHelpCommand()).AttachTo(this);

            AboutCommand = new AsyncReactiveCommand().AttachTo(this);
            AboutCommand.Subscribe(_ => OnAboutCommand()).AttachTo(this);
        }
        private void OnHelpCommand()
        {
            // Process.Start hands the resource string to the shell, which opens it with the
            // default handler for that kind of target.
            System.Diagnostics.Process.Start(Resources.App_HelpLink);
        }

        private async Task OnAboutCommand()
        {
            // The using block disposes the about view model only after the awaited dialog has
            // closed. Its ParentViewModel receives this view model before the dialog is shown.
            using (var vm = new AboutViewModel())
            {
                vm.ParentViewModel.Value = this;
                await MaterialDesignThemes.Wpf.DialogHost.Show(new AboutDialog() { DataContext = vm }, "RootDialog");
            }
        }

        protected override void DisposeManaged()
        {
            LogUtil.TraceMethodEnter(this);
            LogUtil.TraceMethodExit(this);
        }
    }
}
