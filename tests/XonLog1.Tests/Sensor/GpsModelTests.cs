using System;
using System.IO;
using System.Linq;

using Lanvalor.SS2_Win.Gps;
using Lanvalor.SS2_Win.Sensor;

using Xunit;

namespace XonLog1.Tests.Sensor
{
    public class GpsModelTests : IDisposable
    {
        static readonly DateTime MovieStart = new DateTime(2026, 5, 1, 10, 0, 0);

        readonly TempFolder _dir = new TempFolder();
        readonly string _movie;

        public GpsModelTests()
        {
            _movie = _dir.File("VIDEO", "MOVI0001.MP4");
            Directory.CreateDirectory(_dir.File("VIDEO"));
            Directory.CreateDirectory(_dir.File("GPS"));
        }

        public void Dispose() => _dir.Dispose();

        /// <summary>An SC1 GPS log: one RMC and one GGA sentence a second, from the movie's start, 10+s knots, 100+s m.</summary>
        void WriteLog(int seconds)
        {
            var lines = new[] { "$XONREC1,v1.0,1000" }.Concat(Enumerable.Range(0, seconds).SelectMany(s =>
            {
                DateTime utc = MovieStart.ToUniversalTime().AddSeconds(s);
                string time = utc.ToString("HHmmss") + ".000";
                string lon = (13638.66 + s * 0.01).ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);
                return new[]
                {
                    $"$GPRMC,{time},A,3512.7936,N,{lon},E,{10 + s}.0,0.0,{utc:ddMMyy},,,A*00",
                    $"$GPGGA,{time},3512.7936,N,{lon},E,1,08,0.93,{100 + s}.0,M,0.0,M,,*00",
                };
            }));
            File.WriteAllLines(_dir.File("GPS", "MOVI0001.log"), lines);
        }

        static SensorDataManager NewManager()
        {
            var manager = new SensorDataManager();
            manager.AddMovieTime(MovieStart, TimeSpan.FromSeconds(60));
            return manager;
        }

        [Fact]
        public void LoadGpsFile_GivesSpeedAltitudeAndRouteAtAPosition()
        {
            WriteLog(60);
            var manager = NewManager();
            Assert.Equal(GpsModel.GPS_ERROR_CODE.Success, manager.Gps.LoadGpsFile(_movie, MovieStart, TimeSpan.FromSeconds(60)));
            Assert.True(manager.Gps.HasData);
            Assert.Equal(new[] { _dir.File("GPS", "MOVI0001.log") }, manager.Gps.GetDataFiles());
            manager.SetInOut(TimeSpan.Zero, TimeSpan.FromSeconds(60));

            var at10 = manager.Gps.GetNearestTimecodeData(TimeSpan.FromSeconds(10));
            Assert.Equal(20 * 1.852, at10.Speed, 3);
            Assert.Equal(110.0, at10.Altitude, 3);
            Assert.Equal(10, manager.Gps.GetRoutePositionNo(TimeSpan.FromSeconds(10)));
            Assert.Equal(100.0, manager.Gps.GetNearestTimecodeData(TimeSpan.Zero).Altitude, 3);

            manager.Gps.SpeedUnitMode = GpsModel.GPS_SPEED_UNIT.MILE_HOUR;
            manager.Gps.AltitudeUnitMode = GpsModel.GPS_ALTITUDE_UNIT.FEET;
            var at10Imperial = manager.Gps.GetNearestTimecodeData(TimeSpan.FromSeconds(10));
            Assert.Equal(20 * 1.852 / 1.609344, at10Imperial.Speed, 3);
            Assert.Equal(110.0 * 3.28084, at10Imperial.Altitude, 3);
            Assert.Equal("mph", manager.Gps.SpeedUnit);
        }

        [Fact]
        public void LoadGpsFile_ReportsMissingEmptyAndForeignLogs()
        {
            var manager = NewManager();
            Assert.Equal(GpsModel.GPS_ERROR_CODE.NoFiles, manager.Gps.LoadGpsFile(_movie));

            File.WriteAllText(_dir.File("GPS", "MOVI0002.log"), "");
            Assert.Equal(GpsModel.GPS_ERROR_CODE.MightNotFirst, manager.Gps.LoadGpsFile(_movie));

            WriteLog(0);
            Assert.Equal(GpsModel.GPS_ERROR_CODE.EmptyData, manager.Gps.LoadGpsFile(_movie));

            File.WriteAllLines(_dir.File("GPS", "MOVI0001.log"), new[] { "time,lat,lon", "1,2,3" });
            Assert.Equal(GpsModel.GPS_ERROR_CODE.EmptyData, manager.Gps.LoadGpsFile(_movie));
            Assert.False(manager.Gps.HasData);
        }
    }
}
