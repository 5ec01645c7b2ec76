/*
 * A mutable three-component value of doubles, with division by a scalar and element-wise
 * conversion between degrees and radians through Math2.
 */
namespace Lanvalor.SS2_Win.Sensor
{
    /// <summary>
    /// 3軸の値 (加速度、角速度、角度)
    /// </summary>
    public struct triaxial
    {
        public double x;
        public double y;
        public double z;

        public triaxial(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Set(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Divides each component by count with double rules, so a count of zero gives infinities
        /// or NaN rather than an exception.
        /// </summary>
        public static triaxial operator /(triaxial a, double count)
        {
            return new triaxial(a.x / count, a.y / count, a.z / count);
        }

        // 角度 → ラジアン
        public triaxial ConvAngleToRadian()
        {
            // Multiplies each component by Math2.RADIAN and leaves this value unchanged.
            return new triaxial(this.x * Math2.RADIAN, this.y * Math2.RADIAN, this.z * Math2.RADIAN);
        }

        // ラジアン → 角度
        public triaxial ConvToRadianToAngle()
        {
            return Math2.RadianToAngle(this);
        }
    }
}
