/*
 * FileItem turns a fixed-layout log file name into a start time, a length-derived end time and a
 * device serial. SensorData is one sample: raw acceleration, gyro rate, temperature, pressure and
 * magnet fields. It also carries an angle and magnet display values that DeviceDataLine fills in,
 * plus lazily cached values stored on whichever copy reads them. A _mag_sw_byte of 0xff marks a
 * null record; SetNullData sets it and IsNullData tests it.
 */
using System;

namespace Lanvalor.SS2_Win.Sensor
{
    //*****************************
    /// <summary>
    /// 保持データ設計
    /// </summary>
    //*****************************
    public class FileItem {
        public string fname;
        public string folder;
        public DateTime stDT;
        public DateTime edDT;
        public uint sec_length;
        public string device_serial;
        /// <summary>
        /// Only the length is compared with the template. Fields are then cut by position: 14
        /// timestamp digits from index 4, 8 length digits from index 19 and a 20-character serial
        /// from index 28. The timestamp is rewritten as year/month/day hour:minute:second for
        /// DateTime.TryParse, and a length of 00000010 puts edDT ten seconds after stDT. fi is a
        /// new FileItem even when false is returned.
        /// </summary>
        public static bool ParseFileName(string filename, out FileItem fi)
        {
            int pos1st_LOG = 3;
            int posDateSecLen = 14;
            int posSecLen = 8;
            int posDeviceSerial = 20;
            int strlen = "LOG_20160101235959_12345678_XXXXXXXXXXXXXXXXXXXX.dat".Length;
            fi = new FileItem();
            // LOG_20160628235049_00000010_CRSC171A1GG0008.dat
            if (filename.Length == strlen)
            {
                fi.fname = filename;
                if (
                        DateTime.TryParse(
                            System.Text.RegularExpressions.Regex.Replace(
                                    filename.Substring(pos1st_LOG + 1, posDateSecLen),
                                    @"(\d{4})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})",
                                    "$1/$2/$3 $4:$5:$6"
                            ),
                            out fi.stDT
                        )



                        && UInt32.TryParse(filename.Substring(pos1st_LOG + 1 + posDateSecLen + 1, posSecLen), out fi.sec_length)
                    )
                {
                    fi.edDT = fi.stDT.AddSeconds(fi.sec_length);
                    fi.device_serial = filename.Substring(pos1st_LOG + 1 + posDateSecLen + 1 + posSecLen + 1, posDeviceSerial);

                    return true;
                }
            }
            return false;
        }
    }
    //*****************************
    /// <summary>
    /// データ単位
    /// </summary>
    //*****************************
    public struct SensorData
    {
        /// <summary>
        /// Back reference used by Acceleration, by MagnetCounterMax and, through Acceleration, by
        /// the acceleration peak ratio; it must be set before those getters run.
        /// </summary>
        public DeviceDataLine _DeviceDataLine_ref;

        public triaxial _acc;//: 加速度 [m/s2]
        public triaxial _rot;//: 角速度 [deg/s]
        public Single _deg;   //: 温度
        public Single _hmd;   //: 湿度
        public byte _mag_sw_byte;//: マグネットON OFF断続により1, 0, 1, 0と変化
        public UInt16 _mag_cnt;//: マグネット断続の数
        // センサーから補正出力
        public triaxial _angle;

        // 表示データ補正
        public int _mag_cnt_on;     //マグネット数補正値
        public int _mag_rpm;        // 回転数（RPM)
        public double _mag_ball;    //回転数アニメ描画角度

        /// <summary>
        /// null means not yet computed. The two peak caches are filled only by lerp2, so an
        /// interpolated record returns blended ratios.
        /// </summary>
        private double? _glevel;
        private triaxial? _acc_pk;
        private double? _angle_pk;
        /// <summary>
        /// Non-zero once DeviceDataLine has computed _angle for this record.
        /// </summary>
        public byte w_calc_done;
        /// <summary>
        /// 補正値を初期化する
        /// </summary>
        public void calc_done_clear()
        {
            // Keeps _glevel, which depends only on _acc.
            this.w_calc_done = 0;
            this._acc_pk = null;
            this._angle_pk = null;
        }


