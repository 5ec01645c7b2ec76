/*
 * Loads NMEA GPS logs for a movie into a list of GpsData samples and answers playback-time queries
 * against them: an interpolated sample at a given time, and the route polyline split at the
 * current position. A playback DateTime is mapped to record time by subtracting the user offset
 * (_OffsetTime) and the per-file offset fixed by the first loaded file, then found by a forward
 * scan that resumes from a remembered index. Derived results (axis maxima snapped to unit scales,
 * peak-speed marks, and the route projected into a drawing rectangle) are computed lazily. Every
 * setter that affects them clears _calc_done_max or _calc_done_route, and each query method
 * recomputes before answering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Sensor.Settings;
using Lanvalor.SS2_Win.Sensor.Properties;

namespace Lanvalor.SS2_Win.Gps
{
    public class GpsModel : ILogEnabled
    {
        /// <summary>
        /// Result of the load methods; GetErrorMessage turns each code into a resource string.
        /// MightNotFirst means no log matched the movie name but the GPS folder holds other .log
        /// files.
        /// </summary>
        public enum GPS_ERROR_CODE
        {
            Success = 0,
            NoFiles,
            Exception,
            EmptyData,
            MightNotFirst,
        }
        /// <summary>
        /// BoundRect is in raw (longitude, negated latitude) units and DrawRect in drawing units
        /// inside DrawingArea; GetRoute and GetRouteAll map each of Points from the first to the
        /// second.
        /// </summary>
        public struct Route
        {
            public System.Windows.Rect BoundRect;
            public System.Windows.Rect DrawRect;
            public System.Collections.Generic.List<Point> Points;
            public System.Windows.Rect DrawingArea;
        }
        /// <summary>
        /// Paths of every file loaded successfully, in load order; emptied by ClearGpsData.
        /// </summary>
        public List<string> datafiles;

        public static string SPEED_UNIT_KIROMETER_HOUR = "km/h";
        public static string SPEED_UNIT_MILE_HOUR = "mph";
        public static string ALTITUDE_UNIT_METER = "M";
        public static string ALTITUDE_UNIT_FEET = "Ft";

        /// <summary>
        /// Each array lists candidate axis maxima in ascending order; _Calc_Max picks the smallest
        /// entry not below the measured peak. They are static, so LoadSettings replaces them for
        /// every instance.
        /// </summary>
        public static int[] SPEED_SCALES_KIROMETER_HOUR = { 100, 200, 300, 500, 1000, 2000, 4000, 8000, 10000 };
        public static int[] SPEED_SCALES_MILE_HOUR = { 100, 300, 500, 1000, 2000, 5000, 6000 };
        public static int[] ALTITUDE_SCALES_METER = { 100, 200, 400, 1000, 2000, 4000, 8000 };
        public static int[] ALTITUDE_SCALES_FEET = { 300, 600, 1000, 3000, 6000, 10000, 30000 };

        public enum GPS_SPEED_UNIT
        {
            KIROMETER_HOUR = 0,
            MILE_HOUR = 1,
        }
        public enum GPS_ALTITUDE_UNIT
        {
            METER = 0,
            FEET = 1,
        }

        Route _Route;
        /// <summary>
        /// Samples kept in load order; the time search assumes their _dt values ascend.
        /// </summary>
        List<GpsData> _GD;
        TimeSpan _OffsetTime;
        /// <summary>
        /// Null until the first successful file load sets it; later files reuse the same value.
        /// </summary>
        TimeSpan? _fileOffsetTime;
        /// <summary>
        /// Window bounds; _Calc_Max and _Calc_RouteRect turn them into a record index range through
        /// _fromRecDateTime.
        /// </summary>
        DateTime _InDT, _OutDT;
        /// <summary>
        /// Record count captured by InitialCalculation; searches stop at this bound rather than at
        /// _GD.Count.
        /// </summary>
        int _rec_cnt;
        SensorDataManager _parent;
        /// <summary>
        /// Dirty flags: _calc_done_route covers the route points and rectangles, _calc_done_max
        /// covers peaks, scales and the auto threshold.
        /// </summary>
        bool _calc_done_route;
        bool _calc_done_max;
        /// <summary>
        /// Search hint holding the last matched record index; it persists across calls so that
        /// forward playback does not rescan from zero.
        /// </summary>
        int _last_seek;

        /// <summary>
        /// Scale arrays picked by _LoadScale for the current unit modes just before snapping.
        /// </summary>
        int[] _speed_scale;
        int[] _height_scale;

        GPS_SPEED_UNIT _SpeedUnitMode;
        GPS_ALTITUDE_UNIT _AltitudeUnitMode;

        public double SpeedMax { get; private set; }
        public double AltitudeMin { get; private set; }
        public double AltitudeMax { get; private set; }

        public GPS_SPEED_UNIT SpeedUnitMode
        {
            get
            {
                return _SpeedUnitMode;
            }
            set
            {
                if (_SpeedUnitMode != value)
                {
                    _SpeedUnitMode = value;
                    _calc_done_max = false;
                }
            }
        }
        public GPS_ALTITUDE_UNIT AltitudeUnitMode
        {
            get
            {
                return _AltitudeUnitMode;
            }
            set
            {
                if (_AltitudeUnitMode != value)
                {
                    _AltitudeUnitMode = value;
                    _calc_done_max = false;
                }
            }
        }
        public string SpeedUnit
        {
            get
            {
                if (_SpeedUnitMode == GPS_SPEED_UNIT.MILE_HOUR)
                    return SPEED_UNIT_MILE_HOUR;
                else
                    return SPEED_UNIT_KIROMETER_HOUR;
            }
        }
        public string AltitudeUnit
        {
            get
            {
                if (_AltitudeUnitMode == GPS_ALTITUDE_UNIT.FEET)
                    return ALTITUDE_UNIT_FEET;
                else
                    return ALTITUDE_UNIT_METER;
            }
        }

        public bool UsePeakSpeed { get; set; }
        public double PeakSpeed_Threthold { get; set; }

        /// <summary>
        /// The auto threshold is this fraction of the converted peak speed: a 150 km/h peak gives a
        /// 135 km/h threshold.
        /// </summary>
        static double PEAKSPEED_AUTO_THRETHOLD_RATIO = 0.9;
        bool _PeakSpeed_AutoThrethold;
        public bool PeakSpeed_AutoThrethold
        {
            get
            {
                return _PeakSpeed_AutoThrethold;
            }
            set
            {
                _PeakSpeed_AutoThrethold = value;
                // Turning the auto mode on forces recomputation; turning it off keeps whatever
                // threshold was last computed or set.
                if (_PeakSpeed_AutoThrethold)
                    _calc_done_max = false;
            }
        }

        public bool HasData
        {
            get
            {
                if (_GD != null && _GD.Count > 0)
                    return true;
                else
                    return false;
            }
        }


        // Error メッセージを返す
        public static string GetErrorMessage(GPS_ERROR_CODE _error_code)
        {
            // Any code not listed below falls through to an empty string.
            switch (_error_code)
            {
                case GPS_ERROR_CODE.Success:
                    return Resources.LoadGpsData_Success;
                case GPS_ERROR_CODE.Exception:
                    return Resources.LoadGpsData_Exception;
                case GPS_ERROR_CODE.NoFiles:
                    return Resources.LoadGpsData_NoFiles;
                case GPS_ERROR_CODE.EmptyData:
                    return Resources.LoadGpsData_EmptyData;
                case GPS_ERROR_CODE.MightNotFirst:
                    return Resources.LoadGpsData_MightNotFirst;
            }
            return "";
        }

        public GpsModel(SensorDataManager sdm)
        {
            // _Route is a struct field, so its Points list is created once here and later cleared
            // in place rather than replaced.
            _Route.Points = new List<Point>();
            _GD = new List<GpsData>();

            _Route.DrawingArea = new Rect(0, 0, 0, 0);

            _parent = sdm;

            _SpeedUnitMode = GPS_SPEED_UNIT.KIROMETER_HOUR;
            _AltitudeUnitMode = GPS_ALTITUDE_UNIT.METER;

            UsePeakSpeed = true;

            datafiles = new List<string>();
            // _clear leaves DrawingArea, the in/out window and the unit modes untouched.
            _clear();

        }

        //--------------------------------
        //  GpsData の消去
        public void ClearGpsData()
        {
            // Besides the samples, this drops the file list and the file offset, so the next load
            // starts a fresh timeline.
            _Route.Points.Clear();
            _GD.Clear();
            datafiles.Clear();
            _clear();
        }
        void _clear()
        {
            _Route.BoundRect = new Rect(0, 0, 0, 0);
            _Route.DrawRect = new Rect(0, 0, 0, 0);
            _OffsetTime = TimeSpan.Zero;
            _fileOffsetTime = null;
            _rec_cnt = 0;

            // Placeholder axis ranges reported until _Calc_Max runs on real data.
            SpeedMax = 200;
            AltitudeMin = 0;
            AltitudeMax = 100;

            UsePeakSpeed = true;
            _PeakSpeed_AutoThrethold = true;

            _calc_done_max = false;
            _calc_done_route = false;
        }

        //--------------------------------
        //  Load Settings
        public void LoadSettings(SensorSetting settings)
        {
            // An empty setting keeps the current value. The changes are static and only take
            // effect for scales when _Calc_Max next runs _LoadScale; this method does not clear
            // the dirty flags.
            if (settings.SpeedUnit_KirometerHour.Length != 0)
                GpsModel.SPEED_UNIT_KIROMETER_HOUR = settings.SpeedUnit_KirometerHour;
            if (settings.SpeedUnit_MileHour.Length != 0)
                GpsModel.SPEED_UNIT_MILE_HOUR = settings.SpeedUnit_MileHour;
            if (settings.AltitudeUnit_Meter.Length != 0)
                GpsModel.ALTITUDE_UNIT_METER = settings.AltitudeUnit_Meter;
            if (settings.AltitudeUnit_Feet.Length != 0)
                GpsModel.ALTITUDE_UNIT_FEET = settings.AltitudeUnit_Feet;

            if (settings.SpeedScales_KirometerHour.Length != 0)
                GpsModel.SPEED_SCALES_KIROMETER_HOUR = settings.SpeedScales_KirometerHour;
            if (settings.SpeedScales_MileHour.Length != 0)
                GpsModel.SPEED_SCALES_MILE_HOUR = settings.SpeedScales_MileHour;
            if (settings.AltitudeScales_Meter.Length != 0)
                GpsModel.ALTITUDE_SCALES_METER = settings.AltitudeScales_Meter;
            if (settings.AltitudeScales_Feet.Length != 0)
                GpsModel.ALTITUDE_SCALES_FEET = settings.AltitudeScales_Feet;
        }

        //--------------------------------
        //  Data File取得
        public string[] GetDataFiles()
        {
            return datafiles.ToArray();
        }

        //--------------------------------
        //  GpsData Load
        public GPS_ERROR_CODE LoadGpsFile(string movieFilepath, DateTime movieDateTime, TimeSpan length)
        {
            // The movie time and length are ignored; lookup is by file name only.
            return LoadGpsFile(movieFilepath);
        }

        public GPS_ERROR_CODE LoadGpsFile(string movieFilepath)
        {
            var file_name = Path.GetFileNameWithoutExtension(movieFilepath);
            // Resolves a GPS folder beside the movie's folder: for C:\A\MOVIE\x.mp4 the log is
            // looked for as C:\A\GPS\x.log.
            var uri = new Uri(new Uri(movieFilepath), @"..\GPS\");
            var gps_path = uri.LocalPath;
            var gps_filepath = Path.Combine(gps_path, file_name + ".log");
            bool file_exist = false;
            if (File.Exists(gps_filepath))
                file_exist = true;
            if (file_exist == false)
            {
                // Fallback: a log with the same base name in the movie's own folder.
                gps_filepath = System.IO.Path.Combine(Path.GetDirectoryName(movieFilepath), file_name + ".log");
                if (File.Exists(gps_filepath))
                    file_exist = true;
            }
            if (file_exist == false)
            {
                // Distinguishes an absent GPS folder from one that has logs whose names do not
                // match this movie.
                if (System.IO.Directory.Exists(gps_path) && System.IO.Directory.GetFiles(gps_path, "*.log").Length >= 1)
                    return GPS_ERROR_CODE.MightNotFirst;
                else
                    return GPS_ERROR_CODE.NoFiles;
            }
            return LoadGpsFileWithFileName(gps_filepath);
        }
        /// <summary>
        /// An empty array returns NoFiles. Loading stops at the first failure, and because a failed
        /// load calls ClearGpsData, data from earlier files in the list is dropped too.
        /// </summary>
        public GPS_ERROR_CODE LoadGpsFileWithFileNames(String[] files)
        {
            GPS_ERROR_CODE ret = GPS_ERROR_CODE.NoFiles;
            foreach(String file in files){
                ret = LoadGpsFileWithFileName(file);
                if (ret != GPS_ERROR_CODE.Success)
                    return ret;
            }
            return ret;
        }
        public GPS_ERROR_CODE LoadGpsFileWithFileName(string filepath)
        {
            double dt_offset = 0;
            NmeaFile nmea_file = new NmeaFile();
            // ReadNmeaFile fills _GD through the ref parameter and reports a millisecond
            // correction in dt_offset.
            GPS_ERROR_CODE ret = nmea_file.ReadNmeaFile(filepath, ref _GD, ref dt_offset);
            if (ret != GPS_ERROR_CODE.Success)
            {
                ClearGpsData();
                return ret;
            }
            // The offset lines the first sample up with the movie start: if the movie starts 2 s
            // after the first sample and dt_offset is 500, the offset is 2.5 s. Only the first
            // file sets it.
            if (_fileOffsetTime == null && _GD.Count > 0)
                _fileOffsetTime = _parent._MovieTime.start - _GD[0]._dt + TimeSpan.FromMilliseconds(dt_offset);

            // New samples invalidate every derived value; the next query recomputes them.
            _calc_done_route = false;
            _calc_done_max = false;
            datafiles.Add(filepath);
            return GPS_ERROR_CODE.Success;
        }

        public void CheckCalculation()
        {
            // Public way to force pending calculations before reading SpeedMax, AltitudeMax or the
            // threshold.
            if (!_calc_done_max || !_calc_done_route)
                InitialCalculation();
        }

        private void InitialCalculation()
        {  
            // Refreshing the count here is what lets records appended by later loads become
            // searchable.
            _rec_cnt = _GD.Count;
            if (_rec_cnt > 0)
            {
                if (!_calc_done_max)
                {
                    _Calc_Max();
                    _calc_done_max = true;
                }
                if (!_calc_done_route)
                {
                    _Calc_RouteRect();
                    _Calc_DrawRect();
                    _calc_done_route = true;
                }
            }
            else
            {
                // With no samples the flags stay false, so each later query repeats this reset,
                // which also discards any offset set through SetOffsettime.
                _Route.BoundRect = new Rect(0, 0, 0, 0);
                _Route.DrawRect = new Rect(0, 0, 0, 0);
                _Route.DrawingArea = new Rect(0, 0, 0, 0);
                _OffsetTime = TimeSpan.Zero;
            }
         }

        // 指定された時刻で、その直前と直後の GPS データを線形補間した結果を返す
        public GpsData GetNearestTimecodeData(DateTime posDT)
        {
            if (!_calc_done_max || !_calc_done_route)
                InitialCalculation();

            // Asks for a fractional index: 4.25 means a quarter of the way from record 4 to record
            // 5.
            double d_num = _fromRecDateTime(posDT, true);
            int no = (int)d_num;

            int nextNo = no + 1;
            // The back references and indexes are written into the samples so that lerp2 and later
            // consumers can reach this model.
            if (0 <= no && no < _rec_cnt)
            {
                _GD[no]._GpsModel_ref = this;
                _GD[no]._dataNo = no;
                if (nextNo < _rec_cnt)
                {
                    _GD[nextNo]._GpsModel_ref = this;
                    _GD[nextNo]._dataNo = nextNo;
                    // Blends the two neighbouring samples by the fractional part; at the last
                    // record there is no neighbour, so that record is returned as is.
                    return _GD[no].lerp2(_GD[nextNo], d_num - no);
                }
                else
                    return _GD[no];
            }
            // Outside the data range, an empty sample that only points back to this model is
            // returned instead of null.
            return new GpsData() { _GpsModel_ref = this };
        }
        public GpsData GetNearestTimecodeData(TimeSpan position)
        {
            // The parent converts elapsed movie time into the DateTime timeline used by the other
            // overload.
            DateTime pos_dt = _parent.FromElapsedTime(position);
            return GetNearestTimecodeData(pos_dt);
        }

        double _fromRecDateTime(DateTime position, bool d_flg = false)
        {
            // Playback time minus both offsets gives the time on the records' own clock.
            DateTime pos_time_offset = position - _OffsetTime;
            DateTime dt_pos = pos_time_offset - (_fileOffsetTime ?? TimeSpan.Zero);

            int x0 = 0;
            int x1 = _rec_cnt;
            int x2 = 0;
            // The hint is used only if that record lies strictly before the target; otherwise the
            // scan restarts from record 0.
            if (_last_seek >= 0 && _last_seek < _GD.Count && _GD[_last_seek]._dt < dt_pos)
                    x2 = _last_seek;

            // Linear scan: x0 tracks the last record before the target, and the first later record
            // ends the scan.
            for (; x2 < x1; ++x2)
            {
                if (dt_pos < _GD[x2]._dt)   //キーフレームの時刻が、指定された時刻より後になったとき
                {
                    _last_seek = x0;
                    if (d_flg)
                    {
                        // Interpolates within the bracketing pair. With record 3 at 10.0 s, record
                        // 4 at 11.0 s and a target of 10.4 s, the result is 3 + 400/1000 = 3.4.
                        double totalmsec = (_GD[x2]._dt - _GD[x0]._dt).TotalMilliseconds;
                        double posmsec = (dt_pos - _GD[x0]._dt).TotalMilliseconds;
                        return (x0 + posmsec / totalmsec);
                    }
                    else
                        return x0;
                }
                // An exact hit returns the integer index and moves the hint onto it.
                if (dt_pos == _GD[x2]._dt)
                {
                    _last_seek = x2;
                    return x2;
                }

                if (dt_pos > _GD[x2]._dt)
                    x0 = x2;
            }
            // Past the last record this is the last index before the target; with no records it is
            // 0.
            return x0;  // 見つからなかったら終端部分のもの
        }

        //--------------------------------
        //  タイムコードの下駄
        public void SetOffsettime(TimeSpan offsettime)
        {
            // The offset changes which records fall inside the in/out window, so both caches are
            // invalidated.
            if (_OffsetTime != offsettime)
            {
                _OffsetTime = offsettime;
                _calc_done_route = false;
                _calc_done_max = false;
            }
        }
        public TimeSpan GetOffsettime()
        {
            return _OffsetTime;
        }
        public void SetInOut(DateTime dt_in, DateTime dt_out)
        {
            // Only a real change invalidates the caches, so calling this repeatedly with the same
            // window costs nothing.
            if (_InDT != dt_in || _OutDT != dt_out)
            {
                _InDT = dt_in;
                _OutDT = dt_out;
                _calc_done_route = false;
                _calc_done_max = false;
            }
        }

        //--------------------------------
        //  ルートを描画する領域
        public void SetRouteDrawingArea(Rect boundaryRect)
        {
            // Only the drawing rectangle depends on the area, but the whole route cache is
            // rebuilt.
            if (boundaryRect != _Route.DrawingArea)
            {
                _Route.DrawingArea = boundaryRect;
                _calc_done_route = false;
            }
        }

        // ルートの矩形を算出
        private void _Calc_DrawRect()
        {
            Rect rc = new Rect();
            // A route with no vertical extent becomes a flat line across the full width; one with
            // no horizontal extent becomes a vertical line of full height.
            if (_Route.BoundRect.Height == 0)
            {
                rc = new Rect(_Route.DrawingArea.X, _Route.DrawingArea.Y, _Route.DrawingArea.Width, 0.0);
            }
            else if (_Route.BoundRect.Width == 0)
            {
                rc = new Rect(_Route.DrawingArea.X, _Route.DrawingArea.Y, 0.0, _Route.DrawingArea.Height);
            }
            else
            {
                //横軸の幅を、縦軸に合わせた場合の長さを求める
                double w1 = _Route.DrawingArea.Width;
                // Aspect-preserving fit: with a 200x100 area and a 2:1 route, h1 is 100 and fits,
                // so the rectangle fills the area. With a 1:1 route h1 would be 200, so the next
                // branch uses 100x100 and shifts it right by (200 - 100) / 2 = 50.
                double h1 = w1 * _Route.BoundRect.Height / _Route.BoundRect.Width;
                if (h1 > _Route.DrawingArea.Height)
                {
                    //縦軸では足りなかったので、横軸に合わせた場合の、横幅を求める
                    h1 = _Route.DrawingArea.Height;
                    w1 = h1 * _Route.BoundRect.Width / _Route.BoundRect.Height;
                    //横は _DrawingArea の幅いっぱいだが中央合わせ, 縦は _DrawingArea の指定開始位置
                    rc = new Rect(_Route.DrawingArea.X + (_Route.DrawingArea.Width - w1) / 2.0, _Route.DrawingArea.Y, w1, h1);
                }
                else
                {
                    //横は _DrawingArea の指定開始位置, 縦は _DrawingArea の幅いっぱいだが中央合わせ
                    rc = new Rect(_Route.DrawingArea.X, _Route.DrawingArea.Y + (_Route.DrawingArea.Height - h1) / 2.0, w1, h1);
                }
            }
            _Route.DrawRect = rc;
        }

        // GPSデータ内の最大Speedを調べる。 [km/h]
        void _Calc_Max()
        {
            // Both altitude extremes start at 0, so altitude_max is never below 0 and altitude_min
            // is never above 0.
            double speed_max = 0.0;
            double altitude_max = 0.0;
            double altitude_min = 0.0;
            string altitudeUnit = "";

            // in, out 時刻内の最大値、最小値を求める
            int in_num = (int)_fromRecDateTime(_InDT);
            int out_num = (int)_fromRecDateTime(_OutDT);
            int rec_cnt = _rec_cnt;
            // Only records inside the window count towards the peaks; records before in_num keep
            // their earlier peak marks.
            for (int i = in_num; i <= out_num; i++)
            {
                if (i >= rec_cnt) break;
                GpsData gd = _GD[i];
                // _speed_ph gets the running maximum, so each record in the window holds the peak
                // reached so far in raw (knot) units, and any earlier _speed_pk mark is cleared.
                if (gd._speed != null && gd._speed.Value > speed_max)
                    speed_max = gd._speed.Value;
                // LPeakSpdを設定
                gd._speed_ph = speed_max;
                gd._speed_pk = null;

                if (gd._altitude != null)
                {
                    if (gd._altitude.Value < altitude_min)
                        altitude_min = gd._altitude.Value;
                    if (gd._altitude.Value > altitude_max)
                        altitude_max = gd._altitude.Value;
                }
                // The last record that reports a unit decides the conversion for both altitude
                // extremes.
                if (gd._altitudeUnit != null)
                    altitudeUnit = gd._altitudeUnit;
            }

            // out 時刻以後は最後のスピードを入れておく
            for (int i = out_num + 1; i <= rec_cnt; i++)
            {
                if (i >= rec_cnt)break;
                // Records after the window keep the final peak, so the peak value stays flat once
                // playback passes the out time.
                GpsData gd = _GD[i];
                // LPeakSpdを設定
                gd._speed_ph = speed_max;
                gd._speed_pk = null;
            }

            // The threshold is derived from the converted value, so it is in the currently
            // displayed speed unit.
            speed_max = ConvSpeedValue(speed_max);
            // Peak Speed 閾値自動計算
            if (_PeakSpeed_AutoThrethold)
                PeakSpeed_Threthold = speed_max * PEAKSPEED_AUTO_THRETHOLD_RATIO;

            // 高度単位変換
            altitude_min = ConvAltitudeValue(altitude_min, altitudeUnit);
            altitude_max = ConvAltitudeValue(altitude_max, altitudeUnit);

            // Picks the scale arrays for the current unit modes; the snapping below assumes each
            // array is sorted ascending.
            _LoadScale();

            //  最大速度の算出
            if (speed_max <= _speed_scale[0])
                SpeedMax = _speed_scale[0];
            else if (speed_max >= _speed_scale[_speed_scale.Length - 1])
                SpeedMax = _speed_scale[_speed_scale.Length - 1];
            else
            {
                // Snaps up to the first scale step at or above the peak: with km/h scales, 250
                // becomes 300, 50 becomes the floor of 100 and 12000 is capped at 10000.
                for (int i = 1; i < _speed_scale.Length; ++i)
                {
                    if (speed_max <= _speed_scale[i])
                    {
                        SpeedMax = _speed_scale[i];
                        break;
                    }
                }
            }
            
            // Altitude snaps the same way. For example, with metre scales a −20 m minimum and an
            // 80 m maximum give AltitudeMax 100 and a symmetric AltitudeMin of −100.
            if (altitude_max <= _height_scale[0])
                AltitudeMax = _height_scale[0];
            else if (altitude_max >= _height_scale[_height_scale.Length - 1])
                AltitudeMax = _height_scale[_height_scale.Length - 1];
            else
            {
                for (int i = 1; i < _height_scale.Length; ++i)
                {
                    if (altitude_max <= _height_scale[i])
                    {
                        AltitudeMax = _height_scale[i];
                        break;
                    }
                }
            }

            // 最低高度が負で、最大高度が最小スケール以下のときは、上下対称の範囲にする
            if (altitude_min < 0 && AltitudeMax <= _height_scale[0])
                AltitudeMin = -AltitudeMax;
            else
                AltitudeMin = 0;  // minは0以上
        }

        void _LoadScale()
        {
            if (SpeedUnitMode == GPS_SPEED_UNIT.KIROMETER_HOUR)
                _speed_scale = SPEED_SCALES_KIROMETER_HOUR;
            else
                _speed_scale = SPEED_SCALES_MILE_HOUR;
            if (AltitudeUnitMode == GPS_ALTITUDE_UNIT.METER)
                _height_scale = ALTITUDE_SCALES_METER;
            else
                _height_scale = ALTITUDE_SCALES_FEET;
        }
        public double ConvSpeedValue(double value)
        {
            // Raw speeds are in knots: 100 knots gives 185.2 km/h or about 115.08 mph.
            if (SpeedUnitMode == GPS_SPEED_UNIT.KIROMETER_HOUR)
                //海里/毎時（knot）変換
                return 1.852 * value;
            else
                //海里/毎時（knot）→ マイル/毎時変換
                return 1.852 / 1.609344 * value;
        }

        public double ConvAltitudeValue(double value, string altitudeUnit)
        {
            if (this.AltitudeUnitMode == GPS_ALTITUDE_UNIT.METER)
            {
                //"M" or "", "Ft"以外
                if (altitudeUnit != "M" && altitudeUnit != "")
                    LogUtil.LogError(this, "unknown altitude unit ({0})", (object)altitudeUnit);
            }
            else
            {
                // In feet mode, metre or unit-less values are scaled (100 m becomes 328.084 ft);
                // any other unit string is logged and the value passes through unchanged. In metre
                // mode, values are never converted.
                if (altitudeUnit == "M" || altitudeUnit == "")
                    //メートル /feet変換
                    return 3.28084 * value;
                else
                    LogUtil.LogError(this, "unknown altitude unit ({0})", (object)altitudeUnit);
            }
            return value;
        }

        /*  キーフレームに対応するzahyou*/
        private void _Calc_RouteRect()
        {
            // The window is searched with plain integer indexes, which floor any fractional
            // position.
            int in_num = (int)_fromRecDateTime(_InDT);
            int out_num = (int)_fromRecDateTime(_OutDT);
            int rec_cnt = _rec_cnt;

            _Route.Points.Clear();

            // 経路の領域を算出。緯度は符号を逆に扱う
            Rect route_br = new Rect(0, 0, 0, 0);
            // The first valid fix seeds the bounds with a zero-size rectangle, and later fixes
            // grow it with Rect.Union.
            bool isBoundInited = true;

            int prevRouteno=0;
            for (int i = in_num; i <= out_num; i++)
            {
                if (i >= rec_cnt) break;

                GpsData gd = _GD[i];
                if (gd._lat!=null && gd._lon != null )
                {
                    // Latitude is negated so that north ends up at the top when Y grows downward
                    // on screen.
                    var p = new Point(gd._lon.Value, -gd._lat.Value);
                    _Route.Points.Add(p);
                    // _routeNo links each record to its index in Points, and GetRoute and
                    // GetRoutePositionNo use it to find the current position.
                    gd._routeNo = _Route.Points.Count - 1;
                    if (isBoundInited)
                    {
                        route_br = new Rect(p, p);
                        isBoundInited = false;
                    }
                    else
                        route_br = Rect.Union(route_br, p);

                    // Records without a fix reuse the index of the last valid point, or 0 before
                    // the first one, so lookups never land on a gap.
                    prevRouteno = gd._routeNo;
                }
                else
                    gd._routeNo = prevRouteno;		//未定義のも上書きする
            }
            _Route.BoundRect = route_br;
        }

        public void GetRoute(DateTime playDateTime, out PointCollection poly1, out PointCollection poly2)
        {
            if(!_calc_done_route)
                InitialCalculation();

            int d_no = (int)_fromRecDateTime(playDateTime);
            // The current record's route index splits the polyline; this indexes _GD directly with
            // the search result.
            int routeNo = _GD[d_no]._routeNo;

            poly1 = new PointCollection();
            poly2 = new PointCollection();

            bool isChanged = false;
            int count = _Route.Points.Count;
            for (int i = 0; i < count; ++i)
            {
                Point p = new Point();
                // Linear map from raw bounds to DrawRect. A zero-width or zero-height bound puts
                // that coordinate at 0 rather than at the rectangle's origin.
                if (_Route.BoundRect.Width != 0)
                    p.X = _Route.DrawRect.X + (_Route.Points[i].X - _Route.BoundRect.Left) * _Route.DrawRect.Width / _Route.BoundRect.Width;
                else
                    p.X = 0;
                if (_Route.BoundRect.Height != 0)
                    p.Y = _Route.DrawRect.Y + (_Route.Points[i].Y - _Route.BoundRect.Top) * _Route.DrawRect.Height / _Route.BoundRect.Height;
                else
                    p.Y = 0;
                // A negative route index means no split, so every point goes into poly1.
                if (routeNo < 0)
                {
                    if (!isChanged)
                        poly1.Add(p);
                    else
                        poly2.Add(p);
                }
                else
                {
                    // The current point goes into both lists so that the travelled part and the
                    // remaining part meet: with 5 points and routeNo 2, poly1 gets 0–2 and poly2
                    // gets 2–4.
                    if (i <= routeNo)
                        poly1.Add(p);
                    if (i >= routeNo)
                    {
                        poly2.Add(p);
                        if (!isChanged) isChanged = true;
                    }
                }
            }
        }
        /// <summary>
        /// Same projection as GetRoute, with the whole route returned as one unsplit polyline.
        /// </summary>
        public PointCollection GetRouteAll()
        {
            var routeAll = new PointCollection();

            if (!_calc_done_route)
                InitialCalculation();

            int count = _Route.Points.Count;
            for (int i = 0; i < count; ++i)
            {
                Point p = new Point();
                if (_Route.BoundRect.Width != 0)
                    p.X = _Route.DrawRect.X + (_Route.Points[i].X - _Route.BoundRect.Left) * _Route.DrawRect.Width / _Route.BoundRect.Width;
                else
                    p.X = 0;
                if (_Route.BoundRect.Height != 0)
                    p.Y = _Route.DrawRect.Y + (_Route.Points[i].Y - _Route.BoundRect.Top) * _Route.DrawRect.Height / _Route.BoundRect.Height;
                else
                    p.Y = 0;
                routeAll.Add(p);
            }
            return routeAll;
        }

        //--------------------------------
        // 経路データのインデックスを返す
        public int GetRoutePositionNo(DateTime playDateTime)
        {
            if (!_calc_done_route)
                InitialCalculation();

            int ret;
            // Times mapped to before the in bound snap to the route start, and times after the out
            // bound snap to the last point; with no points the latter gives −1.
            if ((playDateTime - _OffsetTime - (_fileOffsetTime ?? TimeSpan.Zero)) <= _InDT)
            {
                ret = 0;
            }
            else if ((playDateTime - _OffsetTime - (_fileOffsetTime ?? TimeSpan.Zero)) >= _OutDT)
            {
                ret = _Route.Points.Count - 1;
            }
            else
            {
                var d_no = (int)_fromRecDateTime(playDateTime);
                // Within the window, the record's _routeNo is returned; a search result outside
                // the sample list yields −1.
                if (0 <= d_no && d_no < _GD.Count)
                    ret = _GD[d_no]._routeNo;
                else
                    ret = -1;
            }
            return ret;
        }
        public int GetRoutePositionNo(TimeSpan position)
        {
            DateTime pos_dt = _parent.FromElapsedTime(position);	//全体時間での計算ベースの時刻
            return GetRoutePositionNo(pos_dt);
        }

        public GPS_ERROR_CODE MakeDummyData(DateTime movieStart, DateTime movieEnd)
        {
            ClearGpsData();

            try
            {
                // A fixed seed makes the random track repeat identically on every call.
                Random r = new Random(1000);
                double speedDiff = 20;
                double speedUpperThre = 200.0;
                double speed = 0.0;
                double altitudeDiff = 10;
                double altitudeThre = 1000;
                double altitude = 0.0;
                double lat = 3542;
                double lon = 13946;

                // 開始時刻から終了時刻まで1秒ごと
                for (DateTime x = movieStart; x < movieEnd; x += TimeSpan.FromSeconds(1))
                {
                    // One sample per second from movieStart up to but excluding movieEnd; each
                    // sample sets _utc, not _dt.
                    GpsData d = new GpsData();
                    d._utc = x.ToUniversalTime();
                    d._altitude = altitude;
                    d._speed = speed;
                    d._lat = lat;
                    d._lon = lon;
                    d._altitudeUnit = "";
                    _GD.Add(d);
                    // Speed is a triangle wave stepping by 20 between 0 and 200, and altitude one
                    // stepping by 10 between 0 and 1000; each sample takes the value from before
                    // the step.
                    speed += speedDiff;
                    if (speed >= speedUpperThre)
                        speedDiff = -Math.Abs(speedDiff);
                    if (speed <= 0.0)
                        speedDiff = Math.Abs(speedDiff);
                    altitude += altitudeDiff;
                    if (altitude >= altitudeThre)
                        altitudeDiff = -altitudeDiff;
                    if (altitude <= 0.0)
                        altitudeDiff = -altitudeDiff;
                    // Each coordinate drifts upward by 0 to 0.999 per sample.
                    lat += 0.001*r.Next(1000);
                    lon += 0.001*r.Next(1000);
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(this, e, "Gps MakeDummyData() is failed.", "MakeDummyData");
                ClearGpsData();
                return GPS_ERROR_CODE.Exception;
            }
            // The dummy samples share the movie's clock, so there is no file offset, and the
            // window covers the whole movie.
            _fileOffsetTime = TimeSpan.Zero;
            _InDT = movieStart;
            _OutDT = movieEnd;
            _calc_done_route = false;
            _calc_done_max = false;
            return GPS_ERROR_CODE.Success;
        }

        public bool WriteDebugFile()
        {
            string debugFilePath = @"D:\user\Documents\XONLog1Data" + @"\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_G.txt";
            FileStream s = null;
            StreamWriter wSW = null;
            try
            {
                // Writes to a timestamped file, so each call creates a new one.
                s = new FileStream(debugFilePath, FileMode.Create, FileAccess.Write);
                wSW = new StreamWriter(s, Encoding.GetEncoding("shift_jis"));
                wSW.WriteLine("{i},{dt},{speed},{lat},{lon},{alti},{routeNo},{RouteX},{RouteY}");
                for (int i = 0; i < _GD.Count; i++)
                {
                    double routeX = 0, routeY = 0;
                    // Records with a negative _routeNo are written with route coordinates of 0;
                    // the others get the raw (longitude, negated latitude) point, not screen
                    // coordinates.
                    if (_GD[i]._routeNo >= 0)
                    {
                        routeX = _Route.Points[_GD[i]._routeNo].X;
                        routeY = _Route.Points[_GD[i]._routeNo].Y;
                    }
                    // The header row names the same nine columns, in this order.
                    wSW.WriteLine(string.Format("[{0}],{1},{2},{3},{4},{5:F3},{6},{7},{8}",
                        i,
                        _GD[i]._dt.ToString("yy/MM/dd HH:mm:ss.fff"),
                        _GD[i]._speed,
                        _GD[i]._lat,
                        _GD[i]._lon,
                        _GD[i]._altitude,
                        _GD[i]._routeNo,
                        routeX,
                        routeY
                        ));
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(this, e, "WriteDebugFile failed.", "WriteDebugFile");
                return false;
            }
            finally
            {
                // Closing happens on both success and failure; after an exception the method logs
                // it and returns false.
                if (wSW != null)
                    wSW.Close();
                if (s != null)
                    s.Close();
            }
            return true;
        }
    }

    

}
