/*
 * Holds one GPS sample, with nullable position, speed, peak-hold speed and altitude, its route and
 * global data numbers, and a UTC timestamp. The meter views read it through getters that turn a
 * null into 0 and convert stored values through the referenced GpsModel, which also supplies the
 * maximum, range and threshold used to scale them to 0–1. lerp2 builds an in-between sample from
 * two samples for smoothing.
 */
using Lanvalor.SS2_Win.Sensor;
using System;


namespace Lanvalor.SS2_Win.Gps
{


    /// <summary>
    /// 各タイミングでのGPS測定結果
    /// </summary>
    public class GpsData 
    {
        //null直前の最後の有効な値を使用する（スピードメーターなどの描画に使用する）
        public double? _lat, _lon;
        public double? _speed;         //(km/h)
        public double? _speed_ph;         //ピークホールド用(km/h)

        public double? _altitude;
        public string _altitudeUnit;   //(m) 海面からの高度？標高？
        public int _routeNo;              // 走行データ№
        public int _dataNo;              // 取得データ№(グローバル連番）

        public double? _speed_pk;       //スピードレンジに対するピーク区間を表す 0.0～1.0,ピーク区間でないとき=0.0
                                        // または ピーク区間でないときに0.0 HDメーターでのpeak_height表示用

        public DateTime _utc;      //UTC日時(mSec)
        /// <summary>
        /// Converted from _utc to local time on every read, so nothing needs to be kept in step
        /// when _utc changes.
        /// </summary>
        public DateTime _dt => _utc.ToLocalTime();

        public GpsModel _GpsModel_ref;//GPSモデル

        /// <summary>
        /// _speed_ph and _speed_pk keep their default null, and _routeNo starts at -1 rather than
        /// 0.
        /// </summary>
        public GpsData()
        {
            _lat = null;
            _lon = null;
            _speed = null;
            _altitude = null;
            _routeNo = -1;

        }
        /// <summary>
        /// Field-by-field copy: the new instance gets the same _GpsModel_ref value, and later
        /// changes to the copy's fields leave this sample unchanged.
        /// </summary>
        public GpsData Copy()
        {
            return new GpsData
            {
                _utc = this._utc,
                _lat = this._lat,
                _lon = this._lon,
                _speed = this._speed,
                _speed_ph = this._speed_ph,
                _altitude = this._altitude,
                _altitudeUnit = this._altitudeUnit,
                _routeNo = this._routeNo,
                _GpsModel_ref = this._GpsModel_ref,
                _dataNo = this._dataNo,
                _speed_pk = this._speed_pk,
            };

        }

        //速度計ビューに渡すパラメーター
        public double Speed
        {
            get
            {
                if (_speed == null ) return 0;//Null値も0
                return _GpsModel_ref.ConvSpeedValue(_speed.Value);
            }
        }

        public double Speed_Ratio
        {
            get
            {
                if (_speed == null ||  _GpsModel_ref.SpeedMax == 0) return 0;//Null値も0
                // Example: a converted speed of 60 with SpeedMax 120 gives 0.5; 150 would give
                // 1.25, clamped to 1.
                double v = _GpsModel_ref.ConvSpeedValue(_speed.Value)/ _GpsModel_ref.SpeedMax;
                if (v > 1) v = 1;
                return v;
            }
        }
        public double Speed_PeakColorRatio
        {
            get
            {
                // With no stored peak value, the result is an all-or-nothing 1 or 0 from comparing
                // the converted speed with the model's threshold.
                if (_speed_pk == null)
                {
                    if (this.Speed >= _GpsModel_ref.PeakSpeed_Threthold) return 1;
                    return 0;
                }
                return _speed_pk.Value;
            }
            // Private, so only lerp2 writes an interpolated value here.
            private set
            {
                _speed_pk = value;
            }
        }
        public double Speed_PeakHold
        {
            get
            {
                if (_speed_ph == null) return 0;//Null値も0
                return  _GpsModel_ref.ConvSpeedValue(_speed_ph.Value);
            }
        }

        public double Speed_PeakHoldRatio
        {
            get
            {
                if (_speed_ph == null || _GpsModel_ref.SpeedMax == 0) return 0;//Null値も0
                double v = _GpsModel_ref.ConvSpeedValue(_speed_ph.Value) / _GpsModel_ref.SpeedMax;
                if (v > 1) v = 1;
                return v;
            }
        }

        public double Altitude
        {
            get
            {
                if (_altitude == null) return 0;//Null値も0
                return _GpsModel_ref.ConvAltitudeValue(_altitude.Value, _altitudeUnit);
            }
        }

        public double Altitude_Ratio
        {
            get
            {
                // A zero-width range returns 0 before the division. Example: min 0 and max 2000
                // with a converted altitude of 500 gives 0.25.
                if (_altitude == null || _GpsModel_ref.AltitudeMax - _GpsModel_ref.AltitudeMin == 0) return 0;//Null値も0
                double v = _GpsModel_ref.ConvAltitudeValue(_altitude.Value,_altitudeUnit);
                if (v <= _GpsModel_ref.AltitudeMin)
                    return 0;
                else if (v >= _GpsModel_ref.AltitudeMax)
                    return 1;
                return (v-_GpsModel_ref.AltitudeMin) / (_GpsModel_ref.AltitudeMax - _GpsModel_ref.AltitudeMin);
            }
        }

        //---------------- スムージング２点補間
        public GpsData lerp2(GpsData sd2, double t)
        {
            // Starting from a copy means _utc, _lat, _lon, _routeNo and _dataNo come from this
            // sample and are not interpolated.
            GpsData sd3 = Copy();


            // If either side is null, the result is null, so the Speed getter reports 0 rather
            // than a half-known value.
            if (_speed != null && sd2._speed != null)
                sd3._speed = Math2.lerp((double)_speed, (double)sd2._speed, t);
            else
                sd3._speed = null;


            //ピークホールド用も補間する
            if (_speed_ph != null && sd2._speed_ph != null)
                sd3._speed_ph = Math2.lerp((double)_speed_ph, (double)sd2._speed_ph, t);
            else
                sd3._speed_ph = null;


            // Uses the getters, not the raw fields, so a null _speed_pk takes part as its 0 or 1
            // threshold value, and the result always holds a non-null _speed_pk.
            sd3.Speed_PeakColorRatio = Math2.lerp(this.Speed_PeakColorRatio, sd2.Speed_PeakColorRatio, t);

            if (_altitude != null && sd2._altitude != null)
                sd3._altitude = Math2.lerp((double)_altitude, (double)sd2._altitude, t);
            else
                sd3._altitude = null;

            // _speed_ph and _altitude follow the same both-or-null rule as _speed.
            return sd3;
        }

    }
   
      
}
