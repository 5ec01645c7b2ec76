/*
 * Reads an NMEA text log line by line and turns its $GPRMC and $GPGGA sentences into a
 * time-ordered list of GpsData, with latitude and longitude converted from degrees-and-minutes to
 * decimal degrees. ReadNmeaFile drives the whole read and splits each line on commas. It takes the
 * recording interval from any $XONREC1 line and skips everything until the first $GPRMC that
 * yields a valid UTC date and time, adding one interval of missing GPS time for each failing
 * $GPRMC before it. After that start, a parsed sentence is appended when its time is later than
 * the last appended record, or merged into one of the last two records with the same time. GGA
 * sentences carry no date, so their date comes from the RMC start and then from the previous GGA
 * time, moving to the next day when the clock goes backwards.
 */
using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Sensor;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

namespace Lanvalor.SS2_Win.Gps
{
    #region GpsRawDataセンテンス(NMEAファイル)読込
    /// <summary>
    /// GpsRawDataセンテンス(NMEAファイル)読込
    /// </summary>
    public class NmeaFile : ILogEnabled
    {
        #region private定義

        // NMEAファイルの文字列→変換に使用する指定子
        private static NumberStyles _styleDouble = (NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint);
        /// <summary>
        /// Used with _styleDouble for every numeric field. With these styles a field parses only as
        /// an optional sign, digits and a decimal point, so an empty field fails TryParse and
        /// leaves the value unset.
        /// </summary>
        private static CultureInfo _culture = CultureInfo.CreateSpecificCulture("ja-JP");

        /// <summary>
        /// Zero-based field positions of a comma-split $GPGGA line; MaxColumn (15) is the minimum
        /// field count the GGA methods accept.
        /// </summary>
        private enum GPGGA_COLUMNS
        {
            type = 0,						// センテンスＩＤ  	9	$GPGGA
            UTC_Time = 1,						// UTC時間 hhmmss.sss	9	9
            Latitude = 2,						// 緯度 ddmm.mmmm	10	3512.7936
            N_S = 3,						// 北緯南緯	1	
            Longitude = 4,						// 経度 dddmm.mmmm	11	13638.66
            E_W = 5,						// 東経西経	1	
            Quality = 6,						// 0= 測位していない，1= 単独測位 ： の２択
            NumOfSatellites = 7,						// 使っている衛星数，最大12	10	
            HorizontalAccuracyDecreaseRate = 8,						// 水平精度低下率	9	0.93
            SeeLevelHeight = 9,						// アンテナの高さ	8	44.63
            SeeLevelHeightUnit = 10,						// 単位	1	M
            GeoidHeight = 11,						// ジオイド高
            GeoidHeightUint = 12,						// 単位	1	M
            DGPStime = 13,						// DGPS補正データ受信後，使えるようになるまでの時間，読取り不可能なら空欄		
            BaseID_CheckSum = 14,						// DGPS基地局ID	*64	4	
            MaxColumn
        }

        /// <summary>
        /// Zero-based field positions of a comma-split $GPRMC line; MaxColumn (13) is the minimum
        /// field count the RMC methods accept.
        /// </summary>
        private enum GPRMC_COLUMNS
        {
            type = 0,						// センテンスＩＤ	6	$GPRMC
            UTC_Time = 1,						// UTC時間 hhmmss.sss	9	
            Status = 2,						// 測位状態 A=Active，V=Void	1	A または V
            Latitude = 3,						// 緯度 ddmm.mmmm	10	
            N_S = 4,						// 北緯南緯	1	
            Longitude = 5,						// 経度 dddmm.mmmm	11	
            E_W = 6,						// 東経西経	1	
            Speed = 7,						// 地上速度[ノット]	9	
            Orientation = 8,						// AT方向[度]	5	
            UTC_Date = 9,						// UTC日付 ddmmyy	6	
            North_Angle = 10,						// 0～180	5	
            North_Direction = 11,						// 0=E,1=W	1	
            Mode_CheckSum = 12,						// 0=自律航法，1=DGPS，2=予測 ，矛盾ないならチェックサムのあと立てる	*68	4	
            MaxColumn
        }
        
