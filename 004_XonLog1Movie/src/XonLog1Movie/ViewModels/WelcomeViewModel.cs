/*
 * Backs the welcome page with two actions. Import asks for a source folder and a destination
 * folder in a dialog and saves them to the source settings. It then copies files from the VIDEO,
 * JPG and GPS subfolders on a worker thread, behind a cancellable progress dialog, into folders
 * named after the first eight characters of each file name. Launch starts the utility program
 * found next to this assembly, waits for it to exit behind an indeterminate progress dialog, and
 * then reloads the utility settings. The launch command's enabled state comes from whether the
 * program file existed when the view model was built.
 */
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Settings;
using Lanvalor.SS2_Win.ViewModels.Dialogs;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Sensor.Settings;
using Lanvalor.SS2_Win.Views.Dialogs;
using MahApps.Metro.Controls.Dialogs;
using MaterialDesignThemes.Wpf;
using OxyPlot;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// 初期画面(ウェルカム画面)のビューモデル
    /// </summary>
    public class WelcomeViewModel : Common.DisposableBase, Common.ILogEnabled
    {
        private const string UtilityExeName = "XonLog1Utility.exe";
        private readonly string _utilityPath;
        private readonly BehaviorSubject<bool> _utilityExists;

        #region リアクティブプロパティ

        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        public AsyncReactiveCommand ImportSc1Command { get; }
        public AsyncReactiveCommand LaunchUtilityCommand { get; }

        #endregion

        #region プロパティ
        #endregion

#pragma warning disable CS1591
        public WelcomeViewModel()
        {
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            // The utility is looked up in the folder of the executing assembly, not in the current
            // working directory.
            _utilityPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), UtilityExeName);
            // The existence check runs once, here, and the subject feeds the launch command's
            // enabled state.
            _utilityExists = new BehaviorSubject<bool>(File.Exists(_utilityPath)).AttachTo(this);

            ImportSc1Command = new AsyncReactiveCommand().AttachTo(this);
            ImportSc1Command.Subscribe(owner => OnImportSc1Command(owner as SlideViewBase)).AttachTo(this);
            // ObserveOnUIDispatcher moves enabled-state changes onto the UI thread, where WPF
            // raises CanExecuteChanged.
            LaunchUtilityCommand = _utilityExists.ObserveOnUIDispatcher().ToAsyncReactiveCommand().AttachTo(this);
            LaunchUtilityCommand.Subscribe(owner => OnLaunchUtilityCommand(owner as SlideViewBase)).AttachTo(this);
        }
