/*
 * View model for a page that shifts the timestamps of log files by renaming and moving them.
 * Choosing a date fills Log1FileList with matching log files from the save folder. Selecting a row
 * and opening a video turns the gap between the video's creation time and that log's start time
 * into a day count, an h:m:s part and a direction. Submit moves the selected file, or every listed
 * file, to a name and date folder built from its start time plus that offset, backing up each
 * source first. Each move is recorded in _UndoList, and Undo replays those records in reverse.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.DateCorrection.Models;
using Lanvalor.SS2_Win.DateCorrection.Views;
using Microsoft.Win32;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    class PageLog1ViewModel : ViewModelBase
    {
        /// <summary>
        /// 検索リスト上の選択状態
        /// </summary>
        public ReactiveProperty<bool> IsContextMenuEnabled { get; } //選択時に編集系コマンド使用可能になる

        /// <summary>
        /// log1 ファイル候補リストの選択位置
        /// </summary>
        public ReactiveProperty<int> DataSelectIndex { get; set; }

        /// <summary>
        /// 選択されたビデオファイルの情報
        /// </summary>
        public ReactiveProperty<VideoItem> CurrentVideo { get; }

        /// <summary>
        /// 編集対象の選択されたlog1ファイルの情報
        /// </summary>
        public ReactiveProperty<Log1FileItem> CurrentLog1 { get; }

        /// <summary>
        /// 抽出対象の日付
        /// </summary>
        public ReactiveProperty<DateTime> Search_Date { get; set; }

        /// <summary>
        /// UTCチェック
        /// </summary>
        public ReactiveProperty<bool> IsCheckUtc { get; set; }

        /// <summary>
        /// 新しい時刻まで必要な相対時刻 データの取得時刻で相対日時
        /// </summary>
        public ReactiveProperty<TimeSpan> NewDateTime_Relative_Time { get; }

        /// <summary>
        /// 相対時刻の日差
        /// </summary>
        public ReactiveProperty<int> NewDateTime_Relative_Days { get; set; }
        /// <summary>
        /// 修正方向
        /// </summary>
        public ReactiveProperty<bool> NewDateTime_RelativeAdvance { get; set; }
        /// <summary>
        /// すべてのファイルに反映するか
        /// </summary>
        public ReactiveProperty<bool> IsCheckAllFiles { get; set; }

        /// <summary>
        /// 抽出された候補ファイルリスト
        /// </summary>
        public ReactiveCollection<Log1FileItem> Log1FileList { get; set; }

        /// <summary>
        /// ビデオファイルを開くコマンド
        /// </summary>
        public ReactiveCommand OpenVideoFileCommand { get; }

        /// <summary>
        /// 適用コマンド
        /// </summary>
        public ReactiveCommand SubmitCommand { get; }

        /// <summary>
        /// 元に戻すコマンド
        /// </summary>
        public ReactiveCommand UndoCommand { get; }


        /// <summary>
        /// 適用タイムスタンプ情報（一括の場合複数となる）
        /// </summary>
        List<UndoItem> _UndoList = new List<UndoItem>();
        /// <summary>
        /// リストの選択有無
        /// </summary>
        ReactiveProperty<bool> _bSelectList { get; }

        /// <summary>
        /// Undo可能判定　trueならUndo可
        /// </summary>
        BehaviorSubject<bool> _bUndo { get; }

        /// <summary>
        /// Set to true at the start of every submit and set to false after the first accepted
        /// replacement, so the replace prompt appears at most once per submit.
        /// </summary>
        private bool rewriteAsk = true;

        //------------------------------------------------

        public PageLog1ViewModel()
        {
            // Starts false, so UndoCommand stays disabled until a submit succeeds and records at
            // least one move.
            _bUndo = new BehaviorSubject<bool>(false).AttachTo(this);

            // Enables the open-video and submit commands; it is kept equal to whether CurrentLog1
            // holds a row.
            _bSelectList = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            IsContextMenuEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            CurrentVideo = new ReactiveProperty<VideoItem>().AttachTo(this);

            CurrentLog1 = new ReactiveProperty<Log1FileItem>().AttachTo(this);
            CurrentLog1.Subscribe(v =>
            {
                _bSelectList.Value = CurrentLog1.Value != null;
            });

            // -1 means no row is selected. Because of RaiseLatestValueOnSubscribe, the subscriber
            // below runs at once with -1, before Log1FileList is assigned. That branch never
            // touches the list.
            DataSelectIndex = new ReactiveProperty<int>(-1, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            DataSelectIndex.Subscribe(v =>
            {
                IsContextMenuEnabled.Value = DataSelectIndex.Value >= 0;

                // Any non-negative index must be valid for Log1FileList, or the indexer throws.
                if (DataSelectIndex.Value >= 0)
                    CurrentLog1.Value = Log1FileList[DataSelectIndex.Value];
                else
                    CurrentLog1.Value = null;
            });

            Search_Date = new ReactiveProperty<DateTime>(DateTime.Today, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            // RaiseLatestValueOnSubscribe makes this run immediately, so today's files are listed
            // on construction. Every later date change reloads the list and clears the selection.
            Search_Date.Subscribe(async v =>
            {
                await OnSourceDateSelected();
            });
            NewDateTime_Relative_Time = new ReactiveProperty<TimeSpan>(TimeSpan.Zero, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            NewDateTime_Relative_Days = new ReactiveProperty<int>(0, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            NewDateTime_Relative_Days.Subscribe(v =>
            {
                // Clamps the day count to 0..99999. Writing back re-enters this subscriber, and
                // DistinctUntilChanged ends the loop once the value is in range. For example, -3
                // becomes 0, and the second pass sees 0 unchanged.
                NewDateTime_Relative_Days.Value = Math.Min(Math.Max(v, 0), 99999);
            }).AttachTo(this);
            NewDateTime_RelativeAdvance = new ReactiveProperty<bool>(true, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            IsCheckAllFiles = new ReactiveProperty<bool>(true, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);

            IsCheckUtc = new ReactiveProperty<bool>(true, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AttachTo(this);
            // Checked selects Local and unchecked selects Utc for the video's dtkind, and the
            // relative offset is recomputed from createdtime.
            IsCheckUtc.Subscribe(v =>
            {
                //UTCかLocalかによってファイルの表示時間が変わるため、表示しなおすように処理しています。

                if (CurrentVideo.Value != null)
                {
                    var video = CurrentVideo.Value;
                    // Setting CurrentVideo to the same object again would be filtered out as
                    // unchanged, so it is set to null first to force bindings to refresh.
                    CurrentVideo.Value = null;
                    video.dtkind = v ? System.DateTimeKind.Local : System.DateTimeKind.Utc;
                    setRelativeTime(video.createdtime);
                    CurrentVideo.Value = video;
                }
            });

            Log1FileList = new ReactiveCollection<Log1FileItem>();

            // Both commands can run only while a log row is selected.
            OpenVideoFileCommand = _bSelectList.ToReactiveCommand().AttachTo(this);
            OpenVideoFileCommand.Subscribe(_ => OnOpenVideoFileCommand());
            SubmitCommand = _bSelectList.ToReactiveCommand().AttachTo(this);
            SubmitCommand.Subscribe(_ => OnSubmitCommand());

            UndoCommand = _bUndo.ToReactiveCommand().AttachTo(this);
            UndoCommand.Subscribe(_ => _Undo());

            CurrentVideo.Value = null;
        }

        /// <summary>
        /// Cancelling the dialog leaves the current video untouched.
        /// </summary>
        public async void OnOpenVideoFileCommand()
        {
            var dialog = new OpenFileDialog()
            {
                Filter = VideoExtFilter
            };
            if (dialog.ShowDialog() == true)
            {
                await OnChangeCurrentVideoFile(dialog.FileName);
            }

        }

        /// <summary>
        /// ビデオファイルの変更処理
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public async Task<bool> OnChangeCurrentVideoFile(string filename)
        {
            // Cleared first, so a failed load leaves CurrentVideo null and the method returns
            // false.
            CurrentVideo.Value = null;

            VideoItem item = new VideoItem();
            if (await item.GetVideoInfo(filename, true))
            {
                // When UTC is unchecked, the dtkind set by GetVideoInfo is kept.
                if (IsCheckUtc.Value)
                    item.dtkind = System.DateTimeKind.Local;
                setRelativeTime(item.createdtime);
                CurrentVideo.Value = item;
                return true;
            }
            return false;
        }


        /// <summary>
        /// 抽出対象の日付に合わせてログファイルのリストを用意
        /// </summary>
        /// <returns></returns>
        public async Task OnSourceDateSelected()
        {
            string saveDir = await XonSaveDirAsync();
            // The file search runs on a worker thread, and the observable collection is refilled
            // after the await.
            List<Log1FileItem> items = await Task.Run(() =>
            {
                return SS2Util.SearchFiles(Search_Date.Value, saveDir);
            });
            Log1FileList.Clear();
            for (int i = 0; i < items.Count; ++i)
            {
                Log1FileList.Add(items[i]);
            }

            // Resetting the index makes CurrentLog1 null, which disables the open-video and submit
            // commands until a row is picked again.
            DataSelectIndex.Value = -1;
        }

        /// <summary>
        /// 時刻を相対時刻に変更
        /// </summary>
        /// <param name="absoluteDateTime"></param>
        private void setRelativeTime(DateTime absoluteDateTime)
        {
            // Splits the absolute gap between the time and the selected log's start time into
            // days, an h:m:s part and a sign. For example, a video 2 days 3h 15m 20s after the log
            // start gives Advance true, Days 2, Time 03:15:20. The same gap before the start gives
            // Advance false with the same magnitudes.
            if (DataSelectIndex.Value >= 0) //選択されていないと相対時刻が作れない
            {
                DateTime log1_stDT = Log1FileList[DataSelectIndex.Value].stDT;
                var timesp = TimeSpan.Zero;
                if (absoluteDateTime > log1_stDT)
                {
                    timesp = absoluteDateTime - log1_stDT;
                    NewDateTime_RelativeAdvance.Value = true;
                }
                else
                {
                    // Equal times also land here, which yields Advance false with a zero offset.
                    timesp = log1_stDT - absoluteDateTime;
                    NewDateTime_RelativeAdvance.Value = false;
                }

                NewDateTime_Relative_Days.Value = timesp.Days;
                // Fractions of a second are dropped.
                NewDateTime_Relative_Time.Value = new TimeSpan(timesp.Hours, timesp.Minutes, timesp.Seconds);
            }
            return;
        }


        /// <summary>
        /// 適用ボタン
        /// </summary>
        public async void OnSubmitCommand()
        {
            // Without a selection there is no reference file and no offset, so nothing is done.
            if (DataSelectIndex.Value < 0) return;
            await _SubmitAll(IsCheckAllFiles.Value);
        }

        /// <summary>
        /// ログファイルの変更処理のラッパー　すべてのログファイルに適用するかどうかを決めます
        /// </summary>
        /// <param name="bAll"></param>
        /// <returns></returns>
        public async Task _SubmitAll(bool bAll)
        {
            string saveDir = await XonSaveDirAsync();

            // Rebuilds the signed offset that every file receives. For example, Days 2, Time
            // 03:15:20 and Advance false give -2.03:15:20.
            var RelativeTime = new TimeSpan(NewDateTime_Relative_Days.Value, NewDateTime_Relative_Time.Value.Hours, NewDateTime_Relative_Time.Value.Minutes, NewDateTime_Relative_Time.Value.Seconds);
            if (!NewDateTime_RelativeAdvance.Value)
                RelativeTime = -RelativeTime;

            int index = DataSelectIndex.Value;
            // Earlier undo history is discarded, so only the latest submit can be undone.
            _UndoList.Clear();
            _bUndo.OnNext(false);

            Views.SmallProgressControl control = MainView.ShowSmallProgress("Please wait...");
            control.SetProgressValue(0);
            await Task.Delay(500);
            control.SetProgressValue2(0);

            rewriteAsk = true;

            // The file work runs on a worker thread. It yields false when a replacement is
            // declined or any exception occurs, and the exception message is shown.
            bool ret = await Task.Run(() =>
            {
                try
                {
                    if (bAll)
                    {
                        // With three files and a positive offset the indices visited are 2, 1, 0;
                        // with a zero or negative offset they are 0, 1, 2.
                        for (int i = 0; i < Log1FileList.Count; ++i)
                        {
                            //進める時は後のファイルから、戻す時は前のファイルから移動し、まだ移動していないファイルの名前と重ならないようにする
                            var item = Log1FileList[RelativeTime > TimeSpan.Zero ? Log1FileList.Count - 1 - i : i];
                            var filepath = item.filepath;
                            var sec = item.sec;
                            var serial = item.device_serial;
                            // Each file keeps its own start time and is shifted by the same
                            // offset, so the spacing between files is preserved.
                            var createdtime = item.stDT + RelativeTime;
                            string newpath = "";
                            if (!_Log1BackupAndSetCreateTime(saveDir, filepath, sec, serial, createdtime, control, out newpath))
                                return false;

                            // An entry is added only after the helper returns true, so a failure
                            // leaves just the completed moves for rollback.
                            _UndoList.Add(new UndoItem(filepath, newpath));
                        }
                    }
                    else
                    {
                        // Uses the index captured before the worker started.
                        var item = Log1FileList[index];
                        var filepath = item.filepath;
                        var sec = item.sec;
                        var serial = item.device_serial;
                        var createdtime = item.stDT + RelativeTime;
                        string newpath = "";
                        if (!_Log1BackupAndSetCreateTime(saveDir, filepath, sec, serial, createdtime, control, out newpath))
                            return false;

                        _UndoList.Add(new UndoItem(filepath, newpath));
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return false;
                }
            });

            control.Close();

            // On success the folder of the first moved file is opened in the shell. On failure,
            // _Undo rolls back the moves recorded so far.
            if (ret)
            {
                if (_UndoList.Count > 0)
                {
                    _bUndo.OnNext(true);
                    System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(_UndoList[0].newfile));
                }

            }
            else
                _Undo();

            // Names and folders have changed, so the list for the chosen date is rebuilt.
            await OnSourceDateSelected();
        }

        /// <summary>
        /// バックアップ処理つきログファイルの変更処理
        /// </summary>
        /// <param name="srcfilepath"></param>
        /// <param name="createdtime"></param>
        /// <returns></returns>
        private bool _Log1BackupAndSetCreateTime(string saveDir, string srcfilepath, int sec, string serial, DateTime createdtime, Views.SmallProgressControl control, out string rNewPath)
        {
            // The new name is LOG_<yyyyMMddHHmmss>_<sec as 8 digits>_<serial>.txt, placed in a
            // yyyyMMdd folder under saveDir; sec 42, for example, becomes 00000042. rNewPath is
            // set before any check, so it holds the target even when false is returned.
            try
            {
                //新しいファイル名の生成
                var filename = string.Format("LOG_{0}_{1}_{2}.txt", createdtime.ToString("yyyyMMddHHmmss"), sec.ToString("00000000"), serial);
                var folder = createdtime.ToString("yyyyMMdd");
                //新しいファイルが属するフォルダの生成
                var folderpath = Path.Combine(saveDir, folder);
                //新しいファイルのパス
                var filepath = Path.Combine(saveDir, folder + "\\" + filename);
                //新しいファイルのパスを返す
                rNewPath = filepath;
                // Other files in the target folder that start with the same timestamp and carry
                // the same serial would collide. Once the user confirms, they are deleted.
                // Answering No returns false before the source is backed up or moved.
                if (Directory.Exists(folderpath))
                {
                    string searchpath = string.Format("LOG_{0}*.txt", createdtime.ToString("yyyyMMddHHmmss"));

                    string[] oldfiles = Directory.GetFiles(folderpath, searchpath);
                    for (int i = 0; i < oldfiles.Length; ++i)
                    {
                        Log1FileItem oldfileitem;
                        // Names that do not parse are ignored.
                        if (SS2Util.ParseFileName(Path.GetFileName(oldfiles[i]), out oldfileitem))
                        {
                            oldfileitem.folder = folderpath;
                            // The source itself is excluded, so a zero offset does not delete the
                            // file being moved.
                            if (oldfileitem.device_serial == serial && oldfileitem.filepath != srcfilepath)
                            {
                                if (rewriteAsk)
                                {
                                    if (System.Windows.MessageBox.Show(Properties.Resources.Message_ConfirmReplace, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                                    {
                                        return false;
                                    }
                                }
                                rewriteAsk = false;

                                //すでに同じシリアル番号のファイルがあったら削除
                                File.Delete(oldfileitem.filepath);
                            }
                        }
                    }
                }

                //>元ファイルのバックアップ
                FileUtil.BackupFile(srcfilepath, control);

                //>新規保存場所が未作成の場合は作成
                Directory.CreateDirectory(folderpath);

                //>移動
                if (File.Exists(srcfilepath))
                {
                    // If the source no longer exists, nothing is moved but true is still returned.
                    // File.Move throws if the target path already exists.
                    File.Move(srcfilepath, filepath);
                }

                return true;
            }
            catch (IOException ex)
            {
                // Every exception propagates to the catch in _SubmitAll's worker lambda, which
                // shows the message and reports failure.
                throw ex;
            }
            catch (UnauthorizedAccessException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// ファイルを元に戻すための Undo 処理
        /// </summary>
        private async void _Undo()
        {
            // For each record the new file is deleted, then the backup is renamed back to the
            // original path, latest move first. On an exception the history and the enabled Undo
            // command stay in place, so Undo can be retried.
            try
            {
                await Task.Run(() =>
                {
                    _UndoList.Reverse();                                                            //後に移動したファイルから戻す
                    foreach (var item in _UndoList)
                    {
                        var backupfile = FileUtil.MakeBackupFilename(item.oldfile);
                        //元ファイルからバックアップファイルの名前を作る。同フォルダにあるなら、同名にリネームする

                        if (File.Exists(item.newfile))                               //保存場所に新規ファイルがあるなら
                        {
                            File.Delete(item.newfile);                               //新規に保存したファイルを消す
                        }

                        if (File.Exists(backupfile))                                                //同フォルダにバックアップファイルがあるなら
                        {
                            File.Move(backupfile, item.oldfile);                                    //バックアップファイルを、元のファイル名に戻す
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                _UndoList.Reverse();                                                            //次の Undo も後に移動したファイルから戻す
                MessageBox.Show(ex.Message);
                return;
            }

            // Only a fully successful undo clears the history, disables the command, reloads the
            // list and shows the completion message.
            _UndoList.Clear();
            _bUndo.OnNext(false);

            await OnSourceDateSelected();

            MessageBox.Show(Properties.Resources.Message_Undoed);
        }

        /// <summary>
        /// Pairs a file's path before a move with its path after it.
        /// </summary>
        private class UndoItem
        {
            public string oldfile;
            public string newfile;
            public UndoItem(string _old, string _new)
            {
                oldfile = _old;
                newfile = _new;
            }
        }
    }
}
