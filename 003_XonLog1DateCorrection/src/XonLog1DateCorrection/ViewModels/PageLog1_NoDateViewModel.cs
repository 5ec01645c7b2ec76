/*
 * Lists log files for a chosen date, lets the user pick one, and moves it to a new date folder and
 * file name built from a date and time the user enters. That date and time can be prefilled from a
 * video file's creation time. Picking a row drives CurrentLog1, and CurrentLog1 enables the
 * open-video and submit commands. Submitting backs up the source, moves it and records an undo
 * entry in _UndoList, which the undo command consumes. _UndoList, _bUndo and rewriteAsk are shared
 * between the submit, move and undo steps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.DateCorrection.Models;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Lanvalor.SS2_Win.DateCorrection.Views;
using Lanvalor.SS2_Win.DateCorrection.Properties;
using Lanvalor.SS2_Win.Shell;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    class PageLog1_NoDateViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds original/new path pairs from the latest submit only: cleared at the start of each
        /// submit and after a successful undo.
        /// </summary>
        private List<UndoItem> _UndoList = new List<UndoItem>();

        /// <summary>
        /// One moved file: oldfile is where the log was, newfile is where it was moved to.
        /// </summary>
        private class UndoItem
        {
            public UndoItem( string _old, string _new)
            {
                oldfile = _old;
                newfile = _new;
            }
            public string oldfile;
            public string newfile;
        }

        public ReactiveProperty<bool> IsContextMenuEnabled { get; }

        public ReactiveProperty<int> DataSelectIndex { get; set; }

        public ReactiveProperty<VideoItem> CurrentVideo { get; }

        public ReactiveProperty<Log1FileItem> CurrentLog1 { get; }

        public ReactiveProperty<DateTime> Search_Date { get; set; }

            public ReactiveProperty<bool> IsCheckUtc { get; set; }

        public ReactiveProperty<DateTime> NewDateTime_Absolute_Date { get; set; }
        public ReactiveProperty<TimeSpan> NewDateTime_Absolute_Time { get; set; }

        public ReactiveCollection<Log1FileItem> Log1FileList { get; set; }

        public ReactiveCommand OpenVideoFileCommand { get; }
        public ReactiveCommand SubmitCommand { get; }
        public ReactiveCommand UndoCommand { get; }

        /// <summary>
        /// True while a log is selected; it is the can-execute source for both the open-video and
        /// submit commands.
        /// </summary>
        ReactiveProperty<bool> _bSelectList { get; }
        /// <summary>
        /// Starts false, so undo is disabled until a submit records at least one entry.
        /// </summary>
        BehaviorSubject<bool> _bUndo { get; }

        public PageLog1_NoDateViewModel()
        {
            _bUndo = new BehaviorSubject<bool>(false).AttachTo(this);
            _bSelectList = new ReactiveProperty<bool>(false).AttachTo(this);
            IsContextMenuEnabled = new ReactiveProperty<bool>(false).AttachTo(this);
            CurrentVideo = new ReactiveProperty<VideoItem>().AttachTo(this);
            CurrentLog1 = new ReactiveProperty<Log1FileItem>().AttachTo(this);

            // ReactiveProperty emits its current null value on subscribe, so the flag starts
            // false.
            CurrentLog1.Subscribe(_ =>  _bSelectList.Value = (CurrentLog1.Value != null));

            DataSelectIndex = new ReactiveProperty<int>(-1).AttachTo(this);
            // The index points into Log1FileList, and -1 means no row. The call made on subscribe
            // sees -1 and takes the else branch, so the list, created later in the constructor, is
            // not read yet.
            DataSelectIndex.Subscribe(v =>  
            {
                IsContextMenuEnabled.Value = (DataSelectIndex.Value >= 0);

                if (DataSelectIndex.Value >= 0)
                    CurrentLog1.Value = Log1FileList[DataSelectIndex.Value];
                else
                    CurrentLog1.Value = null;
            });

            Search_Date = new ReactiveProperty<DateTime>(DateTime.Today).AttachTo(this);
            // Fires immediately with today's date on subscribe, so the list is loaded during
            // construction and again on every date change.
            Search_Date.Subscribe(async v => await OnSourceDateSelected());

            NewDateTime_Absolute_Date = new ReactiveProperty<DateTime>(DateTime.Today).AttachTo(this);
            NewDateTime_Absolute_Time = new ReactiveProperty<TimeSpan>(TimeSpan.Zero).AttachTo(this);

            IsCheckUtc = new ReactiveProperty<bool>(true).AttachTo(this);
            // Reapplies the kind to the loaded video and re-reads createdtime into the date and
            // time fields: true sets Local, false sets Utc. CurrentVideo is cleared and then
            // reassigned so that views see a change even though the object reference is the same.
            IsCheckUtc.Subscribe(v => {

                if (CurrentVideo.Value != null)
                {
                    VideoItem tmp = CurrentVideo.Value;

                    CurrentVideo.Value = null;

                    tmp.dtkind = v ? DateTimeKind.Local : DateTimeKind.Utc;
                    DateTime t = tmp.createdtime;
                    NewDateTime_Absolute_Date.Value = t.Date;
                    // Milliseconds are dropped, so 14:05:09.700 becomes 14:05:09.
                    NewDateTime_Absolute_Time.Value = new TimeSpan(0, t.Hour, t.Minute, t.Second);

                    CurrentVideo.Value = tmp;
                }
            });

            Log1FileList = new ReactiveCollection<Log1FileItem>();

            OpenVideoFileCommand = _bSelectList.ToReactiveCommand().AttachTo(this);
            OpenVideoFileCommand.Subscribe(_ => OnOpenVideoFileCommand());

            SubmitCommand = _bSelectList.ToReactiveCommand().AttachTo(this);
            SubmitCommand.Subscribe(_ => OnSubmitCommand());

            // The undo command's enabled state follows whatever is pushed into _bUndo.
            UndoCommand = _bUndo.ToReactiveCommand().AttachTo(this);
            UndoCommand.Subscribe(_ => _Undo());

            CurrentVideo.Value = null;

        }

        public async void OnOpenVideoFileCommand()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = VideoExtFilter;

            if (dlg.ShowDialog() == true)
            {
                await OnChangeCurrentVideoFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Clears the current video first, so a failed read leaves none selected and returns false.
        /// On success the date and time fields are prefilled before the video is published.
        /// </summary>
        public async Task<bool> OnChangeCurrentVideoFile(string filename)
        {
            CurrentVideo.Value = null;

            VideoItem newVideo = new VideoItem();
            if (await newVideo.GetVideoInfo(filename, true))
            {
                if (IsCheckUtc.Value)
                    newVideo.dtkind = DateTimeKind.Local;

                DateTime t = newVideo.createdtime;

                NewDateTime_Absolute_Date.Value = t.Date;
                NewDateTime_Absolute_Time.Value = new TimeSpan(0, t.Hour, t.Minute, t.Second);

                CurrentVideo.Value = newVideo;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Source選択
        /// </summary>
        public async Task OnSourceDateSelected()
        {
            // The search runs on the thread pool, then the list is refilled on the calling
            // context. Resetting the index to -1 clears the selection, which in turn disables the
            // selection-based commands.
            string saveDir = await XonSaveDirAsync();

            var list = await Task.Run(() => {
                return SS2Util.SearchFiles_NoDate(Search_Date.Value, saveDir);
            });

            Log1FileList.Clear();

            for (int i = 0; i < list.Count; i++)
            {
                Log1FileList.Add(list[i]);
            }

            DataSelectIndex.Value = -1;
        }


        /// <summary>
        /// Applies the entered date and time to the selected log: it moves the file on a worker
        /// thread behind a progress box, enables undo and opens the target folder on success, and
        /// always reloads the list afterwards.
        /// </summary>
        public async void OnSubmitCommand()
        {
            string saveDir = await XonSaveDirAsync();

            if (DataSelectIndex.Value < 0)
                return;

            Log1FileItem target = Log1FileList[DataSelectIndex.Value];
            string srcfilepath = target.filepath;
            int sec = target.sec;
            string serial = target.device_serial;

            // Combines the date part and the time part to whole seconds; any time component of the
            // date value is ignored.
            DateTime createdtime = new DateTime(NewDateTime_Absolute_Date.Value.Year, NewDateTime_Absolute_Date.Value.Month, NewDateTime_Absolute_Date.Value.Day,
                            NewDateTime_Absolute_Time.Value.Hours, NewDateTime_Absolute_Time.Value.Minutes, NewDateTime_Absolute_Time.Value.Seconds);

            // Resetting here means only this submit can be undone, and undo stays disabled while
            // the move runs.
            _UndoList.Clear();
            _bUndo.OnNext(false);

            SmallProgressControl progress = MainView.ShowSmallProgress("Please wait...");
            progress.SetProgressValue(0);
            await System.Threading.Tasks.Task.Delay(500);
            progress.SetProgressValue2(0);

            // Makes the move step ask before deleting a same-serial file at the target.
            rewriteAsk = true;

            // The result is false when the user declines the replace or when any exception is
            // shown as a message; the undo entry is added only after a successful move.
            bool bResult = await Task.Run(() =>
            {
                try
                {
                    string newfilepath = "";

                    if (_Log1BackupAndSetCreateTime(saveDir,
                                                  srcfilepath,
                                                  sec,
                                                  serial,
                                                  createdtime,
                                                  progress,
                                                  out newfilepath) == false)
                    {
                        return false;
                    }
                    _UndoList.Add(new UndoItem(srcfilepath, newfilepath));
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            });
            progress.Close();

            if (bResult == true)
            {
                if (_UndoList.Count > 0)
                {
                    _bUndo.OnNext(true);

                    // Opens the target folder by passing the directory path to the shell.
                    System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(_UndoList[0].newfile));
                }
            }

            await OnSourceDateSelected();
        }

        /// <summary>
        /// Builds the target as saveDir\yyyyMMdd\LOG_yyyyMMddHHmmss_&lt;sec as 8
        /// digits&gt;_&lt;serial&gt;.txt; for example, sec 42 becomes 00000042. It deletes clashing
        /// logs, backs up the source and then moves it. rNewPath is assigned before any exit, and
        /// exceptions propagate to the caller's handler.
        /// </summary>
        private bool _Log1BackupAndSetCreateTime(string saveDir, string srcfilepath, int sec, string serial, DateTime createdtime, SmallProgressControl control,out string rNewPath)
        {
            try
            {

                string filename = "LOG_" + createdtime.ToString(@"yyyyMMddHHmmss") + "_" + sec.ToString("00000000") + "_" + serial + ".txt";
                string folderPath = createdtime.ToString(@"yyyyMMdd");

                string newdir = Path.Combine(saveDir, folderPath);
                string newfilepath = Path.Combine(saveDir, folderPath+ "\\" + filename);
                rNewPath = newfilepath;

                // 移動先にファイルが存在したら削除
                if (Directory.Exists(newdir) == true)
                {
                    // The wildcard matches every log stamped with the same second regardless of
                    // sec or serial; only those with a matching serial are deleted below.
                    string chkfile = "LOG_" + createdtime.ToString(@"yyyyMMddHHmmss") + "*.txt";

                    string[] files = Directory.GetFiles(newdir, chkfile);

                    for (int i = 0; i < files.Length; i++)
                    {
                        Log1FileItem tmpLog1;
                        if (SS2Util.ParseFileName(Path.GetFileName(files[i]), out tmpLog1) == true)
                        {
                            // Sets folder before filepath is read for the delete.
                            tmpLog1.folder = newdir;

                            // 重複する SerialNoのファイルが存在したら削除
                            if (tmpLog1.device_serial == serial)
                            {
                                if (rewriteAsk == true)
                                {
                                    MessageBoxResult r = MessageBox.Show(Resources.Message_ConfirmReplace, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (r == MessageBoxResult.No)
                                    {
                                        // Declining returns before the backup or move, so the
                                        // source is left untouched.
                                        return false;
                                    }
                                }
                                File.Delete(tmpLog1.filepath);
                            }
                        }
                    }
                }

                // バックアップファイル保存
                FileUtil.BackupFile(srcfilepath, control);

                //新しい日時のファイル名で移動
                Directory.CreateDirectory(newdir);
                // A missing source skips the move but still returns true, so the caller records an
                // undo entry anyway.
                if (File.Exists(srcfilepath))
                    File.Move(srcfilepath, newfilepath);

                return true;
            }
            catch (IOException ex)
            {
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
        /// Undo
        /// </summary>
        private async void _Undo()
        {
            // For each entry, restores the backup to the old path if it exists, then deletes the
            // moved file if it exists. On an exception the message is shown, and the list and undo
            // state are left as they were, so undo can be retried.
            try
            {
                await Task.Run(() => {
                        foreach (UndoItem v in _UndoList)
                        {
                            string tmpfile = FileUtil.MakeBackupFilename(v.oldfile);
                            if (File.Exists(tmpfile) == true)
                            {
                                File.Move(tmpfile, v.oldfile);
                            }

                            if (File.Exists(v.newfile))
                            {
                                File.Delete(v.newfile);
                            }
                        }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // Runs only after every entry was processed without error.
            _UndoList.Clear();
            _bUndo.OnNext(false);

            await OnSourceDateSelected();

            MessageBox.Show(Resources.Message_Undoed);
        }

        /// <summary>
        /// Read by the move step to decide whether to confirm a replace; each submit sets it to
        /// true before the move.
        /// </summary>
        bool rewriteAsk; 
    }
}
