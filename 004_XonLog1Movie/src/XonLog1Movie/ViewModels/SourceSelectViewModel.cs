/*
 * Lists movie files from a folder and lets the user pick some of them. It then either builds a new
 * project from the picks or loads a saved project file. In both cases it hands the sensor data,
 * the ordered source list and the project to the parent view model, then moves the transitioner to
 * the next slide. Folder selection saves the folder to settings and runs ScanMoviesAsync on a
 * worker thread, which fills SourceItems through the scheduler and preselects files already in the
 * parent's project. GoNextCommand sorts the chosen items by local start time, checks their
 * continuity, loads sensor data and then GPS data. Both command handlers do nothing until
 * ParentViewModel holds a value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Microsoft.Win32;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Nito.AsyncEx;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemes.Wpf.Transitions;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Controls;
using Lanvalor.SS2_Win.Shell;
using Lanvalor.SS2_Win.Media;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Settings;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Gps;

namespace Lanvalor.SS2_Win.ViewModels
{
    /// <summary>
    /// 動画ファイルの選択
    /// </summary>
    public class SourceSelectViewModel : DisposableBase, ILogEnabled
    {
        /// <summary>
        /// 親MainWindowViewModel
        /// </summary>
        public ReactiveProperty<MainWindowViewModel> ParentViewModel { get; }

        /// <summary>
        /// 選択された動画のリスト（サムネイル付き）
        /// </summary>
        public ReactiveCollection<SourceItemWithThumbnail> SourceItems { get; }

        /// <summary>
        /// 現在選択されている項目数
        /// </summary>
        public ReactiveProperty<int> SelectedCount { get; }

        /// <summary>
        /// リスト項目が選択されたときの項目
        /// </summary>
        public ReactiveProperty<SourceItemWithThumbnail> ActiveItem { get; }

        /// <summary>
        /// リスト項目のアイテムサイズ
        /// </summary>
        public ReactiveProperty<int> ItemSize { get; }

        /// <summary>
        /// mp4タイムスタンプからローカルタイムに変換する際にUTCと仮定するか
        /// mp4のタイムスタンプは規格上UTC0タイムとなる。
        /// カメラの内部時計設定によってはタイムスタンプがローカルタイムになる場合があるので、
        /// ローカルタイムと解釈があるようにしてある
        /// </summary>
        public ReactiveProperty<bool> IsItemDateUtc { get; }

        /// <summary>
        /// 連続した複数ファイルの選択を許可
        /// </summary>
        public ReactiveProperty<bool> AllowMultifileSelect { get; }

        /// <summary>
        /// フォルダ監視中以外だけtrue
        /// </summary>
        private ReactiveProperty<bool> ScanMoviesIdle { get; }

        /// <summary>
        /// フォルダ選択ダイアログの表示
        /// </summary>
        public AsyncReactiveCommand SelectFolderCommand { get; }

        /// <summary>
        /// 動画ファイルの一覧取得コマンド
        /// </summary>
        public AsyncReactiveCommand ScanMoviesCommand { get; }

        /// <summary>
        /// プロジェクトファイルの読込
        /// </summary>
        public AsyncReactiveCommand LoadProjectCommand { get; }

        /// <summary>
        /// センサ値ロードと選択されたファイルの確認
        /// </summary>
        public AsyncReactiveCommand GoNextCommand { get; }

        /// <summary>
        /// ctor
        /// </summary>
        public SourceSelectViewModel()
        {
            // ParentViewModel starts with a null value, so the command handlers return early until
            // a MainWindowViewModel is assigned; AttachTo ties each property's disposal to this
            // instance.
            ParentViewModel = new ReactiveProperty<MainWindowViewModel>().AttachTo(this);
            SourceItems = new ReactiveCollection<SourceItemWithThumbnail>().AttachTo(this);
            SelectedCount = new ReactiveProperty<int>(0, ReactivePropertyMode.Default).AttachTo(this);
            ActiveItem = new ReactiveProperty<SourceItemWithThumbnail>().AttachTo(this);
            // 256 is only the starting size; every scan overwrites it with settings.ThumbnailSize.
            ItemSize = new ReactiveProperty<int>(256, ReactivePropertyMode.Default).AttachTo(this);
            IsItemDateUtc = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AttachTo(this);
            AllowMultifileSelect = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AttachTo(this);
            ScanMoviesIdle = new ReactiveProperty<bool>(true, ReactivePropertyMode.Default);

            // The folder-selection and scan commands both take their CanExecute from
            // ScanMoviesIdle, so they are enabled or disabled together.
            SelectFolderCommand = ScanMoviesIdle.ToAsyncReactiveCommand().AttachTo(this);
            // The parameter is cast with as, so a non-FrameworkElement parameter becomes null and
            // the folder picker then opens without an owner window.
            SelectFolderCommand.Subscribe(owner => OnSelectFolderCommand(owner as FrameworkElement)).AttachTo(this);
            ScanMoviesCommand = ScanMoviesIdle.ToAsyncReactiveCommand().AttachTo(this);
            // Task.Run moves the scan off the UI thread, which is why ScanMoviesAsync changes
            // SourceItems only through the scheduler-aware methods.
            ScanMoviesCommand.Subscribe(_ => Task.Run(ScanMoviesAsync)).AttachTo(this);
            // This command has no CanExecute source, so unlike the others it does not depend on
            // the scan state or the selection count.
            LoadProjectCommand = new AsyncReactiveCommand().AttachTo(this);
            LoadProjectCommand.Subscribe(owner => OnLoadProjectCommand(owner as SlideViewBase)).AttachTo(this);
            // Next is enabled only while SelectedCount is above zero. SelectedCount is written
            // from the worker-thread scan, so CanExecute changes are marshalled back to the UI
            // dispatcher.
            GoNextCommand = SelectedCount.Select(c => c > 0).ObserveOnUIDispatcher().ToAsyncReactiveCommand().AttachTo(this);
            GoNextCommand.Subscribe(owner => OnGoNextCommand(owner as SlideViewBase)).AttachTo(this);
        }

        /// <summary>
        /// 次ページの表示
        /// </summary>
        private async Task OnGoNextCommand(SlideViewBase owner)
        {
            // The owner is needed for the dialogs and the slide transition, and the parent is
            // where the results are stored.
            if (owner == null || ParentViewModel.Value == null) { return; }

            // Items are converted with the page's current UTC flag and sorted ascending by local
            // start time, as CheckItemContinuity requires. The length check covers selection flags
            // having been cleared after the command was enabled.
            var selectedSources = SourceItems.Where(i => i.IsSelected.Value).Select(i => i.ToSourceItem(this.IsItemDateUtc.Value)).OrderBy(i => i.ItemLocalDate).ToArray();
            if (selectedSources.Length < 1) { return; }

            var settings = await Setting.LoadAsync<SourceSetting>();

            // ファイルの連続性チェック
            if (!CheckItemContinuity(selectedSources, settings.MaxGapSeconds))
            {
                // A continuity failure stops before any sensor or GPS loading, so the parent is
                // left unchanged.
                await owner.ShowErrorDialog(Properties.Resources.SourceSelect_ContinuityError);
                return;
            }

            // 振動データ取得
            var sensorManager = new SensorDataManager();
            // Sensor settings are loaded before LoadSensorDataAsync asks the manager for its save
            // folder and builds data lines.
            await sensorManager.LoadSettingsAsync();
            var errorSensor = await LoadSensorDataAsync(sensorManager, selectedSources);
            // OMIT_DEVICE_TO_GPS is treated like OK and shows nothing. Other sensor errors only
            // show a message, and processing continues because GPS may still supply data.
            if (errorSensor != SensorDataManager.ERROR_CODE.OK && errorSensor != SensorDataManager.ERROR_CODE.OMIT_DEVICE_TO_GPS)
            {
                await owner.ShowMessageDialog(SensorDataManager.GetErrorMessage(errorSensor));
            }

            // GPSデータ取得
            var errorGps = await LoadGpsDataAsync(sensorManager, selectedSources);
            // Every GPS error is logged, but only MightNotFirst is shown to the user; the other
            // codes continue silently.
            if (errorGps != GpsModel.GPS_ERROR_CODE.Success)
            {
                this.LogError("LoadGps error. Message={Message}", (object)GpsModel.GetErrorMessage(errorGps), "OnGoNextCommand");
                if (errorGps == GpsModel.GPS_ERROR_CODE.MightNotFirst)
                {
                    // 範囲外以外はネットワーク切断。GPSが無くても大丈夫なので表示しない
                    await owner.ShowMessageDialog(GpsModel.GetErrorMessage(errorGps));
                }
            }

            // GPS、センサどちらのデータも無い時
            if (!sensorManager.HasData && !sensorManager.Gps.HasData)
            {
                // With neither sensor nor GPS data, the method leaves without touching the parent
                // or moving to the next slide.
                return;
            }

            // The parent's sensor manager is replaced, and its source list is cleared and refilled
            // in the sorted order.
            ParentViewModel.Value.SensorData = sensorManager;
            ParentViewModel.Value.Source.Clear();
            ParentViewModel.Value.Source.AddRange(selectedSources);

            // The new project records the UTC flag and file lists so OnLoadProjectCommand can
            // rebuild this state later. One SensorDeviceInfo is added per device index, from 0 to
            // GetDeviceNum() minus 1.
            var project = new ProjectInfo();     // デフォルトのプロジェクト情報を設定
            project.Movie.IsItemDateUtc = this.IsItemDateUtc.Value;
            project.Movie.FileNames = selectedSources.Select(s => s.FullPath).ToArray();
            // GPS file names come from the manager after loading. When this array is empty, a
            // later project load skips GPS entirely.
            project.Gps.FileNames = sensorManager.Gps.GetDataFiles();
            for (var i = 0; i < sensorManager.GetDeviceNum(); i++)
            {
                var sensor = new ProjectInfo.SensorDeviceInfo();
                sensor.Serial = sensorManager.GetDeviceSerial(i);
                sensor.FileNames = sensorManager.GetDataFiles(i);
                project.Sensors.Add(sensor);
            }
            ParentViewModel.Value.Project = project;

            // The slide moves only after the parent has been fully populated.
            Transitioner.MoveNextCommand.Execute(null, owner);
        }

        /// <summary>
        /// プロジェクトファイル読込
        /// </summary>
        private async Task OnLoadProjectCommand(SlideViewBase owner)
        {
            if (owner == null || ParentViewModel.Value == null) { return; }
            var settings = await Setting.LoadAsync<SourceSetting>();

            // プロジェクトファイルの取得
            var window = Window.GetWindow(owner);
            // The filter becomes the resource text, a bar, then "*" plus the extension. With
            // AddExtension, a name typed without an extension gets DefaultExt appended.
            var dialog = new OpenFileDialog
            {
                InitialDirectory = settings.ProjectFolder,
                AddExtension = true,
                CheckPathExists = true,
                Filter = Properties.Resources.SourceSelect_ProjectFileFilter + "|*" + ProjectInfo.DefaultExt,
                DefaultExt = ProjectInfo.DefaultExt
            };
            // ShowDialog returns a nullable bool, and both cancel (false) and null count as
            // cancel. The owner window is used when one can be found.
            if (!(window != null ? dialog.ShowDialog(window) : dialog.ShowDialog()).GetValueOrDefault()) { return; }
            var saveFolder = Path.GetDirectoryName(dialog.FileName);
            // The folder is written back only when it changed, so the next dialog opens there. It
            // is saved even if loading the file fails afterwards.
            if (settings.ProjectFolder != saveFolder)
            {
                settings.ProjectFolder = saveFolder;
                await Setting.SaveAsync(settings);
            }

            // Any exception in this block is logged and reported with one generic error dialog,
            // with no transition. That includes a missing movie file, an invalid source or a
            // project read failure.
            try
            {
                // プロジェクトファイル読込
                var project = await Persistence.LoadAsync<ProjectInfo>(dialog.FileName);

                // 動画ファイル読込
                var selectedSources = new List<SourceItem>();
                foreach (var filepath in project.Movie.FileNames)
                {
                    // 一覧表示で読んでいるものを再利用
                    var item = SourceItems.FirstOrDefault(i => i.FullPath == filepath);
                    // An item already scanned into the list is reused by exact full-path match,
                    // which avoids reading its media info again. Otherwise the item is rebuilt the
                    // same way the scan builds one, but without a thumbnail.
                    if (item == null)
                    {
                        // なければ取得
                        if (!File.Exists(filepath)) { throw new FileNotFoundException("Not Found", filepath); }
                        item = new SourceItemWithThumbnail
                        {
                            FullPath = filepath,
                            FileName = Path.GetFileName(filepath),
                            MediaInfo = MediaFoundation.GetMediaFileInfo(filepath)
                        };
                        if (!item.IsValidSource())
                        {
                            throw new InvalidOperationException(string.Format("Invalid Source. Filename={0}", filepath));
                        }
                        // The raw MP4 creation time is kept here. ToSourceItem converts it with
                        // the project's saved UTC flag, not the page's current IsItemDateUtc.
                        item.ItemStraightDate = Mp4Util.GetCreationTime(item.FullPath);
                    }
                    // Sources keep the order stored in the project file; unlike GoNext, no sorting
                    // or continuity check is done.
                    selectedSources.Add(item.ToSourceItem(project.Movie.IsItemDateUtc));
                }
                var sensorManager = new SensorDataManager();
                await sensorManager.LoadSettingsAsync();
                // 動画ファイル時刻情報のセット
                foreach (var s in selectedSources)
                {
                    // Movie time ranges are registered before the sensor files are read, the same
                    // order LoadSensorDataAsync uses.
                    sensorManager.AddMovieTime(s.ItemLocalDate, s.MediaInfo.Duration);
                }
                //  振動データ読込
                var errorSensor = sensorManager.LoadSensorDataWithFileNames(project.Sensors.SelectMany(s => s.FileNames).ToArray());
                // Unlike GoNext, a sensor error here aborts the load with an error dialog. The
                // return inside the try leaves the parent unchanged.
                if (errorSensor != SensorDataManager.ERROR_CODE.OK && errorSensor != SensorDataManager.ERROR_CODE.OMIT_DEVICE_TO_GPS)
                {
                    await owner.ShowErrorDialog(SensorDataManager.GetErrorMessage(errorSensor));
                    return;
                }

                // ネットワークを見てるときは読み込まない
                if (project.Gps.FileNames.Length > 0)
                {
                    //  GPS読込
                    var errorGps = sensorManager.Gps.LoadGpsFileWithFileNames(project.Gps.FileNames);
                    // A GPS load failure also shows a message and returns before the parent is
                    // updated.
                    if (errorGps != GpsModel.GPS_ERROR_CODE.Success)
                    {
                        await owner.ShowMessageDialog(GpsModel.GetErrorMessage(errorGps));
                        return;
                    }
                }

                // The parent is written only after every load succeeded, and the loaded project
                // object itself becomes the parent's project.
                ParentViewModel.Value.SensorData = sensorManager;
                ParentViewModel.Value.Source.Clear();
                ParentViewModel.Value.Source.AddRange(selectedSources);
                ParentViewModel.Value.Project = project;
                this.LogDebug("LoadProject succeeded.");
            }
            catch (Exception ex)
            {
                this.LogError(ex, "LoadProject failed. FileName={FileName}", (object)dialog.FileName, "OnLoadProjectCommand");
                await owner.ShowErrorDialog(Properties.Resources.SourceSelect_LoadProjectError);
                return;
            }

            // Reached only when the try block finished without returning or throwing.
            Transitioner.MoveNextCommand.Execute(null, owner);
        }

        /// <summary>
        /// 表示リストのクリア
        /// </summary>
        public void ClearItems()
        {
            // The count and active item are reset before the list is cleared. ClearOnScheduler
            // lets this run from the scan's worker thread.
            SelectedCount.Value = 0;
            ActiveItem.Value = null;
            SourceItems.ClearOnScheduler();
        }

        /// <summary>
        /// フォルダ選択ダイアログの表示
        /// </summary>
        private async Task OnSelectFolderCommand(FrameworkElement owner)
        {
            // The owner is optional; without a window, the picker receives IntPtr.Zero as its
            // parent handle.
            var window = owner != null ? Window.GetWindow(owner) : null;
            var settings = await Setting.LoadAsync<SourceSetting>();

            // フォルダ選択ダイアログを表示
            string folder = null;
            try
            {
                // The native handle from WindowInteropHelper makes the WPF window the picker's
                // owner, and the picker starts in the last saved movie folder.
                folder = Shell.FileDialog.ShowFolderPicker(window != null ? new System.Windows.Interop.WindowInteropHelper(window).Handle : IntPtr.Zero, settings.MovieFolder);
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and folder stays null, so no save or scan
                // follows.
                this.LogError(ex, "ShowFolderPicker failed.");
            }

            // ファイルリストを更新
            if (!string.IsNullOrEmpty(folder))
            {
                if (settings.MovieFolder != folder)
                {
                    settings.MovieFolder = folder;
                    await Setting.SaveAsync(settings);
                }

                // Awaiting the scan keeps this command executing until the list is rebuilt.
                await Task.Run(ScanMoviesAsync);
            }
        }

        /// <summary>
        /// リストアイテムの取得と表示
        /// </summary>
        private async Task ScanMoviesAsync()
        {
            // Every scan starts from an empty list, so previous selections survive only if the
            // parent's project lists those files.
            ClearItems();

            // ファイルリストを更新
            var settings = await Setting.LoadAsync<SourceSetting>();
            // Settings are read again on every scan, so thumbnail size and the multi-file option
            // follow the current settings.
            ItemSize.Value = settings.ThumbnailSize;
            AllowMultifileSelect.Value = settings.AllowMultifileSelect;

            // The file names of the parent's current project become the preselection, and an empty
            // array is used when the chain yields null.
            var selectedFiles = ParentViewModel?.Value.Project.Movie.FileNames ?? new string[] { };
            var selectedCount = 0;

            try
            {
                var di = new DirectoryInfo(settings.MovieFolder);
                // MovieSearchPattern is a semicolon-separated list, and each pattern is enumerated
                // in its own pass. For example, "*.mp4;*.mov" gives two passes over the folder.
                var patterns = settings.MovieSearchPattern.Split(';');
                foreach (var pat in patterns)
                {
                    foreach (var fi in di.EnumerateFiles(pat))
                    {
                        // Each file has its own try, so one unreadable file is logged and skipped
                        // while the scan continues.
                        try
                        {
                            // 動画ファイルの取得
                            var item = new SourceItemWithThumbnail
                            {
                                FullPath = fi.FullName,
                                FileName = fi.Name,
                                MediaInfo = MediaFoundation.GetMediaFileInfo(fi.FullName)
                            };
                            // Files that fail IsValidSource are skipped without a log entry.
                            if (!item.IsValidSource()) { continue; }
                            item.ItemStraightDate = Mp4Util.GetCreationTime(item.FullPath);
                            this.LogDebug("Movie Information: FileName={FileName} Mp4Date={Mp4Date} Duration={Duration}", item.FileName, item.ItemStraightDate, item.MediaInfo.Duration);

                            // サムネイルの取得
                            item.Thumbnail = ShellThumbnail.GetImage(item.FullPath, settings.ThumbnailSize, settings.ThumbnailSize);

                            // 保存済みプロジェクトに含まれているファイルは選択済みとする
                            item.IsSelected.Value = selectedFiles.Any(l => (l == item.FullPath));

                            // リストに追加する
                            SourceItems.AddOnScheduler(item);
                            // The selection count is kept locally and published once after the
                            // loop, so GoNextCommand's enabled state changes once per scan.
                            if (item.IsSelected.Value) { ++selectedCount; }
                        }
                        catch (Exception ex)
                        {
                            this.LogError(ex, "Open failed. FileName={FileName}", (object)fi, "ScanMoviesAsync");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A folder-level failure, such as a missing or empty MovieFolder, ends the scan;
                // items added so far stay in the list.
                this.LogError(ex, "Scan failed. Directory={Directory}", (object)settings.MovieFolder, "ScanMoviesAsync");
            }

            // プロジェクトに含まれているファイルは選択済みにする
            SelectedCount.Value = selectedCount;
        }

        /// <summary>
        /// ファイルの連続性をチェックする
        /// </summary>
        /// <param name="items">SourceItemリスト。開始時刻で昇順ソートしておいてください。</param>
        /// <param name="maxgap">許容する最大ギャップ(秒)</param>
        /// <returns>すべてのファイルが連続していればTrue</returns>
        private bool CheckItemContinuity(IList<SourceItem> items, int maxgap)
        {
            // 1個の時は「順序」という考えがないので連続とみなす
            if (items.Count == 1) { return true; }

            // lastDate is the end of the previous file, its start plus its duration. For example,
            // a file starting at 10:00:00 and lasting 5 minutes ends at 10:05:00; a next file at
            // 10:05:02 gives a gap of 2. Callers pass at least one item.
            var lastDate = items[0].ItemLocalDate + items[0].MediaInfo.Duration;
            // Format fields are always compared against the first item, while the time gap is
            // measured from the previous item's end.
            for (var i = 1; i < items.Count; i++)
            {
                // フォーマット違いのファイルをチェックする
                if (items[i].MediaInfo.Width != items[0].MediaInfo.Width
                    || items[i].MediaInfo.Height != items[0].MediaInfo.Height
                    || items[i].MediaInfo.PixelAspectRatio != items[0].MediaInfo.PixelAspectRatio
                    || items[i].MediaInfo.VideoRotation != items[0].MediaInfo.VideoRotation)
                {
                    this.LogWarning("Video format mismatch.", "CheckItemContinuity");
                    return false;
                }
                if (items[i].MediaInfo.SamplesPerSecond != items[0].MediaInfo.SamplesPerSecond
                    || items[i].MediaInfo.NumChannels != items[0].MediaInfo.NumChannels)
                {
                    this.LogWarning("Audio format mismatch.", "CheckItemContinuity");
                    return false;
                }

                // 時刻はオーバーラップしてたらだめ。ギャップは
                var gap = (items[i].ItemLocalDate - lastDate).TotalSeconds;
                // The tolerance is symmetric. With maxgap 3, a start at 10:04:55 after an end at
                // 10:05:00 gives -5, which is below -3 and fails as an overlap; -2 would pass.
                if (gap < -maxgap)
                {
                    this.LogWarning("Overlapped videos.", "CheckItemContinuity");
                    return false;
                }
                if (gap > maxgap)
                {
                    this.LogWarning("Gap between videos is too large. {Gap:f0} > {Limit}(sec)", gap, maxgap, "CheckItemContinuity");
                    return false;
                }
                // The end time moves forward only after the item passed every check.
                lastDate = items[i].ItemLocalDate + items[i].MediaInfo.Duration;
            }
            return true;
        }

        /// <summary>
        /// 振動データを非同期で読み込む
        /// </summary>
        private async Task<SensorDataManager.ERROR_CODE> LoadSensorDataAsync(SensorDataManager sensorManager, IEnumerable<SourceItem> src)
        {
            try
            {
                // ファイル読み込み
                sensorManager.ClearData();
                // Time ranges are registered in the order given, which GoNext has already sorted,
                // before the sensor data lines are created.
                foreach (var item in src)
                {
                    sensorManager.AddMovieTime(item.ItemLocalDate, item.MediaInfo.Duration);
                }
                var saveDir = await sensorManager.GetUtilitySaveFolderAsync();
                // The save folder is fetched on the calling context, then the heavy
                // CreateSensorDataLineAll runs on the thread pool.
                var retValue = await Task.Run(() => { return sensorManager.CreateSensorDataLineAll(saveDir); });
                return retValue;
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Load failed.", "LoadSensorDataAsync");
                // Any exception is mapped to ERROR_OTHERS, which GoNext shows as a message before
                // going on to load GPS.
                return SensorDataManager.ERROR_CODE.ERROR_OTHERS;
            }
        }

        /// <summary>
        /// GPSデータを非同期で読み込む
        /// </summary>
        private async Task<GpsModel.GPS_ERROR_CODE> LoadGpsDataAsync(SensorDataManager sensorManager, IEnumerable<SourceItem> src)
        {
            // 最初の動画ファイルのデータを読み込む
            try
            {
                // Only the first movie is used for GPS, the earliest one after GoNext's sort, with
                // its start time and duration. An empty sequence throws here and ends in the
                // Exception code.
                var item = src.First();
                return await Task.Run(() => { return sensorManager.Gps.LoadGpsFile(item.FullPath, item.ItemLocalDate, item.MediaInfo.Duration); });
            }
            catch (Exception ex)
            {
                this.LogError(ex, "Load failed.", "LoadGpsDataAsync");
                // Exception is not MightNotFirst, so GoNext only logs this case without showing a
                // dialog.
                return GpsModel.GPS_ERROR_CODE.Exception;
            }
        }
    }
}
