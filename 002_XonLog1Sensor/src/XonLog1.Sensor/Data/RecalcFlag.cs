using System;

namespace Lanvalor.SS2_Win.Sensor
{
    /// <summary>
    /// DeviceDataLineの再計算が必要な項目
    /// </summary>
    [Flags]
    public enum RecalcFlag
    {
        None = 0,
        Calibration = 1,    // 姿勢補正と角度 (キャリブレーション位置・オフセット変更)
        Counter = 2,        // In-Out間のマグネットカウンタ
    }
}
