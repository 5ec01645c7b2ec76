using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Media;
using Lanvalor.SS2_Win.Models;
using Lanvalor.SS2_Win.Sensor;

using Xunit;

namespace XonLog1.Tests.Movie
{
    public class MovieTests : IDisposable
    {
        readonly TempFolder _dir = new TempFolder();

        public void Dispose() => _dir.Dispose();

        [Fact]
        public async Task Project_IsSavedAndLoadedBackAsTheSourceSelectionBuildsIt()
        {
            var start = new DateTime(2026, 5, 1, 10, 0, 0);
            string log = XonLog1.Tests.Sensor.SensorFiles.Write(_dir.File("XonLog1Data"), "XSS2A000000000000001", "A", start, 100, 600,
                k => XonLog1.Tests.Sensor.SensorFiles.Values(0, 0, 1, 20, 1000, 0));
            var sensorManager = new SensorDataManager();
            sensorManager.AddMovieTime(start, TimeSpan.FromSeconds(60));
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, sensorManager.CreateSensorDataLineAll(_dir.File("XonLog1Data")));

            var project = new ProjectInfo();
            project.Movie.IsItemDateUtc = true;
            project.Movie.FileNames = new[] { _dir.File("VIDEO", "MOVI0001.MP4"), _dir.File("VIDEO", "MOVI0002.MP4") };
            project.Gps.FileNames = sensorManager.Gps.GetDataFiles();
            project.Sensors.Add(new ProjectInfo.SensorDeviceInfo { Serial = sensorManager.GetDeviceSerial(0), FileNames = sensorManager.GetDataFiles(0) });
            project.Overlay.SpeedLabel = "Tempo";
            project.Overlay.IsSISpeedUnit = false;
            project.Edit.InPosition = TimeSpan.FromSeconds(5).Ticks;
            string path = _dir.File("a" + ProjectInfo.DefaultExt);
            await Persistence.SaveAsync(path, project);

            Assert.Equal(100, await Persistence.GetVersionAsync(path));
            var loaded = await Persistence.LoadAsync<ProjectInfo>(path);
            Assert.True(loaded.Movie.IsItemDateUtc);
            Assert.Equal(project.Movie.FileNames, loaded.Movie.FileNames);
            Assert.Empty(loaded.Gps.FileNames);
            Assert.Equal("XSS2A000000000000001", Assert.Single(loaded.Sensors).Serial);
            Assert.Equal(new[] { log }, loaded.Sensors[0].FileNames);
            Assert.Equal("Tempo", loaded.Overlay.SpeedLabel);
            Assert.False(loaded.Overlay.IsSISpeedUnit);
            Assert.Equal(project.Overlay.TemperatureLabel, loaded.Overlay.TemperatureLabel);
            Assert.Equal(TimeSpan.FromSeconds(5).Ticks, loaded.Edit.InPosition);
            Assert.Equal(-1, loaded.Edit.OutPosition);

            var reloaded = new SensorDataManager();
            reloaded.AddMovieTime(start, TimeSpan.FromSeconds(60));
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, reloaded.LoadSensorDataWithFileNames(loaded.Sensors.SelectMany(s => s.FileNames).ToArray()));
            Assert.Equal(20.0, reloaded.GetNearestTimecodeData(0, TimeSpan.FromSeconds(10)).Temperature, 3);
        }

        static MediaFileInfo Sc1Movie() => new MediaFileInfo
        {
            IsVideoAvailable = true,
            IsAudioAvailable = true,
            Width = 1920,
            Height = 1080,
            PixelAspectRatio = new Ratio(1, 1),
        };

        [Fact]
        public void SourceItem_AcceptsOnlyUsableMovies()
        {
            Assert.True(new SourceItem { MediaInfo = Sc1Movie() }.IsValidSource());

            var broken = new Action<MediaFileInfo>[]
            {
                m => m.IsVideoAvailable = false,
                m => m.IsAudioAvailable = false,
                m => m.VideoRotation = 90,
                m => m.PixelAspectRatio = new Ratio(4, 3),
                m => m.Height = 1440,
            };
            foreach (var breakIt in broken)
            {
                var info = Sc1Movie();
                breakIt(info);
                Assert.False(new SourceItem { MediaInfo = info }.IsValidSource());
            }
            var upsideDown = Sc1Movie();
            upsideDown.VideoRotation = 180;
            Assert.True(new SourceItem { MediaInfo = upsideDown }.IsValidSource());
        }
    }
}
