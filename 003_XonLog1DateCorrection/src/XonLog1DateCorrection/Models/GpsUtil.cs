/*
 * Derives a video's recording start time from the NMEA GPS log that shares the video's file name.
 * It first looks for the log in a GPS folder beside the video's folder and then next to the video
 * itself. The reader's error codes are mapped to the smaller RESULT set, and ResultErrorMessage
 * turns each failure into a resource string.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lanvalor.SS2_Win.DateCorrection.Properties;
using Lanvalor.SS2_Win.Gps;

namespace Lanvalor.SS2_Win.DateCorrection.Models
{
    /// <summary>
    /// SC1 カメラの GPS ログ (GPS/&lt;動画名&gt;.log) から動画の記録日時を取得する
    /// </summary>
    public static class GpsUtil
    {
        public enum RESULT
        {
            SUCCESSD = 0,
            NO_FILE,
            EMPTY_DATA,
            READ_ERROR,
        }

        public static string ResultErrorMessage(RESULT result)
        {
            switch (result)
            {
                case RESULT.NO_FILE:
                    return Resources.Gps_NoFile;
                case RESULT.EMPTY_DATA:
                    return Resources.Gps_EmptyData;
                case RESULT.READ_ERROR:
                    return Resources.Gps_ReadError;
            }
            // SUCCESSD gives an empty message.
            return "";
        }

        /// <summary>
        /// 動画の記録開始日時 (ローカル時刻): 最初の測位時刻から、測位前の時間を引いたもの
        /// </summary>
        public static RESULT GetRec1GpsDatetime(string videoPath, out DateTime dt)
        {
            dt = DateTime.MinValue;
            string name = Path.GetFileNameWithoutExtension(videoPath) + ".log";
            string folder = Path.GetDirectoryName(videoPath);
            // For C:\Cam\DCIM\A001.MP4 the first try is C:\Cam\GPS\A001.log; for a video in a root
            // folder GetDirectoryName gives null, so the video's own folder is used.
            string logPath = Path.Combine(Path.GetDirectoryName(folder) ?? folder, "GPS", name);
            if (!File.Exists(logPath))
            {
                logPath = Path.Combine(folder, name);
            }

            var data = new List<GpsData>();
            double blankMSec = 0;
            switch (new NmeaFile().ReadNmeaFile(logPath, ref data, ref blankMSec))
            {
                case GpsModel.GPS_ERROR_CODE.Success:
                    // data[0] is read only on Success. A first fix at 10:00:05 with blankMSec 5000
                    // gives 10:00:00.
                    dt = data[0]._dt.AddMilliseconds(-blankMSec);
                    return RESULT.SUCCESSD;
                case GpsModel.GPS_ERROR_CODE.NoFiles:
                    return RESULT.NO_FILE;
                case GpsModel.GPS_ERROR_CODE.EmptyData:
                    return RESULT.EMPTY_DATA;
            }
            // Any reader code not listed above counts as READ_ERROR.
            return RESULT.READ_ERROR;
        }
    }
}
