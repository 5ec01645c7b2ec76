/*
 * Writes sensor logs in the text layout the manager reads, one file per call, and returns the
 * file's path. Values formats one record's value columns with the invariant culture; it writes the
 * rotation columns as 0 and puts the magnet value in both the count and switch columns.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace XonLog1.Tests.Sensor
{
    /// <summary>Writes sensor log files in the layout the Utility writes.</summary>
    static class SensorFiles
    {
        /// <summary>
        /// Maps a record index k to that record's value columns, as produced by Values.
        /// </summary>
        public delegate string Record(int k);

        public static string Write(string sensorFolder, string serial, string deviceName, DateTime start, uint delayMs, int count, Record record, string version = "XONLOG1X")
        {
            // Logs are grouped in a folder named by the start date, under the sensor folder.
            string folder = Path.Combine(sensorFolder, start.ToString("yyyyMMdd"));
            Directory.CreateDirectory(folder);
            // The name holds the start to the second, the duration in whole seconds and the
            // serial: 1800 records at 100 ms give 1800 × 100 / 1000 = 180, written 00000180.
            string path = Path.Combine(folder, string.Format("LOG_{0}_{1}_{2}.txt",
                start.ToString("yyyyMMddHHmmss"), (count * delayMs / 1000).ToString("00000000"), serial));
            using (var sw = new StreamWriter(path, false, Encoding.GetEncoding("shift_jis")))
            {
                sw.WriteLine("Version,DeviceSerialNo,StartDatetime,Interval[ms],Record Count,DeviceName");
                // The info line formats the start with the current culture and writes the version
                // as given.
                sw.WriteLine(version + "," + serial + "," + start.ToString() + "," + delayMs + "," + count + "," + deviceName);
                sw.WriteLine("line,time,Acceleration(X)[g],Acceleration(Y)[g],Acceleration(Z)[g],AngularRate(X)[dps],AngularRate(Y)[dps],AngularRate(Z)[dps],Temperature[degree],Pressure[hPa],MagnetCount,MagnetSwitch");
                for (int k = 0; k < count; k++)
                {
                    // Each record line starts with the index and the time since the start, so k =
                    // 15 at 100 ms is 0:00:01.50.
                    sw.WriteLine("{0},{1},{2}", k, TimeSpan.FromMilliseconds(k * delayMs).ToString(@"h\:mm\:ss\.ff"), record(k));
                }
            }
            return path;
        }

        /// <summary>acc x,y,z, rot x,y,z, temperature, pressure, magnet count, magnet switch</summary>
        public static string Values(double ax, double ay, double az, double temperature, double pressure, int magnet)
            => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},0,0,0,{3},{4},{5},{5}", ax, ay, az, temperature, pressure, magnet);
    }
}
