/*
 * Declares shared enumerations: device axis directions, the header fields and data columns of a
 * CSV sensor log, and the kinds of overlay parts.
 */
namespace Lanvalor.SS2_Win.Sensor
{
    public enum DEVICE_DIRECTION
    {
        X_PLUS,
        X_MINUS,

        Y_PLUS,
        Y_MINUS,

        Z_PLUS,
        Z_MINUS,
    }
    /// <summary>
    /// csvファイルのヘッダー部
    /// </summary>
    public enum FILE_HEADER_XSS21000 {
        VERSION,
        DEVICE,
        STARTDT,
        DELAYMS,
        REC_COUNT,
        DEVICE_NAME,
        /// <summary>
        /// MAX_COLUMN follows the last field, so its value is the field count: 6 header fields here
        /// and 12 data columns below.
        /// </summary>
        MAX_COLUMN
    };

    /// <summary>
    /// csvファイルのログデータ部分の定義
    /// </summary>
    public enum FILE_COLUMN_XSS21000
    {
        NO,
        SEC,
        ACC_X,
        ACC_Y,
        ACC_Z,
        ROT_X,
        ROT_Y,
        ROT_Z,
        DEG,
        PRS,
        MAG_CNT,
        MAG_SW,
        MAX_COLUMN
    };

    public enum OverlayPartsKind
    {
        GLevel,
        Acceleration,
        Temperature,
        Pressure,
        Rotation,
        Approach,
        Counter,
        Gyro,
        Information,
        VideoShootingDate,
        PlayTime,
        GpsMap,
        Speedometer
    }
}
