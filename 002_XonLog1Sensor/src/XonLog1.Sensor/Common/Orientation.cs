/*
 * Builds a 3x3 row-major rotation from one gravity reading and applies it to later acceleration
 * and gyro samples. SetOrientation decides whether the device lies sideways (axes swapped) or
 * upside down (bottomways), and derives pitch and roll from the reading. It fills _matrix so that
 * this reading maps onto +z. Translate and Translate_rot then repeat the same swap, multiply by
 * _matrix and undo the upside-down sign. Until SetOrientation runs, the matrix is the identity and
 * both flags are false, so translation returns its input.
 */
using System;

namespace Lanvalor.SS2_Win.Sensor
{
    public class Orientation
    {
        /// <summary>
        /// Row-major: elements 0-2 give output x, 3-5 give output y and 6-8 give output z.
        /// </summary>
        public double[] _matrix;
        bool _bottomways;
        bool _sideways;
        public Orientation()
        {
            this._matrix = new double[]{
							1.0f, 0.0f, 0.0f,
							0.0f, 1.0f, 0.0f,
							0.0f, 0.0f, 1.0f
						};
            this._bottomways = false;
            this._sideways = false;
        }
        /**
         * デバイス各方向値を正規化する
         *  ----  右手座標系に変更  ----
         *  センサーデバイスの上向きを正とするため、右手系座標と異なる座標系を使用している
         * 為規格化する
         */
        public static triaxial deviceAxisNormalization(triaxial acc)
        {
            return new triaxial(acc.y, acc.x, -acc.z);
        }
        /**
         * デバイス各方向ジャイロ値を正規化する
         *  ----  右手座標系に変更  ----
         *  センサーデバイスの上向きを正とするため、右手系座標と異なる座標系を使用している
         * 為規格化する
         */
        public static triaxial deviceAxisNormalization_rot(triaxial rot)
        {
            return new triaxial(rot.y, -rot.x, -rot.z);
        }
        /**
         * 加速度を横向き分補正する
         */
        triaxial _translate_sideways(triaxial acc)
        {
            return new triaxial(-acc.z, acc.y, acc.x);
        }
        /**
         * ジャイロを横向き向き分補正する
         */
        triaxial _translate_sideways_rot(triaxial rot)
        {
            return new triaxial(-rot.z, rot.y, rot.x);
        }
        /**
         * 取得加速度値から姿勢を評価し、姿勢補正値を作成する
         */
        public void SetOrientation(triaxial acc2)
        {

            triaxial acc = acc2;

            // A reading with more gravity on x than on z counts as sideways, and its axes are
            // rotated to -z, y, x before the angles are taken.
            if (System.Math.Abs(acc2.x) > System.Math.Abs(acc2.z))
            {
                acc = _translate_sideways(acc2);
                _sideways = true;
            }
            else
            {
                _sideways = false;
            }

            // Flipping the vector keeps z non-negative, so roll = atan2(y, z) stays within ±90
            // degrees. The flip is detected again below through _bottomways.
            if (acc.z < 0.0f)
            {
                acc.x = -acc.x;
                acc.y = -acc.y;
                acc.z = -acc.z;
            }

            if (System.Math.Sqrt(acc.y * acc.y + acc.z * acc.z) != 0.0f)
            {
                double pitch = System.Math.Atan2(acc.x, System.Math.Sqrt(acc.y * acc.y + acc.z * acc.z));
                double roll = System.Math.Atan2(acc.y, acc.z);

                double cosP = System.Math.Cos(pitch);
                double sinP = System.Math.Sin(pitch);
                double cosR = System.Math.Cos(roll);
                double sinR = System.Math.Sin(roll);

                this._matrix[0] = cosP;
                this._matrix[1] = -sinR * sinP;
                this._matrix[2] = -cosR * sinP;
                this._matrix[3] = 0.0f;
                this._matrix[4] = cosR;
                this._matrix[5] = -sinR;
                this._matrix[6] = sinP;
                this._matrix[7] = sinR * cosP;
                this._matrix[8] = cosR * cosP;
                if (_sideways)   // 横向き
                {
                    acc2 = _translate_sideways(acc2);
                }
                // Row 6-8 maps the flipped reading to +|acc|, so applied to the unflipped reading
                // it is negative exactly when z was flipped. Example: (0, 0, -1) gives pitch and
                // roll 0, an identity matrix and _bottomways true, and Translate then returns (0,
                // 0, 1).
                this._bottomways = this._matrix[6] * acc2.x + this._matrix[7] * acc2.y + this._matrix[8] * acc2.z < 0.0f;
            }
            else
            {
                // With y and z both zero no roll can be derived, so the matrix falls back to
                // identity. _sideways keeps the value set above.
                this._matrix = new double[] {
							1.0f, 0.0f, 0.0f,
							0.0f, 1.0f, 0.0f,
							0.0f, 0.0f, 1.0f
						};
                this._bottomways = false;
            }
        }
        public triaxial Translate(triaxial src)
        {
            triaxial dst = new triaxial(0.0f,0.0f,0.0f);
            if (_sideways)
            {
                src = this._translate_sideways(src);
            }

            dst.x = _matrix[0] * src.x + _matrix[1] * src.y + _matrix[2] * src.z;
            dst.y = _matrix[3] * src.x + _matrix[4] * src.y + _matrix[5] * src.z;
            dst.z = _matrix[6] * src.x + _matrix[7] * src.y + _matrix[8] * src.z;

            if (_bottomways)
            {
                dst.x = -dst.x;
                dst.z = -dst.z;
            }
            return dst;
        }
        public triaxial Translate_rot(triaxial src)
        {
            triaxial dst = new triaxial(0.0f, 0.0f, 0.0f);
            if (_sideways)
            {
                src = this._translate_sideways_rot(src);
            }
            dst.x = _matrix[0] * src.x + _matrix[1] * src.y + _matrix[2] * src.z;
            dst.y = _matrix[3] * src.x + _matrix[4] * src.y + _matrix[5] * src.z;
            dst.z = _matrix[6] * src.x + _matrix[7] * src.y + _matrix[8] * src.z;
            if (_bottomways)
            {
                dst.x = -dst.x;
                dst.z = -dst.z;
            }
            return dst;
        }
        /// <summary>
        /// The x rate is scaled by the cosine of angle.y in degrees, so at 60 degrees it is halved
        /// and at 90 it vanishes.
        /// </summary>
        public triaxial Translate_rot_angle(triaxial src, triaxial angle)
        {
            triaxial dst = this.Translate_rot(src);
            var radAngle = angle.y * Math2.RADIAN; 
            dst.x = System.Math.Cos(radAngle) * dst.x;
            return dst;
        }
    }
}
