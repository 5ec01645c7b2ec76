/*
 * Drives the theme choice page with two flags, one for the original theme and one for the custom
 * theme, and a command that moves on to a following slide. The command can run while either flag
 * is true. Its handler picks the slide transition from the custom flag and does nothing until a
 * parent is set.
 */
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Transitions;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Settings;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using OxyPlot;

namespace Lanvalor.SS2_Win.ViewModels
{
    public class ThemeSelectViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        #region リアクティブプロパティ

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }
        
        public ReactiveProperty<bool> IsOriginalSelected { get; }
        public ReactiveProperty<bool> IsCustomSelected { get; }

        public ReactiveCommand GoNextCommand { get; }

        #endregion

#pragma warning disable CS1591
        public ThemeSelectViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            IsOriginalSelected = new ReactiveProperty<bool>(true, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            IsCustomSelected = new ReactiveProperty<bool>(false, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            // CombineLatest yields true when either flag is set. The argument true makes the
            // command start enabled before the first combined value arrives.
            GoNextCommand = IsOriginalSelected.CombineLatest(IsCustomSelected, (a, b) => a || b).ToReactiveCommand(true).AttachTo(this);

            GoNextCommand.Subscribe(owner => OnGoNextCommand(owner as FrameworkElement)).AttachTo(this);
        }
#pragma warning restore CS1591

        #region コマンドハンドラ

        /// <summary>
        /// owner is the command parameter cast to FrameworkElement, so it is null when the
        /// parameter has any other type.
        /// </summary>
        private void OnGoNextCommand(FrameworkElement owner)
        {
            if (ParentViewModel.Value == null)
                return;

            // A custom choice moves to the next transitioner slide. Otherwise the relative jump
            // command runs with 2, so the two choices lead to different slides.
            if (IsCustomSelected.Value)
                Transitioner.MoveNextCommand.Execute(null, owner);
            else
                SlideViewBase.JumpSlideRelativeCommand.Execute(2, owner);
        }
        #endregion
    }
}
