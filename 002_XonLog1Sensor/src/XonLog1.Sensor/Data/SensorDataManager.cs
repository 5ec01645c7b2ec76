/*
 * Maps sensor log files onto the time axis of the selected movies, one DeviceDataLine per device
 * serial, next to a GpsModel. Callers add each movie's time with AddMovieTime and then load files.
 * Each line's range is fixed from _MovieTime when the line is created. Setters for calibration,
 * offset, drop time and In/Out only mark lines with RecalcFlag. GetNearestTimecodeData does the
 * marked work when it next reads that device, and it adds the shared video drop time to every
 * movie position first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Gps;
using Lanvalor.SS2_Win.Sensor.Properties;
using Lanvalor.SS2_Win.Sensor.Settings;

namespace Lanvalor.SS2_Win.Sensor
{
    /// <summary>
    /// 動画に対応するセンサデータ (デバイス毎のDeviceDataLine) とGPSデータの管理
    /// </summary>
    public class SensorDataManager : ILogEnabled
    {
        /// <summary>
        /// A public mutable static; callers read it as a search pattern, not as a bare extension.
        /// </summary>
        public static string DATAFILE_EXT = "*.txt";
        const string DATAFILE_VERSION = "XONLOG1X";
        /// <summary>
        /// Files carrying this version are read with axis normalization in ParseRecord.
        /// </summary>
        const string DATAFILE_VERSION_VER0 = "XONLOG10";     // 軸の正規化前の形式

        const double PEAK_GYRO_THRESHOLD_DEFAULT = 45.0;        // [deg]
        const double PEAK_GLEVEL_THRESHOLD_DEFAULT = 1.5;       // [G]

        public enum ERROR_CODE
        {
            OK = 0,
            OMIT_DEVICE_TO_GPS,     // 動画の時間のセンサデータが無い (GPSのみ使用)
            ERROR_NO_FOLDER,
            ERROR_FILE_READ,
            ERROR_SAMPLING_RATE,
            ERROR_OTHERS,
        }

        /// <summary>
        /// 選択された動画全体の時刻
        /// </summary>
        public struct MovieTime
        {
            public DateTime start;
            public DateTime end;
        }

        /// <summary>
        /// A start still equal to default(DateTime) means no movie has been added yet; ClearData
        /// resets it to that state.
        /// </summary>
        public MovieTime _MovieTime;
        public GpsModel Gps { get; }

        /// <summary>
        /// The device index used by every per-device method is the position in this list, in the
        /// order devices were first met while loading.
        /// </summary>
        readonly List<DeviceDataLine> _lines = new List<DeviceDataLine>();
        /// <summary>
        /// Null until LoadSettingsAsync finishes; GetOrAddLine then falls back to the header name
        /// or the serial.
        /// </summary>
        UtilitySetting _utilitySetting;
        /// <summary>
        /// Added to every movie position before it reaches a DeviceDataLine or the GPS times.
        /// </summary>
        TimeSpan _videoDropTime;
        TimeSpan _inPosition;
        TimeSpan _outPosition;

        public bool UsePeakGyro { get; set; }
        public bool UsePeakAcceleration { get; set; }
        public bool UsePeakGlevel { get; set; }

        /// <summary>
        /// Stored in a static field of DeviceDataLine, so the value is shared by all managers and
        /// lines in the process.
        /// </summary>
        public double PeakGyro_Threshold
        {
            get { return DeviceDataLine._PeakGyro_Threshold; }
            set { DeviceDataLine._PeakGyro_Threshold = value; }
        }
        public double PeakGLevel_Threshold
        {
            get { return DeviceDataLine._PeakAcceleration_Threshold; }
            set { DeviceDataLine._PeakAcceleration_Threshold = value; }
        }

        public bool HasData
        {
            get { return _lines.Count > 0; }
        }

        public SensorDataManager()
        {
            Gps = new GpsModel(this);
            UsePeakGyro = true;
            UsePeakAcceleration = true;
            PeakGyro_Threshold = PEAK_GYRO_THRESHOLD_DEFAULT;
            PeakGLevel_Threshold = PEAK_GLEVEL_THRESHOLD_DEFAULT;
        }

        #region エラーメッセージ

        public static void SetLanguage(CultureInfo culture)
        {
            Resources.Culture = culture;
        }

        public static string GetErrorMessage(ERROR_CODE errorCode)
        {
            switch (errorCode)
            {
                case ERROR_CODE.OK:
                    return Resources.SensorData_Ok;
                case ERROR_CODE.OMIT_DEVICE_TO_GPS:
                    return Resources.SensorData_OmitDeviceToGps;
                case ERROR_CODE.ERROR_NO_FOLDER:
                    return Resources.SensorData_ErrorNoFolder;
                case ERROR_CODE.ERROR_FILE_READ:
                    return Resources.SensorData_ErrorFileRead;
                case ERROR_CODE.ERROR_SAMPLING_RATE:
                    return Resources.SensorData_ErrorSamplingRate;
            }
            // ERROR_OTHERS and any value not listed above give the generic message.
            return Resources.SensorData_ErrorOthers;
        }
        #endregion

        #region 読込

        /// <summary>
        /// Needs to run before loading sensor files, because device names from the utility settings
        /// are applied only when a line is created.
        /// </summary>
        public async Task LoadSettingsAsync()
        {
            _utilitySetting = await Setting.LoadAsync<UtilitySetting>();
            Gps.LoadSettings(await Setting.LoadAsync<SensorSetting>());
        }

        public async Task<string> GetUtilitySaveFolderAsync()
        {
            // Reads the setting again instead of using the cached _utilitySetting, so it works
            // before LoadSettingsAsync.
            var setting = await Setting.LoadAsync<UtilitySetting>();
            return setting.SensorFolder;
        }

        public void ClearData()
        {
            // The drop time and the In/Out positions are kept.
            _lines.Clear();
            Gps.ClearGpsData();
            _MovieTime = new MovieTime();
        }

        /// <summary>
        /// 選択された動画ファイル1つ分の時刻を加える
        /// </summary>
        public void AddMovieTime(DateTime localStart, TimeSpan duration)
        {
            DateTime end = localStart + duration;
            // Example: adding 10:00 for 5 min and then 09:58 for 1 min gives start 09:58 and end
            // 10:05, because the second end, 09:59, is earlier.
            if (_MovieTime.start == default(DateTime) || localStart < _MovieTime.start)
            {
                _MovieTime.start = localStart;
            }
            if (end > _MovieTime.end)
            {
                _MovieTime.end = end;
            }
            // Resets Out to the whole span, overwriting a value set earlier through SetInOut.
            _outPosition = _MovieTime.end - _MovieTime.start;
        }

        /// <summary>
        /// 保存フォルダーから動画の時間に掛かるセンサデータファイルを探して読み込む
        /// </summary>
        public ERROR_CODE CreateSensorDataLineAll(string saveDir)
        {
            var search = new SearchSensorDataFileList();
            // Any false result from the search is reported as ERROR_NO_FOLDER.
            if (!search.SearchFiles(_MovieTime.start, _MovieTime.end, saveDir))
            {
                return ERROR_CODE.ERROR_NO_FOLDER;
            }
            return LoadSensorDataWithFileNames(search.FoundFileItemList.Select(f => Path.Combine(f.folder, f.fname)).ToArray());
        }

        /// <summary>
        /// 指定のセンサデータファイルを読み込み、デバイス毎に動画の時間軸へ配置する
        /// </summary>
        public ERROR_CODE LoadSensorDataWithFileNames(string[] files)
        {
            // GPS data is left untouched; only the device lines are rebuilt.
            _lines.Clear();
            ERROR_CODE result = ERROR_CODE.OK;
            foreach (string file in files)
            {
                // A failing file is logged and skipped, and loading goes on with the rest. The
                // returned code is the last error seen, even if other files loaded.
                ERROR_CODE error = LoadFile(file);
                if (error != ERROR_CODE.OK)
                {
                    this.LogWarning("Skipped {File}: {Error}", file, error);
                    result = error;
                }
            }
            // Lines can exist even when errors were returned, because a failing file may already
            // have created its line or filled some records.
            if (_lines.Count == 0)
            {
                // No device and no error means the movie time has no sensor data, so only GPS will
                // be used.
                return result == ERROR_CODE.OK ? ERROR_CODE.OMIT_DEVICE_TO_GPS : result;
            }

            foreach (var line in _lines)
            {
                line._Calc_RPM();
                // Both flags are set so the first GetNearestTimecodeData call for each line runs
                // calibration and counter work.
                line.recalcFlag = RecalcFlag.Calibration | RecalcFlag.Counter;
            }
            return result;
        }

        ERROR_CODE LoadFile(string file)
        {
            try
            {
                using (var reader = new StreamReader(file, Encoding.GetEncoding("shift_jis")))
                {
                    // The first line is skipped. The second is the comma-separated header, and a
                    // missing one becomes a single empty column that fails the check below.
                    reader.ReadLine();
                    string[] header = (reader.ReadLine() ?? "").Split(',');
                    // A header that ends just before the DEVICE_NAME column is accepted; that name
                    // is then read as empty.
                    if (header.Length < (int)FILE_HEADER_XSS21000.DEVICE_NAME
                        || (header[(int)FILE_HEADER_XSS21000.VERSION] != DATAFILE_VERSION && header[(int)FILE_HEADER_XSS21000.VERSION] != DATAFILE_VERSION_VER0))
                    {
                        return ERROR_CODE.ERROR_FILE_READ;
                    }
                    bool normalize = header[(int)FILE_HEADER_XSS21000.VERSION] == DATAFILE_VERSION_VER0;
                    string serial = header[(int)FILE_HEADER_XSS21000.DEVICE];
                    // The start time comes from the file name when FileItem can parse it.
                    // Otherwise DateTime.Parse reads the STARTDT column using the current culture.
                    DateTime start = FileItem.ParseFileName(Path.GetFileName(file), out FileItem item) ? item.stDT : DateTime.Parse(header[(int)FILE_HEADER_XSS21000.STARTDT]);
                    // Sample interval in milliseconds; a value that is not a number throws and
                    // becomes ERROR_FILE_READ.
                    uint delay = uint.Parse(header[(int)FILE_HEADER_XSS21000.DELAYMS]);
                    string name = header.Length > (int)FILE_HEADER_XSS21000.DEVICE_NAME ? header[(int)FILE_HEADER_XSS21000.DEVICE_NAME] : "";

                    DeviceDataLine line = GetOrAddLine(serial, name);
                    // The line stays in _lines even when this check fails.
                    if (!line._IsInitSamplingRate(delay))
                    {
                        return ERROR_CODE.ERROR_SAMPLING_RATE;
                    }
                    line.datafiles.Add(file);
                    line.filecount = line.datafiles.Count;

                    // One more line is skipped before the records begin.
                    reader.ReadLine();
                    // Slot of the first record. Example: line.stDT 11:59:58.000, file start
                    // 12:00:00.000 and delay 10 give 2000 / 10 = 200. Records are then stored at
                    // 200, 201 and so on.
                    int index = (int)Math.Round((start - line.stDT).TotalMilliseconds / delay);
                    string text;
                    for (; (text = reader.ReadLine()) != null; index++)
                    {
                        // Records before the line's start are dropped one by one until the index
                        // reaches zero. Reading stops at the first index past rec_cnt. A later
                        // file of the same device overwrites the slots it shares.
                        if (index < 0) continue;
                        if (index >= line.rec_cnt) break;
                        line.pSD[index] = ParseRecord(text.Split(','), normalize);
                    }
                }
                return ERROR_CODE.OK;
            }
            catch (Exception ex)
            {
                // Parse errors land here too; records already stored from this file remain.
                this.LogError(ex, "Read failed. {File}", (object)file);
                return ERROR_CODE.ERROR_FILE_READ;
            }
        }

        DeviceDataLine GetOrAddLine(string serial, string name)
        {
            var line = _lines.FirstOrDefault(l => l.device_serial == serial);
            if (line == null)
            {
                // The range uses _MovieTime at this moment, with a margin on each side, so
                // AddMovieTime has to come first.
                line = new DeviceDataLine(this)
                {
                    device_serial = serial,
                    stDT = _MovieTime.start - DeviceDataLine.DATA_MARGIN_TIMESPAN,
                    edDT = _MovieTime.end + DeviceDataLine.DATA_MARGIN_TIMESPAN_END,
                };
                string settingName = null;
                _utilitySetting?.DeviceNames?.TryGetValue(serial, out settingName);
                // Name priority: the name from the utility settings, then the header name, then
                // the serial.
                line.device_short_name = !string.IsNullOrEmpty(settingName) ? settingName
                    : !string.IsNullOrEmpty(name) ? name : serial;
                _lines.Add(line);
            }
            return line;
        }

        static SensorData ParseRecord(string[] col, bool normalize)
        {
            // Parses with the invariant culture, so the decimal point is always '.'; a missing
            // column throws IndexOutOfRangeException, which LoadFile catches.
            Func<FILE_COLUMN_XSS21000, double> value = c => double.Parse(col[(int)c], CultureInfo.InvariantCulture);
            var sd = new SensorData();
            sd._acc = new triaxial(value(FILE_COLUMN_XSS21000.ACC_X), value(FILE_COLUMN_XSS21000.ACC_Y), value(FILE_COLUMN_XSS21000.ACC_Z));
            sd._rot = new triaxial(value(FILE_COLUMN_XSS21000.ROT_X), value(FILE_COLUMN_XSS21000.ROT_Y), value(FILE_COLUMN_XSS21000.ROT_Z));
            if (normalize)
            {
                sd._acc = Orientation.deviceAxisNormalization(sd._acc);
                sd._rot = Orientation.deviceAxisNormalization_rot(sd._rot);
            }
            sd._deg = (float)value(FILE_COLUMN_XSS21000.DEG);
            sd._hmd = (float)value(FILE_COLUMN_XSS21000.PRS);
            // The last two casts drop any fractional part of the parsed value.
            sd._mag_cnt = (ushort)value(FILE_COLUMN_XSS21000.MAG_CNT);
            sd._mag_sw_byte = (byte)value(FILE_COLUMN_XSS21000.MAG_SW);
            return sd;
        }
        #endregion

        #region デバイス情報

        public int GetDeviceNum()
        {
            return _lines.Count;
        }

        public string GetDeviceName(int device)
        {
            // Any device index from 0 to GetDeviceNum() - 1 works; others throw
            // ArgumentOutOfRangeException.
            return _lines[device].device_short_name;
        }

        public string GetDeviceSerial(int device)
        {
            return _lines[device].device_serial;
        }

        public string[] GetDataFiles(int device)
        {
            return _lines[device].datafiles.ToArray();
        }
        #endregion

        #region タイミング

        public TimeSpan GetCalibration(int device)
        {
            return _lines[device].CalibrationElapsedPosition;
        }

        public void SetCalibration(int device, TimeSpan position)
        {
            _lines[device].CalibrationElapsedPosition = position;
            // Only marks the line; the calibration is applied on the next GetNearestTimecodeData
            // for this device.
            _lines[device].recalcFlag |= RecalcFlag.Calibration;
        }

        public TimeSpan GetStartTimeOffset(int device)
        {
            return _lines[device].offset;
        }

        public void SetStartTimeOffset(int device, TimeSpan offset)
        {
            _lines[device].offset = offset;
            // The offset moves the whole line, so both the calibration and the In-Out counter need
            // redoing.
            _lines[device].recalcFlag |= RecalcFlag.Calibration | RecalcFlag.Counter;
        }

        /// <summary>
        /// 動画位置付近のデータの始まりに合わせるオフセット
        /// </summary>
        public TimeSpan SearchStartTimeOffset(int device, TimeSpan position)
        {
            // The drop time is added so the search runs in sensor time, as GetNearestTimecodeData
            // does.
            return _lines[device].SearchStartOffset(position + _videoDropTime);
        }

        /// <summary>
        /// 動画の時刻のずれ (全動画ファイル共通)
        /// </summary>
        public TimeSpan GetVideoDropTime(int movieNo)
        {
            // movieNo is ignored; one drop time applies to all movies.
            return _videoDropTime;
        }

        public void SetVideoDropTime(TimeSpan dropTime)
        {
            _videoDropTime = dropTime;
            foreach (var line in _lines)
            {
                line.recalcFlag |= RecalcFlag.Calibration | RecalcFlag.Counter;
            }
        }

        /// <summary>
        /// In and Out are movie positions. GPS gets them as absolute times through FromElapsedTime,
        /// and the lines only need their counters redone.
        /// </summary>
        public void SetInOut(TimeSpan inPosition, TimeSpan outPosition)
        {
            _inPosition = inPosition;
            _outPosition = outPosition;
            foreach (var line in _lines)
            {
                line.recalcFlag |= RecalcFlag.Counter;
            }
            Gps.SetInOut(FromElapsedTime(inPosition), FromElapsedTime(outPosition));
        }

        /// <summary>
        /// 動画の位置 → 時刻
        /// </summary>
        public DateTime FromElapsedTime(TimeSpan position)
        {
            // Example: start 10:00:00, position 30 s and drop time 2 s give 10:00:32.
            return _MovieTime.start + position + _videoDropTime;
        }
        #endregion

        /// <summary>
        /// 動画の位置のデバイスの値
        /// </summary>
        public SensorData GetNearestTimecodeData(int device, TimeSpan position)
        {
            var line = _lines[device];
            // Calibration runs before the counter, and the cached angle calculation is cleared
            // after the new calibration is set.
            if ((line.recalcFlag & RecalcFlag.Calibration) != 0)
            {
                line.SetCalibration(line.CalibrationElapsedPosition + _videoDropTime);
                line._Clear_Angle_Calc();
            }
            if ((line.recalcFlag & RecalcFlag.Counter) != 0)
            {
                line._Recalc_Counter(_inPosition + _videoDropTime, _outPosition + _videoDropTime);
            }
            // The flags are cleared only after both steps ran, so a device never read keeps its
            // pending work.
            line.recalcFlag = RecalcFlag.None;

            return line.GetNearestTimecodeData(position + _videoDropTime);
        }
    }
}