        // $XONREC1
        private enum REC1_COLUMNS
        {
            type = 0,						// センテンスＩＤ	8	$XONREC1
            file_version = 1,
            interval_ms = 2,
            MaxColumn
        }

        /// <summary>
        /// Settings read from a $XONREC1 line; interval_ms stays at 1000 when the line gives no
        /// interval.
        /// </summary>
        private class REC1Info
        {
            public string file_version;
            public double interval_ms;
            public REC1Info()
            {
                interval_ms = 1000.0f;
                file_version = "";

            }

        }

        // センテンスタイプ名
        private static string REC1_TYPE_NAME = "$XONREC1";
        private static string REC1_VERSION_1_0 = "v1.0";
        /// <summary>
        /// Accepts only a line whose second field is exactly v1.0. The interval field is optional,
        /// but a present field that fails to parse rejects the whole line, and ReadNmeaFile then
        /// keeps the interval it already had. The caller passes only lines with at least two
        /// fields, so index 1 is in range.
        /// </summary>
        private REC1Info REC1_Parse(string[] v)
        {
            if (v[(int)REC1_COLUMNS.file_version] == REC1_VERSION_1_0)
            {
                REC1Info info = new REC1Info();
                info.file_version = REC1_VERSION_1_0;
                if (v.Length > (int)REC1_COLUMNS.interval_ms)
                {
                    double dval;
                    if (!double.TryParse(v[(int)REC1_COLUMNS.interval_ms], _styleDouble, _culture, out dval))
                    {
                        return null;
                    }
                    info.interval_ms = dval;
                }

                return info;
            }
            return null;
        }

        /// <summary>
        /// Returns the date and time of a usable $GPRMC line, or null when it has fewer than 13
        /// fields, its status is not A, its latitude is not a number (the value itself is
        /// discarded), or date and time do not match ddMMyy HHmmss.fff. The time needs exactly
        /// three fractional digits: 150709 with 093015.250 gives 15 Jul 2009 09:30:15.250.
        /// </summary>
        public DateTime? RMC_getDateTime(string[] v)
        {
            if (v.Length < (int)GPRMC_COLUMNS.MaxColumn)
            {
                LogUtil.LogDebug(this, "Gps: GPSRMC columns count did not match", "RMC_getDateTime");
                return null;
            }

            // 測位状態 A=Active，V=Void	1	A または V
            if (v[(int)GPRMC_COLUMNS.Status] != "A")
            {
                return null;
            }
            double dval;
            if (!double.TryParse(v[(int)GPRMC_COLUMNS.Latitude], _styleDouble, _culture, out dval))
            {
                return null;
            }


            DateTime dt;
            if (!DateTime.TryParseExact(v[(int)GPRMC_COLUMNS.UTC_Date] + " " + v[(int)GPRMC_COLUMNS.UTC_Time], "ddMMyy HHmmss.fff", null, DateTimeStyles.AdjustToUniversal, out dt))
            {
                return null;
            }
            return dt;
        }
        /// <summary>
        /// GGA has no date, so only the time of day is returned. The parsed time lands on some
        /// date, and subtracting that date's midnight leaves, e.g., 093015.250 → 09:30:15.250.
        /// Returns null on fewer than 15 fields, a non-numeric latitude, or a time not in
        /// HHmmss.fff form.
        /// </summary>
        public TimeSpan? GGA_getTime(string[] v)
        {
            if (v.Length < (int)GPGGA_COLUMNS.MaxColumn)
            {
                LogUtil.LogError(this, "Gps: GPSGGA colums count did not match", "GGA_getTime");
                return null;
            }
            // 緯度 ddmm.mmmm	10	3512.7936
            double dval;
            if (!double.TryParse(v[(int)GPGGA_COLUMNS.Latitude], _styleDouble, _culture, out dval))
            {
                return null;
            }

            DateTime dt;
            if (DateTime.TryParseExact(v[(int)GPGGA_COLUMNS.UTC_Time], "HHmmss.fff", null, DateTimeStyles.AdjustToUniversal, out dt))
            {
                return dt - new DateTime(dt.Year, dt.Month, dt.Day);
            }
            return null;
        }

