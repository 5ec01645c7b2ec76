/*
 * Serves as the base for the slides a MaterialDesign Transitioner shows one at a time. Entering
 * and leaving the visual tree become select and deselect hooks. On first load it subscribes once
 * to the hosting window's Closing. Two class-wide routed commands move the Transitioner's
 * SelectedIndex, and helper methods show MahApps dialogs on the hosting window. Subclasses
 * override the virtual hooks, and each change of ParentViewModel is passed to
 * OnParentViewModelChanged.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MaterialDesignThemes.Wpf.Transitions;


namespace Lanvalor.SS2_Win.Controls
{
  /// <summary>
  /// メインウィンドウの Transitioner に並ぶスライドの基底クラスです。
  /// 親ビューモデルの受け渡し、スライドの選択・選択解除、ダイアログ表示を提供します。
  /// </summary>
  public class SlideViewBase : UserControl
  {
    /// <summary>
    /// 指定番号 (int) のスライドへ移動するコマンドです。
    /// </summary>
    public static readonly RoutedCommand JumpSlideCommand = new RoutedCommand(nameof(JumpSlideCommand), typeof(SlideViewBase));

    /// <summary>
    /// 現在のスライドから指定数 (int) だけ移動するコマンドです。
    /// </summary>
    public static readonly RoutedCommand JumpSlideRelativeCommand = new RoutedCommand(nameof(JumpSlideRelativeCommand), typeof(SlideViewBase));

    /// <summary>
    /// 親ビューモデル (MainWindowViewModel) です。
    /// </summary>
    public static readonly DependencyProperty ParentViewModelProperty = DependencyProperty.Register(
      nameof(ParentViewModel), typeof(object), typeof(SlideViewBase),
      new PropertyMetadata(null, (d, e) => ((SlideViewBase)d).OnParentViewModelChanged(e.NewValue)));

    private Window _hostingWindow;

    static SlideViewBase()
    {
      // Class bindings cover every slide, so either command raised inside any slide reaches
      // JumpSlide; a missing or non-int parameter makes the cast throw.
      CommandManager.RegisterClassCommandBinding(typeof(SlideViewBase),
        new CommandBinding(JumpSlideCommand, (s, e) => ((SlideViewBase)s).JumpSlide((int)e.Parameter, false)));
      CommandManager.RegisterClassCommandBinding(typeof(SlideViewBase),
        new CommandBinding(JumpSlideRelativeCommand, (s, e) => ((SlideViewBase)s).JumpSlide((int)e.Parameter, true)));
    }

    public SlideViewBase()
    {
      Loaded += (s, e) =>
      {
        // Loaded fires again whenever the slide re-enters the tree, so this guard adds the Closing
        // handler only once. If no window is found yet, a later Loaded tries again.
        if (_hostingWindow != null) return;
        _hostingWindow = Window.GetWindow(this);
        if (_hostingWindow != null) _hostingWindow.Closing += (ws, we) => OnHostingWindowClosing();
      };
    }

    public object ParentViewModel
    {
      get { return GetValue(ParentViewModelProperty); }
      set { SetValue(ParentViewModelProperty, value); }
    }

    protected virtual void OnParentViewModelChanged(object model)
    {
    }

    /// <summary>
    /// スライドが現在のスライドになったときに呼ばれます。
    /// </summary>
    protected virtual void OnViewSelected()
    {
    }

    /// <summary>
    /// スライドが現在のスライドでなくなったときに呼ばれます。
    /// </summary>
    protected virtual void OnViewDeselected()
    {
    }

    /// <summary>
    /// スライドを表示しているウィンドウが閉じるときに呼ばれます。
    /// </summary>
    protected virtual void OnHostingWindowClosing()
    {
    }

    // Transitioner は現在のスライドだけを表示するので、表示ツリーへの出入りが選択・選択解除になります。
    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
      base.OnVisualParentChanged(oldParent);
      // Select fires whenever the control now has a parent. Deselect fires only when it had one
      // and now has none.
      if (VisualTreeHelper.GetParent(this) != null)
      {
        OnViewSelected();
      }
      else if (oldParent != null)
      {
        OnViewDeselected();
      }
    }

    private void JumpSlide(int index, bool relative)
    {
      // Does nothing unless the slide is an item container of a Transitioner.
      if (ItemsControl.ItemsControlFromItemContainer(this) is Transitioner transitioner)
      {
        // A relative move adds to the current index, so from 2 a parameter of -1 gives 1. No range
        // check is done here.
        transitioner.SelectedIndex = relative ? transitioner.SelectedIndex + index : index;
      }
    }

    /// <summary>
    /// The hosting window must be a MetroWindow; any other window type makes this cast throw.
    /// </summary>
    private MetroWindow HostingWindow => (MetroWindow)Window.GetWindow(this);

    public async Task<bool> ShowConfirmDialog(string message)
    {
      var result = await HostingWindow.ShowMessageAsync(Properties.Resources.Dialog_Confirm, message, MessageDialogStyle.AffirmativeAndNegative);
      // Only the affirmative button counts as confirmation; every other result gives false.
      return result == MessageDialogResult.Affirmative;
    }

    public Task ShowErrorDialog(string message)
      => HostingWindow.ShowMessageAsync(Properties.Resources.Dialog_Error, message);

    public Task ShowMessageDialog(string message)
      => HostingWindow.ShowMessageAsync(Properties.Resources.App_Title, message);

    public Task<ProgressDialogController> ShowProgressDialog(string message, string title, bool isCancelable)
      => HostingWindow.ShowProgressAsync(title, message, isCancelable);
  }
}