#pragma warning restore CS1591

        #region コマンドハンドラ

        private async Task OnImportSc1Command(SlideViewBase owner)
        {
            //繰り返し使いそうなので設定に記録する
            var setting = await Setting.LoadAsync<SourceSetting>();
            // The dialog fields are prefilled from the saved setting. Only a result of true
            // continues, so closing the dialog any other way leaves both the settings and the
            // files untouched.
            using (var vm = new ImportSc1ViewModel(owner))
            {
                vm.ParentViewModel.Value = ParentViewModel.Value;
                vm.Sc1Folder.Value = setting.Sc1Folder;
                vm.ImportFolder.Value = setting.ImportFolder;

                var result = await DialogHost.Show(new ImportSc1Dialog { DataContext = vm }) as bool?;
                if (result != true)
                    return;

                // The chosen folders are saved before copying starts, so they are kept even if the
                // import later fails or is canceled.
                setting.Sc1Folder = vm.Sc1Folder.Value;
                setting.ImportFolder = vm.ImportFolder.Value;
                await Setting.SaveAsync(setting);
            }

            var cts = new CancellationTokenSource();
            var token = cts.Token;
            // The final argument true makes the progress dialog cancelable, and its Canceled event
            // cancels the token that the import checks.
            var controller = await owner.ShowProgressDialog(Lanvalor.SS2_Win.Properties.Resources.Welcome_ImportSC1ProgressMessage,
                Lanvalor.SS2_Win.Properties.Resources.Welcome_ImportSC1ProgressTitle, true);
            controller.Canceled += (s, e) => cts.Cancel();
            controller.Minimum = 0;
            controller.Maximum = 1.0;

            try
            {
                // Because the token is also passed to Task.Run, a cancel that comes before the
                // task starts ends it with OperationCanceledException without ever calling
                // ImportSc1.
                await Task.Run(() => ImportSc1(setting.Sc1Folder, setting.ImportFolder, controller, token), token);
            }
            catch (OperationCanceledException)
            {
                this.LogInformation("Import canceled.");
            }
            catch (Exception e)
            {
                // Any other exception is only logged; for example, EnumerateFiles throws when one
                // of the VIDEO, JPG or GPS subfolders is missing. The progress dialog still closes
                // below.
                this.LogError(e, "Import failed");
            }
            await controller.CloseAsync();
            cts.Dispose();
        }

        // SC1からコピーする
        private void ImportSc1(string src, string dest, ProgressDialogController controller, CancellationToken token)
        {
            this.TraceMethodEnter();
            //コピー対象ファイルを列挙
            var targetFiles = new List<Tuple<string, string>>();
            // Files are collected first and copied afterwards so that the copy loop knows the
            // total count it needs for progress.
            foreach (var subfolder in new[] { "VIDEO", "JPG", "GPS" })
            {
                token.ThrowIfCancellationRequested();

                //src/VIDEOとかの下にあるファイルを列挙
                foreach (var srcfile in Directory.EnumerateFiles(Path.Combine(src, subfolder)))
                {
                    //ファイル名
                    var filename = Path.GetFileName(srcfile);                   
                    if (filename == null)
                        continue;

                    //ファイル名の先頭から撮影日を推測
                    var importDate = ExtractImportDate(filename);                   
                    // Files whose names do not start with eight characters followed by an
                    // underscore are skipped.
                    if (importDate == null)
                        continue;

                    //dest/撮影日/VIDEOのフォルダ下にファイルのパスを構成
                    var destfile = Path.Combine(dest, importDate, subfolder, filename);
                    
                    // コピー先に存在しない場合にコピー対象に加える
                    if (!File.Exists(destfile))
                    {
                        // Files already present at dest/prefix/subfolder/filename are left out, so
                        // running the import again copies only new files.
                        targetFiles.Add(new Tuple<string, string>(srcfile, destfile));
                    }
                }
            }

            //コピーを実行
            for (var ii = 0; ii < targetFiles.Count; ii++)
            {
                token.ThrowIfCancellationRequested();
                // Progress is (ii+1)/(Count+1), which stays below 1 inside the loop. With 3 files
                // it shows 0.25, 0.5 and 0.75, then 1.0 after the loop.
                controller.SetProgress((ii + 1) / (targetFiles.Count + 1.0));

                // CreateDirectory succeeds when the folder already exists, so it can run once for
                // every file.
                Directory.CreateDirectory(Path.GetDirectoryName(targetFiles[ii].Item2));
                this.LogDebug("Copy {Source} => {Destination}", targetFiles[ii].Item1, targetFiles[ii].Item2);
                // File.Copy does not overwrite, so a file that appears at the destination after
                // the scan makes it throw and ends the import.
                File.Copy(targetFiles[ii].Item1, targetFiles[ii].Item2);
            }

            controller.SetProgress(1.0);
            this.TraceMethodExit();
        }

        /// <summary>
        /// Returns the first eight characters when the ninth is an underscore, and null otherwise.
        /// ABCDEFGH_1.MP4 gives ABCDEFGH, while ABC_1.MP4 gives null.
        /// </summary>
        private static string ExtractImportDate(string filename)
        {
            if (filename.Length < 9 || filename[8] != '_')
                return null;
            return filename.Substring(0, 8);
        }

        // XonLog1Utilityを起動
        private async Task OnLaunchUtilityCommand(SlideViewBase owner)
        {
            var window = Window.GetWindow(owner);
            // The window handle becomes the parent of the error dialog that Windows shows if the
            // process cannot start.
            var helper = new WindowInteropHelper(window);
            var controller = await owner.ShowProgressDialog(Lanvalor.SS2_Win.Properties.Resources.Welcome_LaunchUtilityMessage, Lanvalor.SS2_Win.Properties.Resources.Welcome_LaunchUtilityTitle, false);
            // The dialog is not cancelable because its last argument is false, and it shows no
            // progress amount since only the utility's exit is awaited.
            controller.SetIndeterminate();
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo(_utilityPath)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(_utilityPath),
                    ErrorDialog = true,
                    ErrorDialogParentHandle = helper.Handle,
                };
                await Task.Run(
                    () =>
                    {
                        // Starting the process and both waits run on a worker thread so the UI
                        // stays responsive, which is why restoring the window from there goes
                        // through its Dispatcher.
                        using (var process = System.Diagnostics.Process.Start(startInfo))
                        {
                            const int HangUpTimeout = 5000;
                            // Waits at most 5000 ms for the utility to become idle, then restores
                            // the main window whether or not it did.
                            process.WaitForInputIdle(HangUpTimeout);
                            window.Dispatcher.Invoke(() => window.WindowState = WindowState.Normal);
                            process.WaitForExit();
                        }
                    });
                // Runs after the utility exits, so the utility settings are read again once the
                // external process has ended.
                await Setting.ReloadAsync<UtilitySetting>();
            }
            catch (Exception e)
            {
                this.LogError(e, "Launch failed");
            }
            await controller.CloseAsync();
            // Also runs after a failure, because every exception is caught above.
            window.WindowState = WindowState.Normal;
        }

        private void ChangeLocale()
        {
            // Toggles between English and Japanese: a tag containing ja switches to en-US, and any
            // other tag switches to ja-JP. ParentViewModel and its Language must both be set
            // first.
            if (ParentViewModel.Value.Language.Value.IetfLanguageTag.Contains("ja"))
                ParentViewModel.Value.SetLanguage("en-US");
            else
                ParentViewModel.Value.SetLanguage("ja-JP");
        }

        #endregion
    }
}
