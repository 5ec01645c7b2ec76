/*
 * Static helpers for scalar and per-axis linear interpolation, angle wrapping in degrees or
 * radians, and radian-to-degree conversion. lerpAngle wraps both ends into [0, 360) and
 * interpolates the short way round, which lets SensorData blend angles across the 0/360 seam.
 */
using System;

namespace Lanvalor.SS2_Win.Sensor{
    public class Math2
    {
        public static triaxial lerp(triaxial v1, triaxial v2, double t)
        {
            return new triaxial(lerp(v1.x, v2.x, t), lerp(v1.y, v2.y, t), lerp(v1.z, v2.z, t));
        }
        public static triaxial lerpAngle(triaxial v1, triaxial v2, double t)
        {
            return new triaxial(lerpAngle(v1.x, v2.x, t), lerpAngle(v1.y, v2.y, t), lerpAngle(v1.z, v2.z, t));
        }
        public static double RADIAN = System.Math.PI / 180.0f;
        public static double ANGLE360 = 360;
        public static double ANGLE180 = 180;
        /// <summary>
        /// Wraps into [-180, 180]. Both ends are kept as given, so 180 returns 180 and -180 returns
        /// -180.
        /// </summary>
        public static double normAngle180(double a)
        {
            while (a > ANGLE180) a -= ANGLE360;
            while (a < -ANGLE180) a += ANGLE360;
            return a;
        }
        public static double normAngle(double a)
        {
            while (a >= ANGLE360) a -= ANGLE360;
            while (a < 0) a += ANGLE360;
            return a;
        }
        public static double normRadian(double a)
        {
            while (a >= Math.PI * 2) a -= Math.PI * 2;
            while (a < 0) a += Math.PI * 2;
            return a;
        }
        public static double lerp(double v1, double v2, double t)
        {
            return v1 * (1 - t) + v2 * t;
        }
        /// <summary>
        /// Example: a1 350 and a2 10 with t 0.5 differ by 340, so a2 becomes 370 and the result is
        /// 360. Results are not rewrapped and stay below 540.
        /// </summary>
        public static double lerpAngle(double a1, double a2, double t)
        {
            a1 = normAngle(a1);
            a2 = normAngle(a2);
            if (t == 0) return a1;
            if (t == 1) return a2;
            if (a1 == a2) return a1;
            if (System.Math.Abs(a2 - a1) > ANGLE180)
            {
                if (a1 < a2) a1 += ANGLE360;
                else a2 += ANGLE360;
            }
            return lerp(a1, a2, t);
        }
        public static triaxial RadianToAngle(triaxial rad)
        {
            return new triaxial(rad.x / RADIAN, rad.y / RADIAN, rad.z / RADIAN);
        }
    }
}
