/*
 * Gives the page menu three commands, each asking the main window to jump to a fixed page: 1, 2 or
 * 3. Page 0 is reached through the main window's Home command instead.
 */
using Lanvalor.SS2_Win.Common;
using System;
using System.Runtime.CompilerServices;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    class PageMenuViewModel : ViewModelBase
    {
        public Reactive.Bindings.ReactiveCommand JumpPageCommand1 { get; }
        public Reactive.Bindings.ReactiveCommand JumpPageCommand2 { get; }
        public Reactive.Bindings.ReactiveCommand JumpPageCommand3 { get; }

        public PageMenuViewModel()
        {
            JumpPageCommand1 = new Reactive.Bindings.ReactiveCommand().AttachTo(this);
            JumpPageCommand1.Subscribe(_ => MainView.JumpPage(1));
            JumpPageCommand2 = new Reactive.Bindings.ReactiveCommand().AttachTo(this);
            JumpPageCommand2.Subscribe(_ => MainView.JumpPage(2));

            JumpPageCommand3 = new Reactive.Bindings.ReactiveCommand().AttachTo(this);
            JumpPageCommand3.Subscribe(_ => MainView.JumpPage(3));
        }
    }
}
