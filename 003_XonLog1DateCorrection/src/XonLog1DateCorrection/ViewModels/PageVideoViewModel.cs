/*
 * Backs the page that shifts the creation time stored in MP4 and MOV files. The user opens a video
 * and picks a target time, either absolute (date plus time of day) or relative (days plus time,
 * forward or back). That time can also be read from the video's GPS record or from a Log-1 file
 * name. Submit turns the choice into one signed offset, backs up each chosen file and adds the
 * offset to its creation time. Changed paths go into an undo list, and Undo copies creation times
 * back from the "back" folder copies.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.DateCorrection.Models;
using Lanvalor.SS2_Win.DateCorrection.Properties;
using Lanvalor.SS2_Win.Sensor.Settings;
using Lanvalor.SS2_Win.DateCorrection.Views;
using Lanvalor.SS2_Win.Models;
using Microsoft.Win32;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;

namespace Lanvalor.SS2_Win.DateCorrection.ViewModels
{
    /// <summary>
    /// PageVideoViewModel
    /// </summary>
    class PageVideoViewModel : ViewModelBase
    {
        /// <summary>
        /// Paths changed by the last submit. The list is cleared at the start of every submit and
        /// after a successful undo, and _Undo walks it to find each backup.
        /// </summary>
        private List<string>                        _UndoList = new List<string>();
        /// <summary>
        /// Reports whether an undo is available and drives UndoCommand's enabled state. It starts
        /// false.
        /// </summary>
        private BehaviorSubject<bool>               _bUndo;
        /// <summary>
        /// True while CurrentVideo holds an item. The GPS, Log-1, reset and submit commands take
        /// their enabled state from it.
        /// </summary>
        private ReactiveProperty<bool>              _bCurrentVideo;
        /// <summary>
        /// Set to null while a file is being read or re-tagged, which disables the dependent
        /// commands during that time.
        /// </summary>
        public ReactiveProperty<VideoItem>          CurrentVideo { get; }
        public ReactiveProperty<DateTime>           NewDateTime_Absolute_Date { get; set; }
        public ReactiveProperty<TimeSpan>           NewDateTime_Absolute_Time { get; set; }
        public ReactiveProperty<TimeSpan>           NewDateTime_Relative_Time { get; }
        /// <summary>
        /// Kept in 0..99999 by the subscription in the constructor.
        /// </summary>
        public ReactiveProperty<int>                NewDateTime_Relative_Days { get; set; }
        /// <summary>
        /// True moves the creation time later, false moves it earlier.
        /// </summary>
        public ReactiveProperty<bool>               NewDateTime_RelativeAdvance { get; set; }
        /// <summary>
        /// True makes submit use the absolute date and time fields; false makes it use the relative
        /// days and time.
        /// </summary>
        public ReactiveProperty<bool>               NewDateTime_TypeAbsolute { get; set; }
        /// <summary>
        /// True applies the offset to every file in the video's folder that has the same extension,
        /// not just the selected one.
        /// </summary>
        public ReactiveProperty<bool>               IsCheckAllFiles { get; set; }
        /// <summary>
        /// Chooses whether the loaded video's time is treated as UTC or local, through the item's
        /// dtkind.
        /// </summary>
        public ReactiveProperty<bool>               IsCheckUtc { get; set; }

        public ReactiveCommand OpenVideoFileCommand { get; }
        public ReactiveCommand SetRefferGpsCommand { get; }
        public ReactiveCommand SetRefferLog1Command { get; }
	public ReactiveCommand SetRefferResetCommand { get; }
        public ReactiveCommand SubmitCommand { get; }
        public ReactiveCommand UndoCommand { get; }

        /// <summary>
        /// PageVideoViewModel constructor
        /// </summary>
        public PageVideoViewModel()
        {
            _bUndo = new BehaviorSubject<bool>(false).AttachTo(this);
            _bCurrentVideo = new ReactiveProperty<bool>(false).AttachTo(this);
            NewDateTime_Absolute_Date = new ReactiveProperty<DateTime>(DateTime.Today).AttachTo(this);
            NewDateTime_Absolute_Time = new ReactiveProperty<TimeSpan>(TimeSpan.Zero).AttachTo(this);
            NewDateTime_Relative_Time = new ReactiveProperty<TimeSpan>(TimeSpan.Zero).AttachTo(this);
            NewDateTime_Relative_Days = new ReactiveProperty<int>(0).AttachTo(this);
            // Clamps the day count, e.g. -3 becomes 0 and 100000 becomes 99999. Writing the
            // clamped value back fires this subscription again with an in-range value, which then
            // changes nothing.
            NewDateTime_Relative_Days.Subscribe(v => NewDateTime_Relative_Days.Value = Math.Min(Math.Max(v, 0), 99999)).AttachTo(this);
            NewDateTime_RelativeAdvance = new ReactiveProperty<bool>(true).AttachTo(this);
            NewDateTime_TypeAbsolute = new ReactiveProperty<bool>(true).AttachTo(this);
            IsCheckAllFiles = new ReactiveProperty<bool>(true).AttachTo(this);
            CurrentVideo = new ReactiveProperty<VideoItem>().AttachTo(this);
            // Mirrors whether a video is loaded into _bCurrentVideo, which enables or disables the
            // video commands.
            CurrentVideo.Subscribe(_ =>{ _bCurrentVideo.Value = CurrentVideo.Value != null; });
            CurrentVideo.Value = null;

            IsCheckUtc = new ReactiveProperty<bool>(true).AttachTo(this);
            // Toggling UTC re-tags the loaded item's kind and reloads the absolute fields from its
            // createdtime. CurrentVideo is cleared and then restored around the change so that
            // setting the same object again still notifies subscribers.
            IsCheckUtc.Subscribe(v =>
            {
                if (CurrentVideo.Value != null)
                {
                    VideoItem tmp = CurrentVideo.Value;
                    CurrentVideo.Value = null;
                    tmp.dtkind = v ? DateTimeKind.Utc : DateTimeKind.Local;
                    DateTime dt = tmp.createdtime;
                    NewDateTime_Absolute_Date.Value = dt.Date;
                    // Keeps only the time of day to the second; milliseconds are dropped.
                    NewDateTime_Absolute_Time.Value = new TimeSpan(0, dt.Hour, dt.Minute, dt.Second);
                    CurrentVideo.Value = tmp;
                }
            });
            OpenVideoFileCommand = new ReactiveCommand().AttachTo(this);
            OpenVideoFileCommand.Subscribe(_ => OnOpenVideoFileCommand());
            // These commands can run only while _bCurrentVideo is true. The argument is just their
            // state before the source first reports.
            SetRefferGpsCommand = _bCurrentVideo.ToReactiveCommand(true).AttachTo(this);
            SetRefferGpsCommand.Subscribe(_ => OnSetRefferGpsCommand());

            SetRefferLog1Command = _bCurrentVideo.ToReactiveCommand(true).AttachTo(this);
            SetRefferLog1Command.Subscribe(_ => OnSetRefferLog1Command());

	    SetRefferResetCommand = _bCurrentVideo.ToReactiveCommand(true).AttachTo(this);
	    SetRefferResetCommand.Subscribe(_ => OnSetRefferResetCommand());

            SubmitCommand = _bCurrentVideo.ToReactiveCommand(true).AttachTo(this);
            SubmitCommand.Subscribe(_ => OnSubmitCommand());
            // Undo is enabled only after a submit has left at least one path in _UndoList.
            UndoCommand = _bUndo.ToReactiveCommand(true).AttachTo(this);
            UndoCommand.Subscribe(_ => _Undo());
        }
        public async void OnOpenVideoFileCommand()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = VideoExtFilter;
            if (dlg.ShowDialog() == true)
                await OnChangeCurrentVideoFile(dlg.FileName);
        }
        /// <summary>
        /// Clears CurrentVideo first, so the video commands stay disabled while GetVideoInfo reads
        /// the file. On success the absolute fields get the file's creation time, the relative
        /// offset is reset to zero, and only then is the item published. On failure CurrentVideo
        /// stays null and the method returns false.
        /// </summary>
        public async Task<bool> OnChangeCurrentVideoFile(string filename)
        {
            CurrentVideo.Value = null;
            VideoItem newitem = new VideoItem();
            if( await newitem.GetVideoInfo(filename,true) ) {
                DateTime dt = newitem.createdtime;
                NewDateTime_Absolute_Date.Value = dt.Date;
                NewDateTime_Absolute_Time.Value = new TimeSpan(0, dt.Hour, dt.Minute, dt.Second);
                NewDateTime_Relative_Days.Value = 0;
                NewDateTime_Relative_Time.Value = TimeSpan.Zero;
                CurrentVideo.Value = newitem;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 時刻を各コントロールにセットします
        /// </summary>
        /// <param name="dt"></param>
        public void SetTimeToControl(DateTime dt)
        {
            NewDateTime_Absolute_Date.Value= dt.Date;
            NewDateTime_Absolute_Time.Value = new TimeSpan(0, dt.Hour, dt.Minute, dt.Second);
            //現在作成日時からの差
            TimeSpan df = TimeSpan.Zero;
            // An equal time falls to the else branch, giving a zero offset marked as not
            // advancing.
            if( dt > CurrentVideo.Value.createdtime ) {
                df = dt - CurrentVideo.Value.createdtime;
                NewDateTime_RelativeAdvance.Value = true;
            } else {
                df = CurrentVideo.Value.createdtime - dt;
                NewDateTime_RelativeAdvance.Value = false;
            }
            NewDateTime_Relative_Days.Value = df.Days;
            NewDateTime_Relative_Time.Value = new TimeSpan(df.Hours, df.Minutes, df.Seconds);

        }
        /// <summary>
        /// Reads a GPS date and time from the video file and copies it into both editors only when
        /// GpsUtil reports SUCCESSD. Any other result, or an exception, is shown in a message box
        /// and leaves the fields unchanged.
        /// </summary>
        public void OnSetRefferGpsCommand()
        {
            try
            {
                DateTime gpsdt;
                GpsUtil.RESULT res = GpsUtil.GetRec1GpsDatetime(CurrentVideo.Value.filepath, out gpsdt);

                if (res != GpsUtil.RESULT.SUCCESSD)
                {
                    MessageBox.Show(GpsUtil.ResultErrorMessage(res));
                    return;
                }
                SetTimeToControl(gpsdt);

            }
            catch ( Exception e )
            {
                MessageBox.Show(e.Message);
                return;
            }

        }
        /// <summary>
        /// Loads the sensor folder from settings first and opens the Log-1 dialog there. The time
        /// comes from the picked file's name, parsed by SS2Util.ParseFileName into stDT, not from
        /// the file's content. A name that does not parse changes nothing.
        /// </summary>
        public async void OnSetRefferLog1Command()
        {

            string saveDir = await XonSaveDirAsync();
            await Task.Run(new Action(() =>
            {
                try
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = Log1ExtFilter;
                    dlg.InitialDirectory = saveDir;
                    if (dlg.ShowDialog() == true)
                    {
                        Log1FileItem fi;
                        if (SS2Util.ParseFileName(Path.GetFileName(dlg.FileName), out fi))
                        {
                            fi.folder = ""; 
                            SetTimeToControl(fi.stDT);
                        }
                    }

                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }));
        }
        /// <summary>
        /// Puts both editors back to the video's own creation time, which means a zero offset. It
        /// does nothing if no video is loaded.
        /// </summary>
        public void OnSetRefferResetCommand()
        {
            if (CurrentVideo.Value != null)
            {
                DateTime dt = CurrentVideo.Value.createdtime;
                NewDateTime_Absolute_Date.Value = dt.Date;
                NewDateTime_Absolute_Time.Value = new TimeSpan(0, dt.Hour, dt.Minute, dt.Second);
                NewDateTime_Relative_Days.Value = 0;
                NewDateTime_Relative_Time.Value = TimeSpan.Zero;

            }
        }
        /// <summary>
        /// Reduces whichever editor is active to one signed offset from the video's creation time
        /// and applies it to the single file or to the whole folder. On success it opens the folder
        /// in the shell and clears the current video.
        /// </summary>
        public async void OnSubmitCommand()
        {
            TimeSpan RelativeTime;

            if (NewDateTime_TypeAbsolute.Value )
            {
                //現在選択されているメディアの作成日時と選択した日付の差分を求める
                DateTime dt = new DateTime(NewDateTime_Absolute_Date.Value.Year,
                    NewDateTime_Absolute_Date.Value.Month,
                    NewDateTime_Absolute_Date.Value.Day,
                    NewDateTime_Absolute_Time.Value.Hours,
                    NewDateTime_Absolute_Time.Value.Minutes,
                    NewDateTime_Absolute_Time.Value.Seconds);
                // For example, a creation time of 2020-01-01 10:00:00 and a chosen 09:30:00 on the
                // same date give -00:30:00, which moves the times earlier.
                RelativeTime = dt - CurrentVideo.Value.createdtime;
            }
            else
            {
                //指定した相対時刻分から作成日時をずらす差分を求める
                RelativeTime = new TimeSpan(NewDateTime_Relative_Days.Value,
                            NewDateTime_Relative_Time.Value.Hours,
                            NewDateTime_Relative_Time.Value.Minutes,
                            NewDateTime_Relative_Time.Value.Seconds);
                // Relative mode holds a magnitude only. A false advance flag negates it, so 1 day
                // 02:00 backward becomes -1.02:00:00.
                if (!NewDateTime_RelativeAdvance.Value) RelativeTime = -RelativeTime;
            }
            bool rtv = false;
            if (IsCheckAllFiles.Value)
            {
                rtv = await _ChangeDateTimeVideoFolder(CurrentVideo.Value.filepath,RelativeTime );
            }
            else
            {
                rtv = await _ChangeDateTimeVideoOne(CurrentVideo.Value.filepath, RelativeTime );
            }
            // If the change failed, the else branch rolls back any files that reached _UndoList.
            if (rtv) {
                System.Diagnostics.Process.Start(Path.GetDirectoryName(CurrentVideo.Value.filepath));
                CurrentVideo.Value = null;
            }
            else _Undo();
        }
        /// <summary>
        /// ファイルを back フォルダにバックアップする
        /// </summary>
        /// <remarks>
        /// back フォルダにすでに同じファイル名が存在する場合何もしない（前提として、最初に辿り着いたファイルではないという前提）
        /// </remarks>
        /// <param name="srcfilename"></param>
        /// <exception cref="OperationCanceledException"></exception>
        /// <param name="control"></param>
        private bool _BackupFile(string srcfilename, SmallProgressControl control)
        {
            return FileUtil.BackupFile(srcfilename, control);
        }
        /// <param name="srcfilename"></param>
        /// <param name="RelativeTime"></param>
        /// <param name="control"></param>
        /// <exception cref="IOException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        private bool _BackupAndSetCreateTime(string srcfilename, TimeSpan RelativeTime,
            SmallProgressControl control)
        {
            // Backs the file up before changing it, so that Undo can later read the old creation
            // time from the copy. It then reads the creation time from the container, adds the
            // offset and writes the result back. Errors pass to the caller, which reports them.
            try
            {
                _BackupFile(srcfilename, control);
                DateTime dt = Mp4Util.GetCreationTime(srcfilename);
                dt += RelativeTime;
                Mp4Util.SetCreationTime(srcfilename, dt);
                return true;
            }
            catch (IOException e)
            {
                throw e;
            }
            catch (UnauthorizedAccessException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Resets the undo state, shows the small progress control and waits 500 ms, then shifts
        /// the one file on a worker thread. The path joins _UndoList only after success, and undo
        /// is enabled only if that list is not empty. The method returns whether the change
        /// succeeded.
        /// </summary>
        private async Task<bool> _ChangeDateTimeVideoOne(string srcfilename, TimeSpan RelativeTime)
        {
            bool rtv = false;

            _UndoList.Clear();
            this._bUndo.OnNext(false);
            //小さいプログレスのコントロールを生成表示
            SmallProgressControl control = this.MainView.ShowSmallProgress("Please wait...");
            control.SetProgressValue(0);
            await Task.Delay(500);
            control.SetProgressValue2(0);
            await Task.Run(() =>
            {
                try
                {
                    if (_BackupAndSetCreateTime(srcfilename, RelativeTime, control))
                    {
                        _UndoList.Add(srcfilename);
                        rtv = true;
                    }
                }
                catch ( Exception e )
                {
                    MessageBox.Show (e.Message);
                    rtv = false;
                }
            });
            control.Close();
            if (_UndoList.Count > 0)
            {
                _bUndo.OnNext(true);
            }
            return rtv;
        }
        /// <summary>
        /// Follows the same flow as _ChangeDateTimeVideoOne, but for every file in the video's
        /// folder that matches its extension, the selected file included. Files are handled in
        /// order and the first exception stops the loop. Files changed before it stay changed and
        /// listed for undo, while the result is false.
        /// </summary>
        private async Task<bool> _ChangeDateTimeVideoFolder(string srcfilename, TimeSpan RelativeTime)
        {
            bool rtv = false;

            _UndoList.Clear();
            this._bUndo.OnNext(false);

            //小さいプログレスのコントロールを生成表示
            SmallProgressControl control = this.MainView.ShowSmallProgress("Please wait...");
            control.SetProgressValue(0);
            await Task.Delay(500);
            control.SetProgressValue2(0);
            
            await Task.Run(() =>
            {
                string dirfullpath = Path.GetDirectoryName(srcfilename);
                string ext = Path.GetExtension(srcfilename);
                // The pattern matches on extension only, e.g. "*.MP4" for a selected "A.MP4".
                string[] filelist = System.IO.Directory.GetFiles(dirfullpath, "*" + ext);

                try
                {
                    for (int i = 0; i < filelist.Length; i++)
                    {
                        if (_BackupAndSetCreateTime(filelist[i], RelativeTime, control))
                        {
                            _UndoList.Add(filelist[i]);
                            rtv = true;
                        }
                    }
                }
                catch ( Exception e )
                {
                    MessageBox.Show(e.Message);
                    rtv = false;
                }
            });
            control.Close();
            if (_UndoList.Count > 0)
            {
                this._bUndo.OnNext(true);
            }
            return rtv;
        }

        /// <summary>
        /// Restores each listed file's creation time from the same-named copy in its folder's
        /// "back" subfolder, skipping files that have no copy. Only after every file succeeds is
        /// the list cleared, undo disabled and the loaded video re-read, so the editors show the
        /// restored time. An exception stops the loop, shows its message and leaves the list and
        /// undo state as they were.
        /// </summary>
        private async void _Undo()
        {
            try
            {
                await Task.Run(() =>
                {
                    foreach (String srcFilename in _UndoList)
                    {
                        string backdir = Path.Combine(Path.GetDirectoryName(srcFilename), "back");
                        string backfile = Path.GetFileName(srcFilename);
                        string backfilename = Path.Combine(backdir, backfile);
                        if (File.Exists(backfilename))
                        {
                            DateTime dt = Mp4Util.GetCreationTime(backfilename);
                            Mp4Util.SetCreationTime(srcFilename, dt);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return;
            }
            _UndoList.Clear();
            this._bUndo.OnNext(false);
            if (CurrentVideo.Value != null)
                await OnChangeCurrentVideoFile(CurrentVideo.Value.filepath);
            MessageBox.Show(Resources.Message_Undoed);
        }
    }
}