        /// <summary>
        /// $GPRMCセンテンス読込
        /// </summary>
        public GpsData RMC_Parse(string[] v)
        {
            if (v.Length < (int)GPRMC_COLUMNS.MaxColumn)
            {
                return null;
            }
            GpsData gd = new GpsData();
            // 測位状態 A=Active，V=Void	1	A または V
            if (v[(int)GPRMC_COLUMNS.Status] != "A")
            {
                return null;
            }
            double dval;


            DateTime dt;
            if (!DateTime.TryParseExact(v[(int)GPRMC_COLUMNS.UTC_Date] + " " + v[(int)GPRMC_COLUMNS.UTC_Time], "ddMMyy HHmmss.fff", null, DateTimeStyles.AdjustToUniversal, out dt))
            {
                // 時間パース失敗。想定外。
                return null;
            }
            gd._utc = dt;

            // 緯度 ddmm.mmmm	10	3512.7936
            if (double.TryParse(v[(int)GPRMC_COLUMNS.Latitude], _styleDouble, _culture, out dval))
            {
                gd._lat = dval;
                // S negates the raw ddmm.mmmm value before conversion. The conversion still works
                // on negatives because the int cast truncates toward zero and % keeps the
                // dividend's sign.
                if (v[(int)GPRMC_COLUMNS.N_S] == "S")
                {
                    gd._lat = -gd._lat;
                }
                // Example: 3512.7936 → (int)35.127936 = 35 degrees plus 12.7936 / 60 = 0.21323,
                // giving 35.21323. With S, -3512.7936 → -35 + (-12.7936 / 60) = -35.21323.
                if (gd._lat != 0)
                {
                    // #18298 緯度経度が60[分]になる不具合対応
                    // 緯度経度の「度」の部分の値を整数で取り出す
                    // 「分」を度分秒表記されている小数の状態から度単位の小数表記に変換
                    gd._lat = (int)(gd._lat / 100) + (gd._lat % 100 / 60);
                }
            }

            // 経度 dddmm.mmmm	11	13638.66
            if (double.TryParse(v[(int)GPRMC_COLUMNS.Longitude], _styleDouble, _culture, out dval))
            {
                gd._lon = dval;
                if (v[(int)GPRMC_COLUMNS.E_W] == "W")
                {
                    gd._lon = -gd._lon;
                }
                // Example: 13638.66 → 136 + 38.66 / 60 = 136.64433 degrees; with W it becomes
                // -136.64433.
                if (gd._lon != 0)
                {
                    // #18298 緯度経度が60[分]になる不具合対応
                    // 緯度経度の「度」の部分の値を整数で取り出す
                    // 「分」を度分秒表記されている小数の状態から度単位の小数表記に変換
                    gd._lon = (int)(gd._lon / 100) + (gd._lon % 100 / 60);
                }
            }
            // Speed is kept in knots as written; the remaining fields after it are not read.
            if (double.TryParse(v[(int)GPRMC_COLUMNS.Speed], _styleDouble, _culture, out dval))
            {
                gd._speed = dval;
            }

            return gd;
        }

