/*
 * Round-trips a degree triple through a quaternion to bring it into standard Euler ranges.
 * ConvertQuaternionEulerian converts to radians, builds the quaternion with x as pitch, y as roll
 * and z as yaw, reads the angles back and converts them to degrees. Pitch comes back within ±90
 * degrees, and roll and yaw within ±180.
 */
using System;

namespace Lanvalor.SS2_Win.Sensor
{
    public class RotationQuaternion
    {

        public struct Quaterniond  
        {
            public double w;
            public double x;
            public double y;
            public double z;
        };
        private static Quaterniond toQuaternion(double pitch, double roll, double yaw)
        {
            Quaterniond q;

            // Abbreviations for the various angular functions
            double cx = System.Math.Cos(yaw * 0.5); double sx = System.Math.Sin(yaw * 0.5);
            double cy = System.Math.Cos(roll * 0.5); double sy = System.Math.Sin(roll * 0.5);
            double cz = System.Math.Cos(pitch * 0.5); double sz = System.Math.Sin(pitch * 0.5);

            q.w = cx * cy * cz + sx * sy * sz;
            q.x = cx * sy * cz - sx * cy * sz;
            q.y = cx * cy * sz + sx * sy * cz;
            q.z = sx * cy * cz - cx * sy * sz;
            return q;
        }
        private static void toEulerianAngle(Quaterniond q, ref double pitch, ref double roll, ref double yaw)
        {
            double sqx = q.x * q.x;
            double sqy = q.y * q.y;
            double sqz = q.z * q.z;
            double DegreeRotationZ = -2.0f * (sqy + sqz) + 1.0f;
            double DegreeRotationX = 2.0f * (q.x * q.y + q.w * q.z);
            double DegreeRotationY = -2.0f * (q.x * q.z - q.w * q.y);
            double DegreeTiltX = 2.0f * (q.y * q.z + q.w * q.x);
            double DegreeTiltY = -2.0f * sqx - 2.0f * sqy + 1.0f;

            // if the input is the quaternion, derived the rotation matrix.
            DegreeRotationY = (DegreeRotationY > 1.0f) ? 1.0f : DegreeRotationY;
            DegreeRotationY = (DegreeRotationY < -1.0f) ? -1.0f : DegreeRotationY;
            pitch = System.Math.Asin(DegreeRotationY);	//回転行列の「2行1列」成分からθを求める(ピッチ)
            roll = System.Math.Atan2(DegreeTiltX, DegreeTiltY);	//回転行列の「2行3列」成分と「2行2列」成分からφを求める(ロール) atan2( 2 * ( q.y*q.z + q.w*q.x ), -2 * sqx - 2 * sqy + 1 );
            yaw = System.Math.Atan2(DegreeRotationX, DegreeRotationZ);	//回転行列の「0行1列」成分と「1行1列」成分からωを求める(ヨー)		atan2( 2 * ( q.x*q.y + q.w*q.z ), -2 * ( sqy + sqz ) + 1 );

        }
        public static triaxial ConvertQuaternionEulerian(triaxial src)
        {
            triaxial dist = src.ConvAngleToRadian();
            // All three outputs are computed from q before any ref is written, so writing back
            // into the fields of dist does not disturb the remaining calculations. Example: (0, 0,
            // 0) gives quaternion (1, 0, 0, 0) and returns (0, 0, 0).
            toEulerianAngle(toQuaternion(dist.x, dist.y, dist.z), ref dist.x, ref dist.y, ref dist.z);
            dist = dist.ConvToRadianToAngle();
            return dist;
        }
    }
}
