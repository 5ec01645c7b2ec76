/*
 * Wraps the shared SS2.Device instance to scan for a device, read its logged datasets into text
 * files, erase records, and get or set its recording options and clock. Every call targets device
 * index _deviceNo, which stays 0, so only the first device found is used. Each operation stores an
 * ERROR_CODE in LastErrorCode, plus the exception text when one is caught, and GetLastErrorMessage
 * later turns these into a message. ScanDevice should run before ReadDataToFileCSV because it
 * fills DeviceSerial, which goes into file names and headers. Read progress goes out through two
 * Subjects whose subscribers copy values into _vm, and ProgressBar_CancelledCommand sets a flag
 * that the read loop checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Lanvalor.SS2_Win.Utility.ViewModels;
using Lanvalor.SS2_Win.Utility.Properties;
using System.Globalization;
using Reactive.Bindings;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace Lanvalor.SS2_Win.Utility.SS2
{
    class SS2DeviceModel
    {
        //データ出力時のファイル名用 ファイル拡張子リスト 
        public static string DATAFILE_EXT = "*.txt";                   //読込用
        /// <summary>
        /// First field of each file's second header line, identifying the file format.
        /// </summary>
        public static string DATAFILE_VERSION = "XONLOG1X";      //書込用

        public string DeviceSerial { get; private set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Every operation sets this except IsConnect, which leaves it unchanged when the device is
        /// connected.
        /// </summary>
        public ERROR_CODE LastErrorCode { get; private set; }
        public int SuccessFileCount { get; private set; }
        public int ErrTimeFileCount { get; private set; }
        public int SkipFileCount { get; private set; }

        private uint _deviceNo;
        /// <summary>
        /// Cleared at the start of each read, set by ProgressBar_CancelledCommand, and checked
        /// before every record is read.
        /// </summary>
        private bool ProgressBar_Cancelled;

        private string _LastErrorExceptionMessage = "";
        //SS2へのアクセスがWPFとは別のスレッドで実施されるため、実行スレッドが異なるとエラーになってしまうため
        //SubjectとSubscribeを使用して、別スレッドからの呼び出しをすることで回避して対応を行っている

        private readonly Subject<int> _ProgressBar_Value = new Subject<int>();
        /// <summary>
        /// OnNext on the Subject runs the constructor's subscriber on whichever thread called it,
        /// so the device thread only pushes ints and never touches the view model directly.
        /// </summary>
        private IObservable<int> ProgressBar_Value { get { return _ProgressBar_Value; } }

        private readonly Subject<int> _ProgressBar_Maximum = new Subject<int>();
        private IObservable<int> ProgressBar_Maximum { get { return _ProgressBar_Maximum; } }
        public void ProgressBar_CancelledCommand()
        {
            ProgressBar_Cancelled = true;
        }

        /// <summary>
        /// Must be assigned before a read for progress to reach the UI; while it is null the
        /// subscribers drop every value.
        /// </summary>
        public MainWindowViewModel _vm;

        /// <summary>
        /// Only ERR_EXCEPTION uses the stored exception text; NO_ERR and any unlisted code fall to
        /// the generic "Error".
        /// </summary>
        public string GetLastErrorMessage()
        {
            string ErrorMessage;

            switch (LastErrorCode)
            {
                case ERROR_CODE.ERR_OUT_OF_TIME:
                    ErrorMessage = Resources.ReadData_Error_NotSetTimeData;
                    break;
                case ERROR_CODE.ERR_DEVICE_NOT_FOUND:
                    ErrorMessage = Resources.ScanDevice_Error_NoDevice;
                    break;
                case ERROR_CODE.ERR_DEVICE_NOT_CONNECT:
                    ErrorMessage = Resources.Commend_Error_NotConnect;
                    break;
                case ERROR_CODE.ERR_EXCEPTION:
                    ErrorMessage = _LastErrorExceptionMessage;
                    break;
                default:
                    ErrorMessage = "Error";
                    break;
            }

            return ErrorMessage;
        }

        public SS2DeviceModel()
        {
            LastErrorCode = ERROR_CODE.NO_ERR;
            _deviceNo = 0;

            // Subscribed once for the object's lifetime; nothing in this class calls OnCompleted,
            // so the completion lambdas only run if someone else completes the subjects.
            ProgressBar_Value.Subscribe((int data) => { if (_vm != null) _vm.ProgressBar_Value.Value = data; },
                              () => { Console.WriteLine(" Value Complete"); });

            ProgressBar_Maximum.Subscribe((int data) => { if (_vm != null) _vm.ProgressBar_Maximum.Value = data; },
                              () => { Console.WriteLine("Max Complete"); });
        }

        public bool ScanDevice()
        {
            SS2.Device dev = SS2.Device.GetInstance();
            // This call sits outside the try, so an exception from it reaches the caller instead
            // of being stored in LastErrorCode.
            uint devCount = dev.ScanDevice();

            try
            {
                // With one or more devices the first index is used; with zero, DeviceSerial is
                // cleared and ERR_DEVICE_NOT_FOUND is stored.
                if (devCount >= 1)
                {
                    DeviceSerial = dev.GetDeviceSN(_deviceNo);
                    LastErrorCode = ERROR_CODE.NO_ERR;

                    dev.Indicate(_deviceNo);        //機器状態の確認LED点灯
                    dev.SetTime(_deviceNo);         //SS2の時間を現在時刻に設定する
                    return true;
                }
                else
                {
                    DeviceSerial = "";
                    LastErrorCode = ERROR_CODE.ERR_DEVICE_NOT_FOUND;
                }
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }

        /// <summary>
        /// Each dataset on the device becomes one comma-separated .txt file. Its records are
        /// written to a temp file first, and the temp file is moved into a dated folder or NoDate
        /// only after every record has been read. Returns true only when nothing threw and no
        /// dataset had an invalid date.
        /// </summary>
        public bool ReadDataToFileCSV(string saveDir)
        {
            ProgressBar_Cancelled = false;
            LastErrorCode = ERROR_CODE.NO_ERR;
            SuccessFileCount = 0;
            ErrTimeFileCount = 0;
            SkipFileCount = 0;

            SS2.Device dev = SS2.Device.GetInstance();
            SS2.MetaDataArray mdArray = null;

            // One temp path serves every dataset in turn, so only one partial file exists at a
            // time; FileMode.Create below overwrites any leftover.
            string savePathTemp = Path.Combine(saveDir, "_temp.tmp");

            try
            {
                Directory.CreateDirectory(saveDir);        //保存先作成

                dev.Indicate(_deviceNo);                   //機器状態の確認LED点灯

                mdArray = dev.GetMetaData(_deviceNo);      //読込可能なログデータ数を確認する。

                //プログレスバーのMax値算出
                uint maxPos = 0;
                uint curPos = 0;
                for (int m = 0; m < mdArray.Count(); m++)
                {
                    // The progress maximum is the total record count of all datasets, e.g. 100 +
                    // 250 records gives 350.
                    maxPos += mdArray[m].rec_cnt;
                }
                _ProgressBar_Maximum.OnNext((int)maxPos);

                _ProgressBar_Value.OnNext((int)curPos);

                //１ファイル１データセットのファイル出力
                for (int m = 0; m < mdArray.Count(); m++)
                {
                    //保存先ファイル名作成
                    DateTime date = mdArray[m].date;
                    // Recording length in whole seconds, truncated: 600 records at 100 ms gives
                    // 60000/1000 = 60, written as "00000060"; 5 records at 150 ms gives 0.
                    UInt32 FileSaveTime = (mdArray[m].rec_cnt * mdArray[m].delay) / 1000;

                    bool bOutputOfTime;
                    String fileName, folder;

                    // Dates from 2016 on count as valid device timestamps; earlier ones go to
                    // NoDate and are counted in ErrTimeFileCount.
                    if (date.Year >= 2016)
                    {
                        // E.g. start 2016-03-05 14:07:09, 60 s, serial ABC gives
                        // LOG_20160305140709_00000060_ABC.txt in folder 20160305.
                        fileName = string.Format("LOG_{0}_{1}_{2}.txt",
                                        date.ToString("yyyyMMddHHmmss"),
                                        FileSaveTime.ToString("00000000"),
                                        DeviceSerial);
                        folder = date.ToString("yyyyMMdd");
                        bOutputOfTime = true;
                    }
                    else
                    {
                        DateTime nowDate = DateTime.Now;

                        fileName = string.Format("NODATE_{0}_{1}_{2}_{3}.txt", nowDate.ToString("yyyyMMddHHmmss"), m.ToString("0"),
                                    FileSaveTime.ToString("00000000"),
                                    DeviceSerial);
                        // NODATEはデータ表示までに同じファイル名が生成されないようnowDateとmの値もファイル名に使用

                        folder = "NoDate";
                        bOutputOfTime = false;
                    }
                    String path = Path.Combine(saveDir, folder);
                    String fileName_wf = Path.Combine(saveDir, folder, fileName);                   //出力先が決定した

                    // A file already at the target path means this dataset was saved before, so it
                    // is counted as skipped and not read again.
                    if (File.Exists(fileName_wf))
                    {
                        SkipFileCount++;
                        continue;
                    }

                    FileStream fs = null;
                    StreamWriter sw = null;
                    bool bReadFinish = false;
                    SS2.Device.SS2_CON handle = null;

                    try
                    {
                        fs = new FileStream(savePathTemp, FileMode.Create, FileAccess.Write);
                        // Output is Shift_JIS, which matters for non-ASCII text in DeviceName.
                        sw = new StreamWriter(fs, Encoding.GetEncoding("shift_jis"));

                        //ヘッダ情報
                        sw.WriteLine("Version,DeviceSerialNo,StartDatetime,Interval[ms],Record Count,DeviceName");
                        // The start date here uses the current culture's format, while the sensor
                        // values below use the invariant culture.
                        sw.WriteLine(DATAFILE_VERSION + "," +
                                     DeviceSerial + "," +
                                     mdArray[m].date.ToString() + "," +
                                     mdArray[m].delay + "," +
                                     mdArray[m].rec_cnt + "," +
                                     DeviceName);
                        sw.WriteLine("line,time,Acceleration(X)[g],Acceleration(Y)[g],Acceleration(Z)[g],AngularRate(X)[dps],AngularRate(Y)[dps],AngularRate(Z)[dps],Temperature[degree],Pressure[hPa],MagnetCount,MagnetSwitch");

                        // The time column starts at zero and advances by one sampling interval per
                        // record, e.g. 100 ms gives 0:00:00.00, 0:00:00.10, 0:00:00.20.
                        TimeSpan delay = TimeSpan.FromMilliseconds(mdArray[m].delay);
                        TimeSpan nexttime = TimeSpan.FromMilliseconds(0);

                        //データ行
                        handle = dev.GetSensorDataInit(_deviceNo, (byte)m);
                        for (int l = 0; l < mdArray[m].rec_cnt; l++)
                        {
                            if (ProgressBar_Cancelled)
                            {
                                break;  //readprogressbarキャンセル
                            }

                            SS2.SensorData sd = dev.GetSensorData(handle);

                            //初代デバイスのための補正
                            sd = deviceAxisNormalization(sd);

                            // Invariant culture makes the decimal separator always '.', so it
                            // never clashes with the comma between fields; MagnetSwitch is written
                            // as 0 or 1, and the elapsed-time format prints only TimeSpan.Hours,
                            // not days.
                            sw.WriteLine("{0}," +
                                         "{1}," +
                                         sd.acc_x.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.acc_y.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.acc_z.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.rot_x.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.rot_y.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.rot_z.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.deg.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.prs.ToString(CultureInfo.InvariantCulture) + "," +
                                         sd.mag_cnt.ToString(CultureInfo.InvariantCulture) + "," +
                                         ((sd.mag_sw == false) ? "0" : "1"),
                                         l, nexttime.ToString(@"h\:mm\:ss\.ff"));
                            nexttime = nexttime.Add(delay);

                            curPos++;                              //プログレスバー更新
                            _ProgressBar_Value.OnNext((int)curPos);

                        } //1ファイル保存開始1ファイル保存終了

                        // True only when the loop ran through every record without cancellation
                        // and without an exception.
                        bReadFinish = !ProgressBar_Cancelled;
                    }
                    catch (Exception e)
                    {
                        // A failure in one dataset is recorded but does not stop the loop; later
                        // datasets are still tried, and the method then returns false.
                        LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                        _LastErrorExceptionMessage = e.Message;
                    }
                    finally
                    {
                        // The read handle is ended first, then the writer is closed before its
                        // stream, so the temp file is flushed and unlocked before it is moved or
                        // deleted.
                        if (null != handle) dev.GetSensorDataEnd(handle);
                        if (null != sw) sw.Close();
                        if (null != fs) fs.Close();
                    }

                    if (bReadFinish)
                    {
                        if (bOutputOfTime)
                        {
                            SuccessFileCount++;
                        }
                        else
                        {
                            ErrTimeFileCount++;
                        }

                        Directory.CreateDirectory(path);             //出力フォルダの作成
                        // Any exception from the move reaches the outer catch, which ends the
                        // whole read.
                        File.Move(savePathTemp, fileName_wf);        //ファイル名変更ファイル移動
                    }
                    else
                    {
                        if (File.Exists(savePathTemp)) File.Delete(savePathTemp);    //読み込みが完了していないときは削除
                        // Only cancellation stops the loop here; a dataset that failed with an
                        // exception is discarded and the next one is tried.
                        if (ProgressBar_Cancelled) break;  //Readprogressbarキャンセル
                    }
                }
                if ((LastErrorCode == ERROR_CODE.NO_ERR) && (ErrTimeFileCount > 0))
                {
                    // Reported only when no other error happened; the undated files are still
                    // saved under NoDate.
                    LastErrorCode = ERROR_CODE.ERR_OUT_OF_TIME;     //時間不正が存在したときはエラーメッセージをダイアログ表示させる
                    return false;
                }
                // A cancelled read with no exception and no undated dataset still returns true.
                return LastErrorCode == ERROR_CODE.NO_ERR;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }
            finally
            {
                // Metadata is released after success, failure or cancellation alike.
                if (null != mdArray) SS2.Device.FreeData(mdArray);
            }

            return false;
        }

        /// <summary>
        /// Erases every record on the device, so a read should finish first or the data is lost.
        /// </summary>
        public bool RemoveData()
        {
            SS2.Device dev = SS2.Device.GetInstance();

            try
            {
                dev.Indicate(_deviceNo);                //機器状態の確認LED点灯
                dev.EraseRec(_deviceNo);                //全てのログデータを削除する
                LastErrorCode = ERROR_CODE.NO_ERR;
                return true;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }

        public bool SetOption(uint delay_ms, bool magnet_enable)
        {
            SS2.Device dev = SS2.Device.GetInstance();

            try
            {
                dev.Indicate(_deviceNo);                //機器状態の確認LED点灯

                // Read-modify-write, so RecConf fields other than the two set here keep their
                // values on the device.
                SS2.RecConf conf = dev.GetRecConfig(_deviceNo);
                conf.sampling_ratio = delay_ms;
                conf.mag_enable = magnet_enable;
                dev.SetRecConfig(_deviceNo, conf);

                LastErrorCode = ERROR_CODE.NO_ERR;
                return true;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }

        /// <summary>
        /// The ref arguments change only if GetRecConfig succeeds; on failure the caller's values
        /// stay as they were.
        /// </summary>
        public bool GetOption(ref uint delay_ms, ref bool magnet_enable)
        {
            SS2.Device dev = SS2.Device.GetInstance();

            try
            {
                dev.Indicate(_deviceNo);                //機器状態の確認LED点灯

                SS2.RecConf conf = dev.GetRecConfig(_deviceNo);
                magnet_enable = conf.mag_enable;
                delay_ms = conf.sampling_ratio;

                LastErrorCode = ERROR_CODE.NO_ERR;
                return true;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }

        public bool SetTime()
        {
            SS2.Device dev= SS2.Device.GetInstance();

            try
            {
                dev.Indicate(_deviceNo);                //機器状態の確認LED点灯
                dev.SetTime(_deviceNo);                 //SS2の時間を現在時刻に設定する

                LastErrorCode = ERROR_CODE.NO_ERR;
                return true;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }
        /// <summary>
        /// Returns false both when the device is not connected and when the check throws;
        /// LastErrorCode tells the two apart.
        /// </summary>
        public bool IsConnect()
        {
            SS2.Device dev = SS2.Device.GetInstance();

            try
            {

                if (!dev.IsConnect(_deviceNo))          //デバイスの接続を確認
                {
                    LastErrorCode = ERROR_CODE.ERR_DEVICE_NOT_CONNECT;
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LastErrorCode = ERROR_CODE.ERR_EXCEPTION;
                _LastErrorExceptionMessage = e.Message;
            }

            return false;
        }
        /// <summary>
        /// Remaps axes: acc_x takes sd1.acc_y, acc_y takes sd1.acc_x, acc_z is negated; rot_x takes
        /// sd1.rot_y, rot_y takes negated sd1.rot_x, rot_z is negated. Every other field keeps
        /// sd1's value.
        /// </summary>
        private SS2.SensorData deviceAxisNormalization(SS2.SensorData sd1)
        {

            SS2.SensorData sd2 = sd1;
            sd2.acc_x = sd1.acc_y;
            sd2.acc_y = sd1.acc_x;
            sd2.acc_z = -sd1.acc_z;
            sd2.rot_x = sd1.rot_y;
            sd2.rot_y = -sd1.rot_x;
            sd2.rot_z = -sd1.rot_z;
            return sd2;
        }
    }
}
