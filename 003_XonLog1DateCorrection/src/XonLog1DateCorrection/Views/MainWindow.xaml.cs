/*
 * Main window code-behind that moves a content frame through four page URIs in a fixed order and
 * fades each new page in. The Prev and Next buttons use the frame's history when they can.
 * Otherwise they step to the neighbouring URI in the list, clamped to its ends. The window also
 * creates one shared SmallProgressControl on first request and routes its show, close and value
 * events to a progress popup. The popup's Cancel button cancels that control's current token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Interop;

namespace Lanvalor.SS2_Win.DateCorrection.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        public ViewModels.MainWindowViewModel ViewModel { get; private set; }

        /// <summary>
        /// Order matters: Prev, Next and JumpPage all treat a page's position in this list as its
        /// page number, and index 0 is the page the frame loads first.
        /// </summary>
        private System.Collections.Generic.List<System.Uri> _uriList = new System.Collections.Generic.List<System.Uri>(){
            new System.Uri("Views/PageMenu.xaml", UriKind.Relative),
            new System.Uri("Views/PageVideo.xaml", UriKind.Relative),
            new System.Uri("Views/PageLog1_Nodate.xaml", UriKind.Relative),
            new System.Uri("Views/PageLog1.xaml", UriKind.Relative),
        };

        public SmallProgressControl smallProgressControl;

        private System.Windows.Navigation.NavigationService _navi;

        public MainWindow()
        {
            this.ViewModel = new ViewModels.MainWindowViewModel();

            // Set before InitializeComponent, so resource strings looked up by the window from
            // here on use the current UI culture.
            Properties.Resources.Culture = CultureInfo.CurrentUICulture;

            InitializeComponent();


            // PART_Frame exists only after InitializeComponent, so the navigation service can only
            // be captured at this point.
            _navi = PART_Frame.NavigationService;
        }
        

        private void PART_Frame_Loaded(object sender, RoutedEventArgs e)
        {
            _navi.Navigate(_uriList[0]);
        }
        
        private void prevButton_Click(object sender, RoutedEventArgs e)
        {
            if (_navi.CanGoBack) {
                _navi.GoBack();
            }
            else {
                // If the current page is not in the list, FindIndex returns -1. The index then
                // becomes -2 and is clamped to 0, the first page.
                var index = _uriList.FindIndex(p => p == _navi.CurrentSource) - 1;
                if (index < 0) index = 0;
                if (index >= _uriList.Count()) index = _uriList.Count - 1;
                _navi.Navigate(_uriList[index]);
            }
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_navi.CanGoForward) {
                _navi.GoForward();
            }
            else {
                // An unknown page gives -1 + 1 = 0, the first page. On the last page, index 3, the
                // result 4 is clamped back to 3, which reloads that page.
                var index = _uriList.FindIndex(p => p == _navi.CurrentSource) + 1;
                if (index < 0) index = 0;
                if (index >= _uriList.Count()) index = _uriList.Count - 1;
                _navi.Navigate(_uriList[index]);
            }
        }

        /// <summary>
        /// Runs after every navigation, including moves through history, and fades the frame in
        /// from transparent to opaque over 700 ms.
        /// </summary>
        private void PART_Frame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            System.Windows.Media.Animation.DoubleAnimation anim = new System.Windows.Media.Animation.DoubleAnimation() {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(700)
            };
            PART_Frame.BeginAnimation(OpacityProperty, anim);
        }

        /// <summary>
        /// Change page
        /// </summary>
        /// <param name="index">Destination page</param>
        public void JumpPage(int index)
        {
            // There is no range check, so an index outside 0 to 3 makes the List indexer throw
            // ArgumentOutOfRangeException.
            _navi.Navigate(_uriList[index]);
        }
        
        /// <summary>
        /// The handlers are attached only when the control is first created, so later calls reuse
        /// them and are not subscribed twice. Each call then runs Show, which gives the control a
        /// new cancellation token source for the Cancel button to act on.
        /// </summary>
        public SmallProgressControl ShowSmallProgress(string message = "Please wait...")
        {
            if (smallProgressControl == null)
            {
                smallProgressControl = new SmallProgressControl();
                (smallProgressControl).EventShowProgressRing += (object sender, EventArgs arg) => {
                    var e = (SmallProgressControlArgs)arg;
                    ProgressRingBox_Message.Text = e.Message;
                    ProgressRingBox.IsOpen = true;
                };
                (smallProgressControl).EventCloseProgressRing += (object sender, EventArgs arg) => {
                    ProgressRingBox.IsOpen = false;
                };
                (smallProgressControl).EventSetProgressRingValue += (object sender, EventArgs arg) => {
                    var e = (SmallProgressControlArgs)arg;
                    ProgressRingBox_Message.Text = e.Message;
                    ProgressRingBox_Value.Text = e.Value.ToString("0") + "%";
                };

                ProgressRingBox_Cancel.Click += (object sender, RoutedEventArgs e) => {
                    smallProgressControl.cts.Cancel();
                };
            }
            smallProgressControl.Show(message);
            return smallProgressControl;
        }
    }
}
