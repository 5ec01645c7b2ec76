/*
 * A minimal view model for the theme URL input page that holds only a reference to the main window
 * view model, attached so that disposing this instance releases it.
 */
using System.Reactive.Disposables;
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// テーマのURLを入力ビューモデル
    /// </summary>
    public class ThemeCustomViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        #region リアクティブプロパティ

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        #endregion

#pragma warning disable CS1591
        public ThemeCustomViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
        }
#pragma warning restore CS1591
    }
}