        /// <summary>
        /// $GPGGAセンテンス読み込み
        /// </summary>
        /// <param name="prev_dt">日付の取り扱いを行う為、GPGGA以外の時刻部分が入っている日付型を引数設定</param>
        /// <param name="v">$GPGGA行のCSVセンテンスの文字列配列</param>
        public GpsData GGA_Parse(string[] v, DateTime prev_dt)
        {
            if (v.Length < (int)GPGGA_COLUMNS.MaxColumn)
            {
                return null;
            }
            GpsData gd = new GpsData();
           
            DateTime dt;
            if (!DateTime.TryParseExact(prev_dt.ToString("ddMMyy ") + v[(int)GPGGA_COLUMNS.UTC_Time],
                                        "ddMMyy HHmmss.fff",
                                        null,   
                                        DateTimeStyles.AdjustToUniversal,
                                        out dt))
            {
                // 時間パース失敗。想定外。
                return null;
            }
            // A time earlier than prev_dt means midnight has passed. E.g. prev_dt 1 Jan
            // 23:59:59.500 and GGA time 000000.500 first give 1 Jan 00:00:00.500, which moves to 2
            // Jan.
            if (prev_dt > dt)
            {
                // 日付またぎ
                dt = dt.AddDays(1);
            }
            gd._utc = dt;

            double dval;
           
            // 緯度 ddmm.mmmm	10	3512.7936
            if (double.TryParse(v[(int)GPGGA_COLUMNS.Latitude], _styleDouble, _culture, out dval))
            {
                gd._lat = dval;
                if (v[(int)GPGGA_COLUMNS.N_S] == "S")
                {
                    gd._lat = -gd._lat;
                }
                // Same ddmm.mmmm to decimal-degree conversion as in RMC_Parse.
                if (gd._lat != 0)
                {
                    // #18298 緯度経度が60[分]になる不具合対応
                    // 緯度経度の「度」の部分の値を整数で取り出す
                    // 「分」を度分秒表記されている小数の状態から度単位の小数表記に変換
                    gd._lat = (int)(gd._lat / 100) + (gd._lat % 100 / 60);
                }
            }

            // 経度 dddmm.mmmm	11	13638.66
            if (double.TryParse(v[(int)GPGGA_COLUMNS.Longitude], _styleDouble, _culture, out dval))
            {
                gd._lon = dval;
                if (v[(int)GPGGA_COLUMNS.E_W] == "W")
                {
                    gd._lon = -gd._lon;
                }
                if (gd._lon != 0)
                {
                    // #18298 緯度経度が60[分]になる不具合対応
                    // 緯度経度の「度」の部分の値を整数で取り出す
                    // 「分」を度分秒表記されている小数の状態から度単位の小数表記に変換
                    gd._lon = (int)(gd._lon / 100) + (gd._lon % 100 / 60);
                }
            }

            // アンテナの高さ	8	44.63
            if (double.TryParse(v[(int)GPGGA_COLUMNS.SeeLevelHeight], _styleDouble, _culture, out dval))
            {
                gd._altitude = dval;
            }
            // The unit is copied as written even when the height did not parse, so the unit can be
            // set while _altitude stays unset.
            gd._altitudeUnit = v[(int)GPGGA_COLUMNS.SeeLevelHeightUnit];
        
            return gd;
        }

        /// <summary>
        /// GGAで取得できた、高度をrmcにマージする
        /// </summary>
        public GpsData GGA_Merge(GpsData org, GpsData gga)
        {
            // 値のない分だけ上書きする
            if (!org._lat.HasValue)
            {
                org._lat = gga._lat;
            }
            if (!org._lon.HasValue)
            {
                org._lon = gga._lon;
            }
            // Altitude and unit always come from the GGA record, replacing org's values even with
            // unset ones. org itself is changed and returned.
            org._altitude = gga._altitude;
            org._altitudeUnit = gga._altitudeUnit;
            return org;
        }
        /// <summary>
        /// Counterpart of GGA_Merge: position is filled only where missing, while speed always
        /// comes from rmc, even when unset; org is changed in place and returned.
        /// </summary>
        public GpsData RMC_Merge(GpsData org, GpsData rmc)
        {
            // 値のない分だけ上書きする
            if (!org._lat.HasValue)
            {
                org._lat = rmc._lat;
            }
            if (!org._lon.HasValue)
            {
                org._lon = rmc._lon;
            }
            org._speed = rmc._speed;
            return org;
        }

