/*
 * Drives the main window of a utility that talks to one sensor device through SS2DeviceModel:
 * scanning, reading data to CSV, deleting data, setting its clock and changing its sampling and
 * magnet options. The _connect flag turns true after a successful scan and gates every device
 * command except scan. Each device command stops a 0.7-second connection-polling timer before it
 * touches the device and restarts it afterwards. Feedback reaches the view only through events
 * (message boxes, progress ring, progress bar), while dialogs open through DialogHost on
 * "RootDialog". Settings are reloaded from Setting.LoadAsync on each use rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using MaterialDesignThemes.Wpf;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Utility.Settings;
using Lanvalor.SS2_Win.Utility.Views;
using Lanvalor.SS2_Win.Utility.SS2;
using Lanvalor.SS2_Win.Utility.Properties;

namespace Lanvalor.SS2_Win.Utility.ViewModels
{    
    public class MainWindowViewModel : DisposableBase ,ILogEnabled
    {
        /// <summary>
        /// The view subscribes to these; show events carry a MessageEventArgs with the text, and
        /// close events carry EventArgs.Empty.
        /// </summary>
        public event EventHandler EventShowMessageBox;
        public event EventHandler EventShowMessageBox_AfterRead;
        public event EventHandler EventShowProgressRing;
        public event EventHandler EventCloseProgressRing;
        public event EventHandler EventShowProgressBar;
        public event EventHandler EventCloseProgressBar;


        /// <summary>
        /// Forwards cancellation of a running read to the device model; the progress range and
        /// value properties below are bound by the view.
        /// </summary>
        public ReactiveCommand ProgressBar_CancelCommand { get; }
        public ReactiveProperty<int> ProgressBar_Minimum { get; }
        public ReactiveProperty<int> ProgressBar_Maximum { get; }
        public ReactiveProperty<int> ProgressBar_Value { get; }

        public ReactiveCommand HelpCommand { get; }
        public AsyncReactiveCommand AboutCommand { get; }

        /// <summary>
        /// True only between a successful scan and a detected loss of connection; the commands
        /// built with ToReactiveCommand from it can execute only while it is true.
        /// </summary>
        private readonly ReactiveProperty<bool> _connect;
        public ReactiveCommand ScanDeviceCommand { get; }
        public ReactiveCommand ReadDataCommand { get; }
        public ReactiveCommand DeleteDataCommand { get; }
        public ReactiveCommand SetTimeCommand { get; }
        public ReactiveCommand OptionCommand { get; }
        public AsyncReactiveCommand SettingCommand { get; }
        public ReactiveProperty<string> HeadText1 { get; }
        public ReactiveProperty<string> HeadText2 { get; }
        /// <summary>
        /// Created stopped; it first runs after a device command finishes, and while running it
        /// checks the connection on each tick.
        /// </summary>
        private ReactiveTimer idletimer;
        private SS2DeviceModel deviceModel;

        public MainWindowViewModel()
        {
            LogUtil.TraceMethodEnter(this);

            HelpCommand = (new ReactiveCommand().AttachTo(this));
            HelpCommand.Subscribe(_ => OnHelpCommand()).AttachTo(this);
            AboutCommand = (new AsyncReactiveCommand().AttachTo(this));
            AboutCommand.Subscribe(_ => OnAboutCommand()).AttachTo(this);

            _connect = (new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AttachTo(this));

            ScanDeviceCommand = (new ReactiveCommand().AttachTo(this));
            // Stopping the timer first keeps the connection check from running while the scan uses
            // the device; the timer is restarted once the scan and its messages are done.
            ScanDeviceCommand.Subscribe(async _ => {
                LogUtil.LogVerbose(this, "ScanDeviceCommand");
                //Process deviceを止める
                await Task.Run(()=> _deviceCommand_begin());

                await OnScanDevice();

                //Process deviceを再開
                _deviceCommand_end();
            }).AttachTo(this);
            // Read, delete, set-time and option commands share the pattern: timer off, operation,
            // timer back on.
            ReadDataCommand = (_connect.ToReactiveCommand().AttachTo(this));
            ReadDataCommand.Subscribe(async _ => {
                LogUtil.LogVerbose(this, "ReadDataCommand");
                await Task.Run(() => _deviceCommand_begin());
                await OnReadData();
                _deviceCommand_end();
            }).AttachTo(this);
            DeleteDataCommand = (_connect.ToReactiveCommand().AttachTo(this));
            DeleteDataCommand.Subscribe(async _ => {
                LogUtil.LogVerbose(this, "DeleteDataCommand");
                await Task.Run(() => _deviceCommand_begin());
                await OnDeleteData();
                _deviceCommand_end();
            }).AttachTo(this);
            SetTimeCommand = _connect.ToReactiveCommand().AttachTo(this);
            // Unlike the other device commands this one is not async, so the timer stop and the
            // time set both run on the thread that executes the command.
            SetTimeCommand.Subscribe( _ => {
                LogUtil.LogVerbose(this, "SetTimeCommand");
                _deviceCommand_begin();
                OnSetTime();
                _deviceCommand_end();
            }).AttachTo(this);

            ProgressBar_CancelCommand = (new ReactiveCommand().AttachTo(this));
            ProgressBar_CancelCommand.Subscribe(_ =>
            {
                LogUtil.LogVerbose(this, "ScanDeviceCommand");
                // The device model gets no null check here; it is assigned later in this
                // constructor, before any command can fire from the view.
                deviceModel.ProgressBar_CancelledCommand();
            }).AttachTo(this);
            SettingCommand = (new AsyncReactiveCommand().AttachTo(this));
            SettingCommand.Subscribe(_ => OnSetting()).AttachTo(this);            
            OptionCommand = _connect.ToReactiveCommand().AttachTo(this);
            OptionCommand.Subscribe(async _ => {
                LogUtil.LogVerbose(this, "ReadDataCommand");
                await Task.Run(() => _deviceCommand_begin());
                await OnSensorOption();
                _deviceCommand_end();
            }).AttachTo(this);

            HeadText1 = (new ReactiveProperty<string>().AttachTo(this));
            HeadText2 = (new ReactiveProperty<string>().AttachTo(this));
            //ProgressBar
            ProgressBar_Minimum = (new ReactiveProperty<int>().AttachTo(this));
            ProgressBar_Maximum = (new ReactiveProperty<int>().AttachTo(this));          
            ProgressBar_Value = (new ReactiveProperty<int>().AttachTo(this));
            
            //Sensor Device
            deviceModel = new SS2DeviceModel();
            // Gives the device model a back-reference to this view model.
            deviceModel._vm = this;

            // The header starts in the not-connected state until a scan succeeds.
            HeadText1.Value = Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_Unconnect1;
            HeadText2.Value = Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_UInconnect2;

            //接続監視タイマー
            idletimer = new ReactiveTimer(TimeSpan.FromSeconds(0.7)).AttachTo(this);
            // While connected, a failed IsConnect clears the connection state silently (no message
            // box) and stops the timer; when already disconnected the tick just stops the timer,
            // so polling does not continue without a connection.
            idletimer.Subscribe(b => {
                if (_connect.Value == true)
                {
                    if (!deviceModel.IsConnect())
                    {
                        _disconnectMessage(false);

                        idletimer.Stop();
                        idletimer.Reset();
                    }
                }
                else
                {
                    idletimer.Stop();
                    idletimer.Reset();
                }

            }).AttachTo(this);



            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// Stop plus Reset halts ticking and clears the timer's elapsed count before a device
        /// operation starts.
        /// </summary>
        private void _deviceCommand_begin()
        {
            //タイマーを止める
            idletimer.Stop();
            idletimer.Reset();
        }

        /// <summary>
        /// Called even after a failed command; if _connect is false by then, the next tick stops
        /// the timer again.
        /// </summary>
        private void _deviceCommand_end()
        {
            //Timerを再スタート
            idletimer.Start();
        }

        protected override void DisposeManaged()
        {
            LogUtil.TraceMethodEnter(this);
            LogUtil.TraceMethodExit(this);
        }

        /// <summary>
        /// The timer passes false so a lost connection only resets the header; user-driven commands
        /// pass true to also show the not-connected message.
        /// </summary>
        private void _disconnectMessage(bool bMessageBoxShow = true)
        {
            _connect.Value = false;
            if(bMessageBoxShow == true)
            {
                ShowMessageBox(Lanvalor.SS2_Win.Utility.Properties.Resources.Commend_Error_NotConnect);
            }
            HeadText1.Value = Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_Unconnect1;
            HeadText2.Value = Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_UInconnect2;
        }
        /// <summary>
        /// Returns the stored name for a serial, or assigns the next "DeviceN" name and saves it;
        /// with two names stored, a new serial gets "Device3". A null map from the settings is
        /// replaced with an empty one before use.
        /// </summary>
        private async Task<string> _getDeviceName(string serial)
        {
            var setting = await Setting.LoadAsync<UtilitySetting>();
            if (setting.DeviceNames == null)
            {
                setting.DeviceNames = new Dictionary<string, string>();
            }
            string name;
            if (setting.DeviceNames.ContainsKey(serial))
            {
                name = setting.DeviceNames[serial];
            }
            else
            {
                name = $"Device{(setting.DeviceNames.Count + 1)}";
                setting.DeviceNames.Add(serial, name);
                await Setting.SaveAsync(setting);
            }
            return name;
        }
        private async Task OnScanDevice()
        {
            bool rtv = false;
            // The scan runs on the thread pool; its result is copied out through the captured rtv.
            await Task.Run(() => {
                rtv = deviceModel.ScanDevice();
            });

            if (rtv == true)
            {
                deviceModel.DeviceName = await _getDeviceName(deviceModel.DeviceSerial);

                HeadText1.Value = Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_Connect1;
                // Dashes go in at index 12 first so the later insert at 8 is not shifted;
                // "0123456789ABCDEF" becomes "01234567-89AB-CDEF". The serial must be at least 12
                // characters long.
                string buf = deviceModel.DeviceSerial.Insert(12, "-").Insert(8, "-");
                HeadText2.Value = deviceModel.DeviceName + " (" + buf + ")";
                _connect.Value = true;
                // After the found message the device clock is set; that call's result is not
                // checked and shows no message.
                ShowMessageBox(Lanvalor.SS2_Win.Utility.Properties.Resources.ScanDevice_Found);

                //接続成功したら時刻をSetする（接続時と同じ動き）
                deviceModel.SetTime();
            }
            else
            {
                // The device model's last error text is both logged and shown to the user.
                LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                ShowMessageBox(deviceModel.GetLastErrorMessage());
            }
        }

        private async Task OnReadData()
        {
            // A lost connection is reported with a message box and the read is skipped.
            if (deviceModel.IsConnect() == false)
            {
                _disconnectMessage(true);
                return;
            }
            bool ret;
            var setting = await Setting.LoadAsync<UtilitySetting>();
            // This is the folder as SensorFolder returns it, so a missing or empty stored folder
            // yields the Personal\XonLog1Data fallback.
            string saveDir = setting.SensorFolder;

            ShowProgressBar(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_Reading);

            await Task.Run(() => {
                // The read runs off the UI thread; its bool result is not used, and the outcome is
                // judged from LastErrorCode and the file counts instead.
                ret = deviceModel.ReadDataToFileCSV(saveDir);
            });
            CloseProgressBar();

            //delay 1秒
            await Task.Delay(1000);

            // An out-of-time error still counts as a finished read, reported through the file
            // counts.
            if (deviceModel.LastErrorCode == ERROR_CODE.NO_ERR || deviceModel.LastErrorCode == ERROR_CODE.ERR_OUT_OF_TIME)
            {
                int successfilecount = deviceModel.SuccessFileCount;
                int timeerrorfilecount = deviceModel.ErrTimeFileCount;
                int skipcountfilecount = deviceModel.SkipFileCount;
                // Branch order matters: 0 success, 0 time-error and 3 skipped gives the
                // already-read message; 3 success and 2 time-error gives the mixed message with 5;
                // skipped files alongside successes are not mentioned.
                if (successfilecount == 0 && timeerrorfilecount == 0 && skipcountfilecount > 0)
                {
                    ShowMessageBox_AfterRead(string.Format(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_Done_Already));
                }
                else if (timeerrorfilecount > 0 && successfilecount > 0)
                {
                    // The count shown is the sum of both kinds of written files.
                    ShowMessageBox_AfterRead(string.Format(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_Done_IncludeNoTime, (successfilecount + timeerrorfilecount)));
                }
                else if (successfilecount > 0)
                {
                    ShowMessageBox_AfterRead(string.Format(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_Done, successfilecount));
                }
                else if (timeerrorfilecount > 0)
                {
                    ShowMessageBox_AfterRead(string.Format(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_Done_NoTime, timeerrorfilecount));
                }                
                else if (successfilecount == 0 && timeerrorfilecount == 0 && skipcountfilecount == 0)
                {
                    ShowMessageBox_AfterRead(string.Format(Lanvalor.SS2_Win.Utility.Properties.Resources.ReadData_NoData));
                }
            }
            else
            {
                LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                ShowMessageBox(deviceModel.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// The confirmation comes before the connection check, so declining never touches the
        /// device.
        /// </summary>
        private async Task OnDeleteData()
        {
            //Do you want to delete all device data?
            if(await ShowMessageBoxYesNo(Lanvalor.SS2_Win.Utility.Properties.Resources.DeleteData_Confirm) == false)
            {
                return;
            }
            if (deviceModel.IsConnect() == false)
            {
                _disconnectMessage(true);
                return;
            }
            bool ret = false;

            // The ring text is a literal and is not taken from the resources.
            ShowProgressRing("Please Wait...");
            await Task.Run(() => {
                ret = deviceModel.RemoveData();
            });
            //1秒delay
            await Task.Delay(1000);
            CloseProgressRing();
            //1秒delay
            await Task.Delay(1000);

            if (ret == true)
            {
                ShowMessageBox(Lanvalor.SS2_Win.Utility.Properties.Resources.DeleteData_Done);
            }
            else
            {
                LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                ShowMessageBox(deviceModel.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Runs synchronously, so the device call blocks the thread executing SetTimeCommand.
        /// </summary>
        private void OnSetTime()
        {
            if (deviceModel.IsConnect() == false)
            {
                _disconnectMessage(true);
                return;
            }
            if ( deviceModel.SetTime() == true)
            {
                ShowMessageBox(Lanvalor.SS2_Win.Utility.Properties.Resources.SetTime_Done);
            }
            else
            {
                LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                ShowMessageBox(deviceModel.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// The dialog opens with the effective folder, possibly the fallback, and settings are
        /// saved only when the user confirms and the path differs.
        /// </summary>
        private async Task OnSetting()
        {
            using (SettingDialogViewModel vm = new SettingDialogViewModel())
            {
                var setting = await Setting.LoadAsync<UtilitySetting>();
                vm.FolderPath.Value = setting.SensorFolder;


                // A null or false result, such as a cancelled dialog, leaves the settings
                // untouched.
                var result = await DialogHost.Show(new SettingDialog { DataContext = vm }, "RootDialog") as bool?;
                if (result != true)
                {
                    return;
                }
                if (setting.SensorFolder != vm.FolderPath.Value)
                {
                    setting.SensorFolder = vm.FolderPath.Value;
                    await Setting.SaveAsync(setting);
                }
            }            
        }

        /// <summary>
        /// Reads the current options from the device first; if that fails, no dialog is shown.
        /// </summary>
        private async Task OnSensorOption()
        {
            using (OptionViewModel vm = new OptionViewModel())
            {                
                //初期値(現在の設定）を表示
                uint samplingRate = 0; bool bEnableMagnet = true;
                if(deviceModel.GetOption(ref samplingRate,ref bEnableMagnet) == false)
                {
                    LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                    ShowMessageBox(deviceModel.GetLastErrorMessage());
                    return;
                }
               
                // Only 80 and 1000 map to a choice; any other reported rate leaves both rate
                // options unchecked.
                vm.IsSamplingRateHigh.Value = (samplingRate == 80);
                vm.IsSamplingRateLow.Value = (samplingRate == 1000);
                vm.IsMagnetEnableON.Value = bEnableMagnet;
                vm.IsMagnetEnableOFF.Value = !bEnableMagnet;

                var result = await DialogHost.Show(new OptionDialog { DataContext = vm }, "RootDialog") as bool?;


                if (result != true)
                {
                    return;
                }
                // Anything but the Low option is written as 80, so an unchecked pair also yields
                // 80.
                if(vm.IsSamplingRateLow.Value == true)
                {
                    samplingRate = 1000;
                }
                else
                {
                    samplingRate = 80;
                }
                // The magnet stays enabled unless OFF is explicitly selected.
                if (vm.IsMagnetEnableOFF.Value == true)
                {
                    bEnableMagnet = false;
                }
                else
                {
                    bEnableMagnet = true;
                }
                if (deviceModel.SetOption(samplingRate, bEnableMagnet) == false)
                {
                    LogUtil.LogError(this, deviceModel.GetLastErrorMessage());
                    ShowMessageBox(deviceModel.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// These helpers raise their event only when a handler is attached, and do nothing
        /// otherwise.
        /// </summary>
        public void ShowMessageBox(string msg)
        {
            if (EventShowMessageBox != null)
            {
                var args = new MessageEventArgs();
                args.message = msg;
                EventShowMessageBox(this, args);
            }
        }
        public void ShowMessageBox_AfterRead(string msg)
        {
            if (EventShowMessageBox_AfterRead != null)
            {
                var args = new MessageEventArgs();
                args.message = msg;
                EventShowMessageBox_AfterRead(this, args);
            }
        }
        public void ShowProgressRing(string msg)
        {
            if (EventShowProgressRing != null)
            {
                var args = new MessageEventArgs();
                args.message = msg;
                EventShowProgressRing(this, args);
            }
        }
        public void CloseProgressRing()
        {
            if (EventCloseProgressRing != null)
            {
                EventCloseProgressRing(this, System.EventArgs.Empty);
            }
        }
        public void ShowProgressBar(string msg)
        {
            if (EventShowProgressBar != null)
            {
                var args = new MessageEventArgs();
                args.message = msg;
                EventShowProgressBar(this, args);
            }
        }
        public void CloseProgressBar()
        {
            if (EventCloseProgressBar != null)
            {
                EventCloseProgressBar(this, System.EventArgs.Empty);
            }
        }
        #region "public View command"
        private void OnHelpCommand()
        {
            // Opens the help link from the resources through the shell.
            System.Diagnostics.Process.Start(Resources.App_HelpLink);
        }

        private async Task OnAboutCommand()
        {
            using (var vm = new AboutViewModel())
            {
                // The About dialog gets a reference back to this view model.
                vm.ParentViewModel.Value = this;
                await DialogHost.Show(new AboutDialog { DataContext = vm }, "RootDialog");
            }
        }
        #endregion

        #region "private command"

        private async Task<bool> ShowMessageBoxYesNo(string message)
        {
            using (var vm = new MessageBoxYesnoViewModel())
            {
                MessageBoxYesno dialog = new MessageBoxYesno();
                dialog.DataContext = vm;
                vm.DialogMessage.Value = message;

                var result = await DialogHost.Show(dialog, "RootDialog") as bool?;
                // Both false and a null result from a dismissed dialog count as No.
                return result == true ? true : false;
            }
        }

        #endregion

    }

    /// <summary>
    /// Carries the text for the show events raised above.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string message { get; set; }
    }
}
