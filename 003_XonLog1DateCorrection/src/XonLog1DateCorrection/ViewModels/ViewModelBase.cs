/*
 * Shared base for these view models. It provides the file dialog filters for videos and Log-1 text
 * files, access to the application's main window typed as MainWindow, and an async read of the
 * configured sensor folder. Disposal and logging come from DisposableBase and ILogEnabled.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Sensor.Settings;
using Lanvalor.SS2_Win.DateCorrection.Views;
using Microsoft.Win32;
using Reactive.Bindings;
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    public class ViewModelBase : DisposableBase, ILogEnabled
    {
        public const string VideoExtFilter = "Video Files (.MP4, .MOV)|*.MP4;*.MOV";
        public const string Log1ExtFilter = "Log-1 Files (.txt)|*.txt";
        public MainWindow MainView
        {
            // Evaluated on every access. It yields null when the application's main window is not
            // a MainWindow.
            get { return Application.Current.MainWindow as MainWindow; }
        }

        /// <summary>
        /// Loads UtilitySetting on every call. The page view model uses the folder as the Log-1
        /// dialog's starting directory.
        /// </summary>
        public async Task<string> XonSaveDirAsync()
        {
            UtilitySetting setting = await Setting.LoadAsync<UtilitySetting>();
            return setting.SensorFolder;
        }
        public ViewModelBase()
        {

        }
    }
}