        /// <summary>
        /// NMEA形式のファイルの読込
        /// </summary>
        public GpsModel.GPS_ERROR_CODE ReadNmeaFile(string stFilePath, ref List<GpsData> _GD, ref double StartBlankMSec)
        {
            // Set from the first usable $GPRMC; until then no other sentence type is looked at.
            DateTime? StartTime = null;

            // Time of day of StartTime; the first GGA earlier than this is dropped.
            TimeSpan? RmcTimes = null;

            // Time of the last record appended to _GD, whichever sentence it came from; a sentence
            // is appended only when strictly newer.
            DateTime Prev_rmc_time = new DateTime();
            // Date source for GGA_Parse: the start date plus the first accepted GGA time, then
            // each parsed GGA's own time.
            DateTime gga_dt = new DateTime();

            bool isFirstGGA = true;

            // Counts appended records only; merges are not counted.
            int dataCnt = 0;
            // Grows by one recording interval for each $GPRMC before the start that gives no valid
            // time, e.g. two void sentences at 1000 ms give 2000. _GD is not cleared, so new
            // records follow any it already holds.
            StartBlankMSec = 0;

            // 記録間隔（初期値デフォルト1000ms）
            double recIntervalMs = 1000;

            GpsModel.GPS_ERROR_CODE rt_code = GpsModel.GPS_ERROR_CODE.Success;

            if (!File.Exists(stFilePath))
            {
                rt_code = GpsModel.GPS_ERROR_CODE.NoFiles;
                return rt_code;
            }

            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                fs = new FileStream(stFilePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);
                while (sr.EndOfStream != true)
                {
                    string[] data_line = sr.ReadLine().Split(',');
                    if (data_line.Length >= 2)
                    {
                        // An $XONREC1 line can appear anywhere, and changes the interval used for
                        // blank time only from that line on.
                        if (data_line[0] == REC1_TYPE_NAME)
                        {
                            REC1Info rec1_info = REC1_Parse(data_line);
                            if (rec1_info != null)
                            {
                                // レコード間隔を保存
                                recIntervalMs = rec1_info.interval_ms;
                            }
                        }
                        else
                        {
                            // 先頭行の開始時間を取得
                            if (StartTime == null)
                            {
                                // Any other sentence before the start, $GPGGA included, is dropped
                                // without adding blank time.
                                if (data_line[0] != "$GPRMC")
                                {
                                    // 先頭からごみデータの時は飛ばす
                                    continue;
                                }

                                StartTime = RMC_getDateTime(data_line);
                                if (StartTime == null)
                                {
                                    // 時間の取得に失敗したものは情報なしとして、GPS不感時間に積む
                                    StartBlankMSec += recIntervalMs;
                                    continue;
                                }

                                RmcTimes = StartTime.Value - new DateTime(StartTime.Value.Year, StartTime.Value.Month, StartTime.Value.Day);

                                // RMC_Parse repeats checks that RMC_getDateTime has just passed,
                                // so it succeeds whenever that call did.
                                GpsData gd = RMC_Parse(data_line);
                                if (gd == null)
                                {
                                    continue;
                                }
                                // Only this first record gets _routeNo -1; later records leave it
                                // as GpsData sets it.
                                gd._routeNo = -1;
                                _GD.Add(gd);
                                dataCnt++;

                                Prev_rmc_time = gd._utc;
                                continue;
                            }
                            else
                            {
                                if (data_line[0] == "$GPGGA")
                                {
                                    GpsData gd;
                                    // GetTimeは日付取り扱いに問題があるのでRMCとの関連で記録する
                                    if (isFirstGGA)
                                    {
                                        // Only the first GGA after the start needs its date from
                                        // outside. A GGA whose time cannot be read is skipped, and
                                        // the next one is tried as the first.
                                        TimeSpan? gga_offset = GGA_getTime(data_line);
                                        if (gga_offset == null)
                                        {
                                            // GGAセンテンスの不感は気にしなくても良い
                                            continue;
                                        }

                                        // A GGA earlier in the day than the starting RMC, e.g.
                                        // 09:30:14.000 against an RMC start of 09:30:15.000, is
                                        // skipped.
                                        if (gga_offset < RmcTimes)
                                        {
                                            // 境界を跨るごみデータの時は飛ばす
                                            continue;
                                        }

                                        // GGAの時刻精度が乏しい為、時刻を計算する
                                        gga_dt = new DateTime(StartTime.Value.Year, StartTime.Value.Month, StartTime.Value.Day) + gga_offset.Value;

                                        isFirstGGA = false;
                                    }
                                    // On the first GGA, gga_dt equals this line's own time, so no
                                    // day is added. Afterwards it holds the previous GGA's time,
                                    // which lets GGA_Parse detect midnight.
                                    gd = GGA_Parse(data_line, gga_dt);
                                    if (gd != null)
                                    {
                                        gga_dt = gd._utc;
                                        // Prev_rmc_time is shared with the RMC branch, so both
                                        // sentence kinds form one increasing sequence of times.
                                        if (gd._utc > Prev_rmc_time)
                                        {
                                            _GD.Add(gd);
                                            dataCnt++;

                                            Prev_rmc_time = gd._utc;
                                        }
                                        else
                                        {
                                            // 同じ時間で記録されているものがあれば、そのNMEAファイルとみなしてマージする（直近2つ）
                                            int count = _GD.Count();
                                            // Only the last two entries are compared; i >= 0
                                            // covers a one-entry list. A sentence that is not
                                            // newer and matches neither entry is dropped. E.g. RMC
                                            // then GGA both at 10:00:01 become one record with
                                            // speed and altitude.
                                            for (int i = count - 1; i >= (count - 2); i--)
                                            {
                                                if (i >= 0 && gd._utc == _GD[i]._utc)
                                                {
                                                    _GD[i] = GGA_Merge(_GD[i], gd);
                                                    break;
                                                }
                                            }
                                        }
                                    }


                                }
                                else if (data_line[0] == "$GPRMC")
                                {
                                    GpsData gd = RMC_Parse(data_line);
                                    if (gd != null)
                                    {
                                        if (gd._utc > Prev_rmc_time)
                                        {
                                            _GD.Add(gd);
                                            dataCnt++;

                                            Prev_rmc_time = gd._utc;
                                        }
                                        else
                                        {
                                            // 同じ時間で記録されているものがあれば、そのNMEAファイルとみなしてマージする（直近2つ）
                                            int count = _GD.Count();
                                            for (int i = count - 1; i >= (count - 2); i--)
                                            {
                                                if (i >= 0 && gd._utc == _GD[i]._utc)
                                                {
                                                    // Same matching as for GGA, but RMC_Merge adds the
                                                    // speed instead of altitude.
                                                    _GD[i] = RMC_Merge(_GD[i], gd);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Records appended before the exception stay in _GD, and the finally block still
                // closes the reader and stream before the code is returned.
                LogUtil.LogError(this, e, "Gps: NMEA file read failed. FileName={FileName}", stFilePath, "ReadNmeaFile");
                rt_code = GpsModel.GPS_ERROR_CODE.Exception;
                return rt_code;
            }
            finally
            {
                if (sr != null) sr.Close();
                if (fs != null) fs.Close();
            }

            // Zero when no sentence was appended, e.g. a file whose $GPRMC lines are all void.
            if (dataCnt == 0)
            {
                LogUtil.LogError(this, "Gps: NMEA file read failed(EmptyData). FileName={FileName}", stFilePath, "ReadNmeaFile");

                // データがない
                rt_code = GpsModel.GPS_ERROR_CODE.EmptyData;
                return rt_code;
            }
            return rt_code;
        }
        #endregion
    }
    #endregion
}
