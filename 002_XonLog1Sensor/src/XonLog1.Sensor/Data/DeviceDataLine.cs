/*
 * Holds one device's samples in pSD at a fixed spacing of delay milliseconds and answers
 * time-based lookups with interpolated, orientation-corrected records. _IsInitSamplingRate must
 * run first, once stDT and edDT are set, to allocate pSD. SetCalibration then picks a near-1 g
 * record as the zero-angle reference and sets orientation. Angles are filled lazily by
 * _Calc_Angle_Part, walking outward from the calibration index and marking each record with
 * w_calc_done, and _Clear_Angle_Calc drops those marks. _Recalc_Counter and _Calc_RPM derive the
 * magnet counter, ball angle and RPM fields across the whole array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lanvalor.SS2_Win.Sensor
{
    /// <summary>
    /// デバイス毎センサデータのリスト保持
    /// </summary>
    public class DeviceDataLine : Common.ILogEnabled
    {
        public SensorDataManager _SensorDataManager_ref;
        static double CORRECTION_FACTOR_DEFAULT = 1.0f;
        /// <summary>
        /// Lookups add this margin and subtract offset before dividing by delay, so index 0 stands
        /// for elapsed time offset minus 2 minutes.
        /// </summary>
        public static System.TimeSpan DATA_MARGIN_TIMESPAN = new TimeSpan(0, 2, 0);
        public static System.TimeSpan DATA_MARGIN_TIMESPAN_END = new TimeSpan(0, 10, 0);
        public int filecount;
        public List<string> datafiles;
        public string device_serial;
        public string device_short_name;
        public DateTime stDT;
        public DateTime edDT;
        public TimeSpan offset;
        public uint delay;
        public uint rec_cnt;
        /// <summary>
        /// With the default delay of 100 ms, freq is 10 samples per second and delay_per_sec is
        /// 0.1.
        /// </summary>
        public double freq { get { return 1000.0 / delay;} }
        public double delay_per_sec { get { return delay / 1000.0; } }
        public SensorData[] pSD;
        public Orientation orientation;
        public static double _PeakAcceleration_Threshold;
        public static double _PeakGyro_Threshold;

        private triaxial _calibrate_angle;
        /// <summary>
        /// Index of the record fixed at zero angle; every other angle is integrated outward from
        /// it.
        /// </summary>
        private int _calibrationPos;
        public TimeSpan CalibrationElapsedPosition;

        
        public RecalcFlag recalcFlag; 
        // 本デバイス毎センサリスト保持class

        public DeviceDataLine( SensorDataManager sdm ) 
        {
            this._SensorDataManager_ref = sdm;
            this.offset = System.TimeSpan.Zero;
            this._calibrate_angle.Set(0f, 0f, 0f);
            this._calibrationPos = 0;
            this.orientation = new Orientation();
            this.delay = 100;
            this.pSD = null;
            this.rec_cnt = 0;
            this.datafiles = new List<string>();
        }
        //****************************
        //  サンプリングRate設定
        //****************************
        public bool _IsInitSamplingRate( uint SamplingRate ){
            if ( this.pSD == null)
            {
                this.delay = SamplingRate;
                this.rec_cnt = (uint)( (this.edDT - this.stDT).TotalMilliseconds/ this.delay ) +1;
                this.pSD = new SensorData[this.rec_cnt];
                for(uint i=0; i<this.rec_cnt; i++)
                {
                    // SensorData is a struct, so calling through the array index updates the
                    // stored element in place.
                    this.pSD[i].SetNullData();
                }
                return true;
            }
            if (delay == SamplingRate)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// TimeSpanからレコードカウントを算出
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private double _countFromTimeSpan(TimeSpan a)
        {
            // Fractional record index for a timeline position. Example: position 0 with zero
            // offset and delay 100 gives (0 + 120000 ms) / 100 = 1200.
            return (a + DATA_MARGIN_TIMESPAN - this.offset).TotalMilliseconds/ this.delay;
        }

        
        /// <summary>
        /// デバイスの　存在する時刻（elapsedTimeSpan）のセンシング情報取得
        /// </summary>
        /// <param name="elapsedTimeSpan"></param>
        /// <returns></returns>
        public SensorData GetNearestTimecodeData(TimeSpan elapsedTimeSpan)
        {
            SensorData retval = new SensorData();
            double countf = _countFromTimeSpan(elapsedTimeSpan);
            // The cast truncates toward zero, and the fraction countf - count becomes the blend
            // weight toward the next record.
            int count = (int)countf;
            int count2 = count + 1;
            if ( (0<=count) && (count < this.rec_cnt))
            {
                // The back reference is set before lerp2, which reads Acceleration through it for
                // the peak ratios.
                this.pSD[count]._DeviceDataLine_ref = this;
                this._Calc_Angle_Part(count);
                if (count2 < this.rec_cnt)
                {
                    this.pSD[count2]._DeviceDataLine_ref = this;
                    this._Calc_Angle_Part(count2);
                    // Example: countf 1200.4 blends 40% of the way from record 1200 to 1201.
                    return this.pSD[count].lerp2(this.pSD[count2], countf - count);
                }
                else { return this.pSD[count]; }
            }
            else
            {
                // Outside the array a null record is returned, still linked to this line so its
                // getters can reach orientation.
                Lanvalor.SS2_Win.Common.LogUtil.LogError(this, "Sensor: out of timecode (GetNearestTimecodeData) {timecode} dataindex={count}", elapsedTimeSpan, count, "GetNearestTimecodeData");
                retval.SetNullData();
                retval._DeviceDataLine_ref = this;
                return retval;
            }
        }
        /// <summary>
        /// Keeps a running total of magnet pulses, counted only on records from the in position up
        /// to but not including the out position. Records before inpos get 0, and records after
        /// outpos keep the final total. Every ball angle is reset as the loop passes, so only the
        /// values _magball_on writes behind the current index survive.
        /// </summary>
        public void _Recalc_Counter(TimeSpan inpos_ms, TimeSpan outpos_ms)
        {
            int inpos_cnt = (int)_countFromTimeSpan(inpos_ms);
            int outpos_cnt = (int)_countFromTimeSpan(outpos_ms);
            int mag_cnt_on = 0;
            for (int i = 0; i < this.rec_cnt; i++)
            {
                if (inpos_cnt <= i && i < outpos_cnt && pSD[i]._mag_cnt > 0)
                {
                    mag_cnt_on += this.pSD[i]._mag_cnt;
                    _magball_on(i);
                }
                this.pSD[i]._mag_cnt_on = mag_cnt_on;
                this.pSD[i]._mag_ball = 0f;
            }
        }

        /// <summary>
        /// Writes a ramp on up to nine records before a pulse at onpos, stepping down 36 degrees
        /// each: onpos-1 gets 324, onpos-2 gets 288, and so on down to 36. It stops early at the
        /// array start or at an earlier record that itself has pulses.
        /// </summary>
        private void _magball_on(int onpos) {
            int ball_cnt = 10;
            double rad = 360;
            double diff_rad = 360f / ball_cnt;
            for (int i = 1; i < ball_cnt; i++)
            {
                int pos = onpos - i;
                if (pos < 0 || pos >= this.rec_cnt || (pSD[pos]._mag_cnt >= 1))
                {
                    break;
                }
                rad = rad - diff_rad;
                this.pSD[pos]._mag_ball = rad;
            }
        }
        /// <summary>
        /// RPM算出
        /// </summary>
        public void _Calc_RPM()
        {
            // RPM is the pulse count in a centred 4 s window scaled to a minute, then smoothed
            // with a centred 1 s moving average. Example at 10 Hz: the window spans i-20 to i+19,
            // and 8 pulses give 8 * 60 / 4 = 120. That value is then averaged over i-5 to i+4.
            int onecirclesec = 4;
            int window = (int)(this.freq * onecirclesec);
            int mg_cnt_tmp = 0;     
            int[] mg_rpm_tmp = new int[rec_cnt];
            // Records before the first pulse get RPM 0. With no pulses at all, start_pos stays
            // rec_cnt and every record gets 0.
            int start_pos = (int)this.rec_cnt;
            for (int i = 0; i < this.rec_cnt; i++)
            {
                if (pSD[i]._mag_cnt > 0)
                {
                    start_pos = i;
                    break;
                }
                mg_rpm_tmp[i] = 0;
            }

            for (int i = start_pos; i < this.rec_cnt; i++)
            {
                mg_cnt_tmp = 0;
                for (int k = i - window / 2; k < i + window - window / 2; k++)
                {
                    if (0 <= k && k < this.rec_cnt)
                    {
                        mg_cnt_tmp += this.pSD[k]._mag_cnt;
                    }
                }
                mg_rpm_tmp[i] =(int)(mg_cnt_tmp * 60 / onecirclesec);
            }
            onecirclesec = 1;
            window = (int)(this.freq * onecirclesec);
            for (int i = 0; i < start_pos; i++)
            {
                this.pSD[i]._mag_rpm = 0;
            }
            for (int i = start_pos; i < this.rec_cnt; i++)
            {
                mg_cnt_tmp = 0;
                for (int k = i - window/2 ; k < i + window - window/2; k++)
                {
                    if (0 <= k && k < this.rec_cnt)
                    {
                        mg_cnt_tmp += mg_rpm_tmp[k];
                    }
                }
                // Window slots outside the array add nothing but still count in the divisor.
                this.pSD[i]._mag_rpm = (int)(((double)(mg_cnt_tmp)) / window);
            }
        }

        /// <summary>
        /// Searches records within freq/4 of zeropos on both sides (pos-2 to pos+2 at 10 Hz) for
        /// the non-null record whose Glevel is closest to 1 g. On ties the one found first is kept,
        /// and at each distance the later side is checked before the earlier. Cached angles are not
        /// cleared here.
        /// </summary>
        public void SetCalibration(TimeSpan zeropos)
        {
            int pos = (int)_countFromTimeSpan(zeropos);

            double Glevel_tmp;
            double? min_tmp = null;
            int? count_tmp = pos;

            for (int i = 0; i < this.freq / 4; i++)
            {
                if ( (0 <= pos + i) && (pos + i < this.rec_cnt) && pSD[pos + i].IsNullData == false)
                {
                    Glevel_tmp = pSD[pos + i].Glevel;
                    if (min_tmp == null)
                    {
                        count_tmp = pos + i;
                        min_tmp = Math.Abs(Glevel_tmp - 1.0f);
                    }
                    else if (min_tmp > Math.Abs(Glevel_tmp - 1.0f))
                    {
                        min_tmp = Math.Abs(Glevel_tmp - 1.0f);
                        count_tmp = pos + i;
                    }
                }
                if ( (i>0) && ( (0 <= pos - i) && (pos - i < this.rec_cnt)) && pSD[pos - i].IsNullData == false)
                {
                    Glevel_tmp = pSD[pos - i].Glevel;
                    if (min_tmp == null)
                    {
                        count_tmp = pos - i;
                        min_tmp = Math.Abs(Glevel_tmp - 1.0f);
                    }
                    else if (min_tmp > Math.Abs(Glevel_tmp - 1.0f))
                    {
                        min_tmp = Math.Abs(Glevel_tmp - 1.0f);
                        count_tmp = pos - i;
                    }
                }
            }
            // If no non-null record was found, count_tmp is still zeropos's own index. If that is
            // out of range the method returns here; if in range, the null check below logs and
            // returns.
            if (count_tmp < 0 || this.rec_cnt <= count_tmp)
            {
                return;
            }
            this._calibrationPos = (int)count_tmp;
            if (pSD[this._calibrationPos].IsNullData)
            {
                Common.LogUtil.LogError(this, "caribrasion pos {0}  is nulldata", "SetCalibration");
                return; 
            }
            // Orientation is built from the raw acceleration of the chosen record.
            this.orientation.SetOrientation(pSD[this._calibrationPos]._acc);
        }
       
        public void _Clear_Angle_Calc()
        {
            for (int i = 0; i < this.rec_cnt; i++)
            {
                pSD[i].calc_done_clear();
            }
        }
        /// <summary>
        /// Each angle depends on its neighbour toward the calibration index. A request therefore
        /// first walks toward that index, stopping at the nearest already computed record, then
        /// computes outward from there. Example: with calibration at 100, records 100-102 done and
        /// a request for 105, it computes 103, 104 and 105 in that order.
        /// </summary>
        public void _Calc_Angle_Part(int count)
        {
            int count_start = count;
            int count_end = count;
            if (count == this._calibrationPos)
            {
                this.pSD[count]._angle.Set(0, 0, 0);
                this.pSD[count].w_calc_done = 1;
                return;
            }
            else if (count > this._calibrationPos) {
                for (int i = count; i >= this._calibrationPos; i--) {
                    if (this.pSD[i].w_calc_done != 0)
                    {
                        break;
                    }
                    count_start = i;
                }
                for (int i = count_start; i <= count_end; i++) {
                    // Null records and index 0 restart at zero angle; index 0 has no predecessor
                    // for the integration step.
                    if ((this.pSD[i].IsNullData == true) || (i == 0) || (i == this._calibrationPos))
                    {
                        this.pSD[i]._angle.Set(0, 0, 0);
                        this.pSD[i].w_calc_done = 1;
                        continue;
                    }
                    this._sub_Calc_Angle(i, 1);
                }
            }
            else
            {
                for (int i = count; i <= this._calibrationPos; i++)
                {
                    if (this.pSD[i].w_calc_done != 0)
                    {
                        break;
                    }
                    count_end = i;
                }
                for (int i = count_end; i >= count_start; i--)
                {
                    // Mirror of the branch above: the last index has no successor, so it and null
                    // records restart at zero.
                    if ((this.pSD[i].IsNullData == true) || (i == this.rec_cnt - 1) || (i == this._calibrationPos))
                    {
                        this.pSD[i]._angle.Set(0, 0, 0);
                        this.pSD[i].w_calc_done = 1;
                        continue;
                    }
                    this._sub_Calc_Angle(i, -1);
                }
            }
        }
        /// <summary>
        /// vector gives the direction away from the calibration index; the neighbour at i - vecno
        /// must already hold its angle.
        /// </summary>
        void _sub_Calc_Angle(int i,int vector)
        {
            double CORRECTION_FACTOR = CORRECTION_FACTOR_DEFAULT;
            double CORRECTION_FACTOR_XZ = CORRECTION_FACTOR_DEFAULT;
            triaxial axgt = new triaxial(0.0f, 0.0f, 0.0f);
            triaxial work = new triaxial(0.0f, 0.0f, 0.0f);
            int n_cnt = 0;
            //  加速度から角度取得
            int GCALC_SAMPLING = 4;
            int step = GCALC_SAMPLING;
            // Averages acceleration over i-4 to i+4, clipped to the array; null records enter as
            // zero vectors.
            for (int k = i - step; k <= i + step; k++)
            {
                if (0 <= k && k < this.rec_cnt)
                {
                    work.x += this.pSD[k]._acc.x;
                    work.y += this.pSD[k]._acc.y;
                    work.z += this.pSD[k]._acc.z;
                    n_cnt++;
                }
            }
            if (n_cnt > 0)
            {
                work = work / n_cnt;
                double sum = work.x * work.x + work.y * work.y + work.z * work.z;

                // sum is the squared magnitude, so the band 0.9-1.1 accepts about 0.95-1.05 g.
                // Only then do gravity angles replace the integrated ones.
                if ((0.9 < sum) && (sum < 1.1))
                {
                    work = this.orientation.Translate(work);
                    // x is the tilt of the corrected y axis out of the x-z plane and y is the
                    // rotation within the x-z plane, both in degrees; z is not derived.
                    axgt.x = System.Math.Atan2(work.y, System.Math.Sqrt(work.x * work.x + work.z * work.z)) / Math2.RADIAN;
                    axgt.y = System.Math.Atan2(work.x, work.z) / Math2.RADIAN;
                    axgt.z = 0.0f;
                }
                else
                {
                    CORRECTION_FACTOR = 0f;
                    CORRECTION_FACTOR_XZ = CORRECTION_FACTOR;
                }
            }
            else
            {
                CORRECTION_FACTOR = 0f;
                CORRECTION_FACTOR_XZ = CORRECTION_FACTOR;
            }
            // With a factor of 0, the angle is the neighbour's angle plus the
            // orientation-corrected gyro rate times the sample period. Example: neighbour x 10,
            // rate 20 deg/s and delay 100 ms give 12.
            if (CORRECTION_FACTOR < 1f || CORRECTION_FACTOR_XZ < 1f)
            {
                double gt = this.delay_per_sec;
                int vecno = vector > 0 ? 1 : -1;
                triaxial work1 = this.orientation.Translate_rot_angle(this.pSD[i]._rot, this.pSD[i - vecno]._angle);
                triaxial work2 = new triaxial(
                    this.pSD[i - vecno]._angle.x + work1.x * gt,
                    this.pSD[i - vecno]._angle.y + work1.y * gt, 0);
                this.pSD[i]._angle.x = Math2.normAngle180(work2.x * (1.0f - CORRECTION_FACTOR)) + axgt.x * CORRECTION_FACTOR;
                this.pSD[i]._angle.y = Math2.normAngle180(work2.y * (1.0f - CORRECTION_FACTOR_XZ)) + axgt.y * CORRECTION_FACTOR_XZ;
                this.pSD[i]._angle.z = 0f;
            }
            else{
                // With both factors at 1, the gravity angles are used directly and no integration
                // takes place.
                this.pSD[i]._angle.x = Math2.normAngle180(axgt.x );
                this.pSD[i]._angle.y = Math2.normAngle180(axgt.y );
                this.pSD[i]._angle.z = 0f;
            }
            this.pSD[i].w_calc_done = 1;
        }

        /// <summary>
        ///   ファイル単位オフセット補正値計算
        ///   
        /// </summary>
        /// <param name="startDeviceTimeSpan"></param>
        /// <returns></returns>
        public TimeSpan SearchStartOffset(TimeSpan startDeviceTimeSpan)
        {
            // Margin in records: 2 minutes times freq, which is 1200 at 10 Hz.
            int iMargin_sec = (int)(DATA_MARGIN_TIMESPAN.TotalSeconds * this.freq);
            // pos is the record for startDeviceTimeSpan with no offset applied. If that record is
            // null, the first non-null record within the margin ahead gives a negative offset; for
            // example, 30 records later at 100 ms gives -3000 ms. If it holds data, the record
            // just after the nearest null behind it within the margin gives a zero or positive
            // offset. No match, or pos outside the array, gives zero.
            int pos = (int)( (startDeviceTimeSpan + DATA_MARGIN_TIMESPAN).TotalMilliseconds / this.delay);
            int fixpos = pos;
            int i = pos;
            if (0<= i && i < rec_cnt)
            {
                if (pSD[i].IsNullData)
                {
                    for (i = pos; i < pos + iMargin_sec; i++)
                    {
                        if (0 <= i && i < this.rec_cnt && pSD[i].IsNullData == false)
                        {
                            fixpos = i;
                            break;
                        }
                    }
                }
                else{
                    for (i = pos; i > pos - iMargin_sec; i--)
                    {
                        if (0 <= i && i < this.rec_cnt && pSD[i].IsNullData )
                        {
                            fixpos = i+1;
                            break;
                        }
                    }
                }
            }
            return TimeSpan.FromMilliseconds((pos - fixpos) * this.delay);
        }
       // ランダムデータ生成
        public void _SetRandomData()
        {
            int mag_cnt_on = 0;
            bool onoff = false;
            double rad = 0;
            System.Random rnd = new System.Random(); 
            // Fills records from the 60 s mark onward with random sensor values. It toggles the
            // magnet switch every 20 records and advances all three angles and the ball angle 2
            // degrees per record, wrapping at 360.
            for (int count = (int)(60 * this.freq); count < this.rec_cnt; count++)
            {
                if (count % 20 == 0)
                {
                    onoff = !onoff;
                    if (onoff)
                    {
                        mag_cnt_on++;
                    }
                }
                rad += 2;
                if (rad >= 360.0f)
                {
                    rad = 0.0f;
                }
                pSD[count]._acc.x = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._acc.y = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._acc.z = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._rot.x = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._rot.y = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._rot.z = rnd.Next(-30, 30) / 10.0f;
                pSD[count]._deg = rnd.Next(270, 300) / 10.0f;
                pSD[count]._hmd = rnd.Next(10000, 10130) / 10.0f;
                pSD[count]._mag_sw_byte = (byte)(onoff ? 1 : 0);
                pSD[count]._mag_cnt = (ushort)rnd.Next(2, 10);
                pSD[count]._angle.x = rad;
                pSD[count]._angle.y = rad;
                pSD[count]._angle.z = rad;

                pSD[count]._acc.x = rnd.Next(0, 100) / 10.0f;
                pSD[count]._acc.y = rnd.Next(0, 100) / 10.0f;
                pSD[count]._acc.z = rnd.Next(0, 100) / 10.0f;
                pSD[count]._mag_cnt_on = mag_cnt_on;
                pSD[count]._mag_rpm = rnd.Next(80, 100);
                pSD[count]._mag_ball = rad;
            }
        }
        /// <summary>
        /// Writes a CSV row to a per-day Shift_JIS file in a fixed folder. The row holds the input,
        /// its translated value, pitch, roll, their sines and cosines, and the nine matrix
        /// elements. The header is written only when the file is empty, and I/O errors are logged
        /// at debug level rather than thrown.
        /// </summary>
        public void WriteOrientationDebug(triaxial acc)
        {
            string strData = @"D:\sampleuser\Documents\XONLog1Data" + @"\" + System.DateTime.Now.ToString("yyyyMMdd") + "_Ori.txt";
            triaxial dst = this.orientation.Translate(acc);
            System.IO.FileStream stream = null;
            System.IO.StreamWriter strw = null;
            try
            {
                stream = new System.IO.FileStream(strData, System.IO.FileMode.OpenOrCreate,
                    System.IO.FileAccess.Write);

                strw = new System.IO.StreamWriter(stream, System.Text.Encoding.GetEncoding("shift_jis"));

                if (stream.Length == 0)
                {
                    strw.WriteLine("");
                    strw.Write("{acc.x},{ acc.y},{acc.z},,{x},{y},{z},");
                    strw.Write(",{θ},{ψ},{cosθ},{sinθ},{cosψ},{sinψ},");
                    strw.Write(",0,1,2,3,4,5,6,7,8");
                    strw.WriteLine("");
                }
                stream.Seek(0, System.IO.SeekOrigin.End);
                var pitch = System.Math.Atan2(acc.x, System.Math.Sqrt(acc.y * acc.y + acc.z * acc.z));     // θ
                // This roll is taken against the x-z magnitude, so the logged angles differ from
                // the atan2(y, z) roll that SetOrientation uses.
                var roll = System.Math.Atan2(acc.y, System.Math.Sqrt(acc.x * acc.x + acc.z * acc.z));	  // ψ

                double cosP = System.Math.Cos(pitch); double sinP = System.Math.Sin(pitch);
                double cosR = System.Math.Cos(roll); double sinR = System.Math.Sin(roll);

                strw.Write(string.Format("{0:F3},{1:F3},{2:F3},,{3:F3},{4:F3},{5:F3},",
                        acc.x, acc.y, acc.z, dst.x, dst.y, dst.z));
                strw.Write(string.Format(",{0:F3},{1:F3},{2:F3},{3:F3},{4:F3},{5:F3},",
                    pitch, roll, cosP, sinP, cosR, sinR));
                for (int i = 0; i < 9; i++)
                {
                    strw.Write(string.Format(",{0:F3}", this.orientation._matrix[i]));
                }
                strw.WriteLine("");
            }
            catch(Exception ex)
            {
                Common.LogUtil.LogDebug(this, ex.Message, "WriteOrientationDebug");
            }
            finally
            {
                if (strw != null) strw.Close();
                if (stream != null) stream.Close();
            }
        }
    }
}