        public bool MagnetSwitch  // マグネットスイッチ
        {
            get
            {
                // 0xff is the null marker, so only other non-zero values count as on.
                if (this._mag_sw_byte != 0xff && this._mag_sw_byte != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public int MagnetCounter  // マグネットカウンタ
        {
            get
            {
                // Wraps at 999: a total of 1000 shows as 1.
                return this._mag_cnt_on % 999;
            }
        }
        public int MagnetCounterMax  // マグネットカウンタMAX
        {
            get
            {
                // Reads the last record of the owning line, so pSD must be allocated and
                // non-empty.
                return Math.Min(999, this._DeviceDataLine_ref.pSD[this._DeviceDataLine_ref.rec_cnt - 1].MagnetCounter);
            }
        }
        public double MagnetCounterBallAngle  // マグネットカウンタ
        {
            get
            {
                return this._mag_ball;
            }
        }
        
        public int Rotation  //回転数
        {
            get
            {
                return this._mag_rpm;
            }
        }
        public double Glevel           // 絶対重力加速度	ノイズキャンセルなしの差分絶対値
        {
            get
            {
                // Magnitude of the raw acceleration, clamped to 0-16 and cached on the instance
                // read. Reading through a pSD element caches it in the array, while a returned
                // copy caches only itself.
                if (!this._glevel.HasValue)
                {
                    this._glevel = Math.Max(0.0f,Math.Min(16.0f,Math.Abs(Math.Sqrt(
                         this._acc.x * this._acc.x + this._acc.y * this._acc.y + this._acc.z * this._acc.z))));
                }
                return this._glevel.Value;
            }
        }
        public double Temperature    // 気温 [℃]
        {
            get
            {
                return this._deg;
            }
        }

        public double Pressure        // 兎に角スペコ通り値
        {
            get
            {
                return this._hmd;
            }
        }

        public double GyroHorizontalAngle   // 兎に角スペコ通り値
        {
            get
            {
                if (this.IsNullData)
                {
                    return 0.0;
                }
                // The sign is inverted relative to _angle.y, and null records read 0.
                return Math2.normAngle180(-this._angle.y);

            }
        }
        public double GyroVerticalAngle     // Center角度　兎に角スペコ通り値
        {
            get
            {
                if (this.IsNullData)
                {
                    return 0.0;
                }
                return Math2.normAngle180(this._angle.x);

            }
        }
        public triaxial Acceleration  // 加速度(向き補正済み値)
        {
            get
            {
                return this._DeviceDataLine_ref.orientation.Translate(this._acc);
            }
        }
        public triaxial Acceleration_PeakColorRatio  // PeakColor
        {
            get
            {
                triaxial ret = this.Acceleration;
                // Without a cached value, each axis is 1 when its orientation-corrected magnitude
                // reaches the shared threshold, else 0. After lerp2 the cache holds the blend; for
                // example, 0.25 means a quarter of the way from 0 to 1.
                if (!this._acc_pk.HasValue)
                {
                    ret.x = (Math.Abs(ret.x) >= DeviceDataLine._PeakAcceleration_Threshold) ? 1.0f : 0.0f;
                    ret.y = (Math.Abs(ret.y) >= DeviceDataLine._PeakAcceleration_Threshold) ? 1.0f : 0.0f;
                    ret.z = (Math.Abs(ret.z) >= DeviceDataLine._PeakAcceleration_Threshold) ? 1.0f : 0.0f;
                    return ret;
                }
                else
                {
                    return this._acc_pk.Value;
                }
            }
            private set
            {
                this._acc_pk = value;
            }
      }
        public double Glevel_PeakColorRatio  // PeakColor
        {
            get
            {
                return 0.0;
            }
        }
        // capture codeではPeakColor情報がYZ軸で個別フラグになっていたが（drawingの都合かと思われるが）、
        // デバイスでセンシング判断の仕様（角度の左右はセンサー情報の左右であり上下左右の向きは関係ないので）
        // GyroHorizon代表とし単一判断
        public double GyroHorizontalAngle_PeakColorRatio  // PeakColor
        {
            get
            {
                // Same scheme as the acceleration ratio, using |_angle.y| against the gyro
                // threshold.
                if (!this._angle_pk.HasValue)
                {
                    if (Math.Abs(this._angle.y) >= DeviceDataLine._PeakGyro_Threshold)
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                else
                {
                    return this._angle_pk.Value;
                }
            }
            private set
            {
                this._angle_pk = value;
            }
        }
        public bool IsNullData
        {
            get
            {
                if (this._mag_sw_byte == 0xff) return true;
                return false;
            }
        }

        /// <summary>
        /// デバイスのNULL情報値設定
        /// </summary>
        public void SetNullData()
        {
            // Zeroes every value and clears all caches and the angle flag, leaving a record that
            // IsNullData recognises.
            this._acc.Set(0, 0, 0);
            this._rot.Set(0, 0, 0);
            this._deg = 0;
            this._hmd = 0;
            this._mag_cnt = 0;
            this._mag_sw_byte = 0xff;
            this._angle.Set(0, 0, 0);
            this._acc.Set(0, 0, 0);
            this._mag_cnt_on = 0;
            this._mag_rpm = 0;
            this._mag_ball = 0;
            this._glevel = null;
            this._acc_pk = null;
            this._angle_pk = null;
            this.w_calc_done = 0;
        }
        /// <summary>
        /// データ補正処理
        /// </summary>
        /// <param name="sd2"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public SensorData lerp2(SensorData sd2, double t)
        {
            // Starts from a copy of this record, so gyro rate, temperature, pressure, magnet
            // counts and RPM come from the first record unblended.
            SensorData dist = this;
            dist._acc = Math2.lerp(this._acc, sd2._acc, t);
            dist._glevel = null;
            // Angles blend the short way round per axis and are not rewrapped here;
            // GyroHorizontalAngle and GyroVerticalAngle wrap them on read.
            dist._angle = Math2.lerpAngle(this._angle, sd2._angle, t);
            dist._mag_ball = Math2.lerpAngle(this._mag_ball, sd2._mag_ball, t);
            // Each endpoint's ratio is evaluated before storing, so both records need their back
            // reference set. The stored blend then overrides the threshold test on dist.
            dist.Acceleration_PeakColorRatio = Math2.lerp(this.Acceleration_PeakColorRatio, sd2.Acceleration_PeakColorRatio, t);
            dist.GyroHorizontalAngle_PeakColorRatio = Math2.lerp(this.GyroHorizontalAngle_PeakColorRatio, sd2.GyroHorizontalAngle_PeakColorRatio, t);
            return dist;
        }
    }
}
