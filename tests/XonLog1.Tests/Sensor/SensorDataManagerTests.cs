/*
 * Tests SensorDataManager and SearchSensorDataFileList against sensor logs that SensorFiles writes
 * into a temporary folder. The constructor points the static Setting.Provider at a settings file
 * in that folder and saves a UtilitySetting naming the sensor folder and one device. NewManager
 * must load those settings before it sets the movie window, because loading is what reads the
 * folder and the names back. Each test writes its logs, builds a manager and loads with
 * CreateSensorDataLineAll or LoadSensorDataWithFileNames. It then reads values by movie position
 * through GetNearestTimecodeData, with record values chosen so a position maps to a known number,
 * such as temperature k/100 for device A.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Common.Settings;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Sensor.Settings;

using Xunit;

namespace XonLog1.Tests.Sensor
{
    public class SensorDataManagerTests : IDisposable
    {
        const string SerialA = "XSS2A000000000000001";
        const string SerialB = "XSS2B000000000000002";
        /// <summary>
        /// Positions passed to the manager are offsets from MovieStart inside this 60 s window, and
        /// file searches are made against the same window.
        /// </summary>
        static readonly DateTime MovieStart = new DateTime(2026, 5, 1, 10, 0, 0);
        static readonly TimeSpan MovieLength = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Disposed with the test, which deletes every log and the settings file written below.
        /// </summary>
        readonly TempFolder _dir = new TempFolder();
        readonly string _sensorFolder;

        public SensorDataManagerTests()
        {
            // Logs go under this folder; SensorFiles adds one subfolder per start date.
            _sensorFolder = Directory.CreateDirectory(_dir.File("XonLog1Data")).FullName;
            // Setting.Provider is static, so each test's constructor replaces it with a provider
            // reading this test's own settings file.
            Setting.Provider = new FileSettingsProvider(_dir.File("settings"));
            // Device A gets the name "Handle" here, which overrides the name in its log's info
            // line; device B has no entry and keeps its own name.
            TaskUtil.AwaitTaskSynchronously(() => Setting.SaveAsync(new UtilitySetting
            {
                SensorFolder = _sensorFolder,
                DeviceNames = new Dictionary<string, string> { { SerialA, "Handle" } },
            }));
        }

        public void Dispose() => _dir.Dispose();

        // Device A: from 09:59:00 at 100 ms, flat until 40 s into the movie, then tilted 30 degrees about x;
        // temperature k/100, a magnet pulse every whole second.
        string WriteDeviceA() => SensorFiles.Write(_sensorFolder, SerialA, "A-name", MovieStart.AddMinutes(-1), 100, 1800,
            k => k * 0.1 - 60 < 40
                ? SensorFiles.Values(0, 0, 1, k / 100.0, 1013.25, k % 10 == 0 ? 1 : 0)
                : SensorFiles.Values(0, 0.5, Math.Sqrt(0.75), k / 100.0, 1013.25, k % 10 == 0 ? 1 : 0));

        // Device B: from 09:59:30, mounted tilted the whole time, 25 degrees.
        string WriteDeviceB() => SensorFiles.Write(_sensorFolder, SerialB, "B-name", MovieStart.AddSeconds(-30), 100, 1200,
            k => SensorFiles.Values(0, 0.5, Math.Sqrt(0.75), 25, 1000, 0));

        static SensorDataManager NewManager()
        {
            var manager = new SensorDataManager();
            // Settings are loaded first so the manager knows the sensor folder and the saved
            // device names.
            TaskUtil.AwaitTaskSynchronously(manager.LoadSettingsAsync);
            // Fixes the 60 s window that positions and file coverage are measured against.
            manager.AddMovieTime(MovieStart, MovieLength);
            return manager;
        }

        /// <summary>
        /// Finds a device's index by serial without assuming load order; Single throws if the
        /// serial is missing or appears twice.
        /// </summary>
        static int IndexOf(SensorDataManager manager, string serial)
            => Enumerable.Range(0, manager.GetDeviceNum()).Single(i => manager.GetDeviceSerial(i) == serial);

        [Fact]
        public void SearchFiles_FindsTheFilesCoveringTheMovie()
        {
            WriteDeviceA();
            WriteDeviceB();
            // Two days before the movie and only 10 s long, so it overlaps nothing and must not be
            // found.
            SensorFiles.Write(_sensorFolder, SerialB, "B-name", MovieStart.AddDays(-2), 100, 100, k => SensorFiles.Values(0, 0, 1, 0, 0, 0));
            // starts inside the movie and ends with it
            SensorFiles.Write(_sensorFolder, SerialA, "A-name", MovieStart.AddSeconds(10), 100, 500, k => SensorFiles.Values(0, 0, 1, 0, 0, 0));

            var search = new SearchSensorDataFileList();
            Assert.True(search.SearchFiles(MovieStart, MovieStart + MovieLength, _sensorFolder));

            // Found: A's 180 s file from 60 s before the start, B's 120 s file from 30 s before,
            // and the A file running from 10 s to 60 s; the old B file is left out.
            Assert.Equal(3, search.FoundFileItemList.Count);
            // Each serial is listed once, although A has two files.
            Assert.Equal(new[] { SerialA, SerialB }, search.FoundDeviceNameList.OrderBy(s => s));
            // A folder that does not exist gives false.
            Assert.False(search.SearchFiles(MovieStart, MovieStart + MovieLength, _dir.File("none")));
        }

        [Fact]
        public async Task CreateSensorDataLineAll_GivesEachDevicesValuesAtAPosition()
        {
            WriteDeviceA();
            WriteDeviceB();
            var manager = NewManager();

            Assert.Equal(SensorDataManager.ERROR_CODE.OK, manager.CreateSensorDataLineAll(await manager.GetUtilitySaveFolderAsync()));
            Assert.True(manager.HasData);
            Assert.Equal(2, manager.GetDeviceNum());
            // Names: A takes "Handle" from the saved settings, B the name from its info line.
            int a = IndexOf(manager, SerialA), b = IndexOf(manager, SerialB);
            Assert.Equal("Handle", manager.GetDeviceName(a));
            Assert.Equal("B-name", manager.GetDeviceName(b));
            Assert.Equal(MovieStart.AddSeconds(30), manager.FromElapsedTime(TimeSpan.FromSeconds(30)));

            manager.SetInOut(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(20));
            // 30 s into the movie is 90 s into A's log, record k = 900: temperature 900 / 100 =
            // 9.0, and the flat (0, 0, 1) reading has a g level of 1.
            var at30 = manager.GetNearestTimecodeData(a, TimeSpan.FromSeconds(30));
            Assert.Equal(9.0, at30.Temperature, 3);
            Assert.Equal(1013.25, at30.Pressure, 3);
            Assert.Equal(1.0, at30.Glevel, 3);
            Assert.Equal(60, at30.Rotation);
            Assert.True(at30.MagnetSwitch);
            Assert.Equal(10, at30.MagnetCounter);
            Assert.Equal(25.0, manager.GetNearestTimecodeData(b, TimeSpan.FromSeconds(30)).Temperature, 3);

            // B was calibrated at the movie start while tilted: its acceleration points straight down the z axis
            var accB = manager.GetNearestTimecodeData(b, TimeSpan.FromSeconds(30)).Acceleration;
            Assert.Equal(0.0, accB.x, 3);
            Assert.Equal(0.0, accB.y, 3);
            Assert.Equal(1.0, accB.z, 3);

            // Calibrating A at 10 s, while it is flat, makes that reading the zero angle; at 50 s
            // the (0, 0.5, √0.75) reading lies acos(√0.75) = 30 degrees from it.
            manager.SetCalibration(a, TimeSpan.FromSeconds(10));
            Assert.Equal(0.0, manager.GetNearestTimecodeData(a, TimeSpan.FromSeconds(10)).GyroVerticalAngle, 3);
            Assert.Equal(30.0, manager.GetNearestTimecodeData(a, TimeSpan.FromSeconds(50)).GyroVerticalAngle, 1);

            // An offset of 1 s moves A's data 1 s later: position 31 s now shows record 900, the
            // one that was at 30 s.
            manager.SetStartTimeOffset(a, TimeSpan.FromSeconds(1));
            Assert.Equal(9.0, manager.GetNearestTimecodeData(a, TimeSpan.FromSeconds(31)).Temperature, 3);
            Assert.Equal(TimeSpan.FromSeconds(1), manager.GetStartTimeOffset(a));

            // the calibration point now lies before the loaded data: it stays where it was
            manager.SetStartTimeOffset(a, TimeSpan.FromMinutes(3));
            // With a 3 min offset, position 200 s shows the record from 20 s into the movie, k =
            // (20 + 60) × 10 = 800, so temperature 8.0.
            Assert.Equal(8.0, manager.GetNearestTimecodeData(a, TimeSpan.FromSeconds(200)).Temperature, 3);
        }

        [Fact]
        public void Calibration_TurnsATiltAboutBothAxesOntoZ_AndInterpolatesTheGlevel()
        {
            // mounted tilted about x and y; every other record reads 20 % more
            SensorFiles.Write(_sensorFolder, SerialB, "B-name", MovieStart.AddSeconds(-30), 100, 1200,
                k => SensorFiles.Values(0.5 * (1 + k % 2 * 0.2), 0.5 * (1 + k % 2 * 0.2), Math.Sqrt(0.5) * (1 + k % 2 * 0.2), 25, 1000, 0));
            var manager = NewManager();
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, manager.CreateSensorDataLineAll(_sensorFolder));

            // calibrated at the movie start: the reading at rest points straight down the z axis
            var rest = manager.GetNearestTimecodeData(0, TimeSpan.Zero).Acceleration;
            Assert.Equal(0.0, rest.x, 3);
            Assert.Equal(0.0, rest.y, 3);
            Assert.Equal(1.0, rest.z, 3);
            // 50 ms lies halfway between record 300 (g level 1.0) and the scaled record 301 (1.2),
            // so the interpolated level is 1.1.
            var between = manager.GetNearestTimecodeData(0, TimeSpan.FromMilliseconds(50));
            Assert.Equal(1.1, between.Glevel, 3);
            // SetNullData clears the values, leaving a g level of 0.
            between.SetNullData();
            Assert.Equal(0.0, between.Glevel, 3);
        }

        [Fact]
        public void LoadSensorDataWithFileNames_LoadsTheFilesAProjectNames()
        {
            string fileA = WriteDeviceA();
            var manager = NewManager();

            // Loads just the named file without a folder search, and GetDataFiles reports that
            // file back.
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, manager.LoadSensorDataWithFileNames(new[] { fileA }));
            Assert.Equal(new[] { fileA }, manager.GetDataFiles(0));
            // Same record k = 900 as when A is found through the folder.
            Assert.Equal(9.0, manager.GetNearestTimecodeData(0, TimeSpan.FromSeconds(30)).Temperature, 3);
        }

        [Fact]
        public void LoadFile_PlacesARedatedFileByItsName()
        {
            // written 17 min 33 s early, then renamed by the Log-1 page's shift: the info line keeps the old start
            string written = SensorFiles.Write(_sensorFolder, SerialB, "B-name", MovieStart.AddSeconds(-1053), 100, 600, k => SensorFiles.Values(0, 0, 1, k, 1000, 0));
            // The name's first 18 characters, "LOG_" and the 14-digit start, are replaced by the
            // movie start; the duration and serial that follow are kept.
            File.Move(written, Path.Combine(Path.GetDirectoryName(written), "LOG_" + MovieStart.ToString("yyyyMMddHHmmss") + Path.GetFileName(written).Substring(18)));
            var manager = NewManager();

            Assert.Equal(SensorDataManager.ERROR_CODE.OK, manager.CreateSensorDataLineAll(_sensorFolder));
            // By its info line the 60 s log would end 993 s before the movie; placed by its name,
            // 2 s in is record k = 20, whose temperature is 20.
            Assert.Equal(20.0, manager.GetNearestTimecodeData(0, TimeSpan.FromSeconds(2)).Temperature, 3);
        }

        [Fact]
        public void SearchStartTimeOffset_AlignsTheDataStartWithThePosition()
        {
            // calibration "data starts here": a device switched on 5 s into the movie, the user points at 4 s
            SensorFiles.Write(_sensorFolder, SerialB, "B-name", MovieStart.AddSeconds(5), 100, 300, k => SensorFiles.Values(0, 0, 1, 30 + k, 1000, 0));
            var manager = NewManager();
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, manager.CreateSensorDataLineAll(_sensorFolder));

            // The data starts 1 s after the position pointed at, so the offset that brings it
            // there is -1 s.
            var offset = manager.SearchStartTimeOffset(0, TimeSpan.FromSeconds(4));
            Assert.Equal(TimeSpan.FromSeconds(-1), offset);
            manager.SetStartTimeOffset(0, offset);
            // Position 4 s now shows record 0, temperature 30 + 0.
            Assert.Equal(30.0, manager.GetNearestTimecodeData(0, TimeSpan.FromSeconds(4)).Temperature, 3);
        }

        [Fact]
        public void Loading_ReportsMissingFolderMissingFilesAndAnotherSamplingRate()
        {
            var manager = NewManager();
            // A missing folder and a folder with no logs give different codes, and neither loads
            // any data.
            Assert.Equal(SensorDataManager.ERROR_CODE.ERROR_NO_FOLDER, manager.CreateSensorDataLineAll(_dir.File("none")));
            Assert.Equal(SensorDataManager.ERROR_CODE.OMIT_DEVICE_TO_GPS, manager.CreateSensorDataLineAll(_sensorFolder));
            Assert.False(manager.HasData);

            WriteDeviceA();
            // A second A file 45 s in, sampled every 1000 ms instead of 100 ms.
            SensorFiles.Write(_sensorFolder, SerialA, "A-name", MovieStart.AddSeconds(45), 1000, 60, k => SensorFiles.Values(0, 0, 1, 0, 0, 0));
            // The clash of rates is reported, yet data is still loaded, with only one file kept
            // for device A.
            Assert.Equal(SensorDataManager.ERROR_CODE.ERROR_SAMPLING_RATE, manager.CreateSensorDataLineAll(_sensorFolder));
            Assert.True(manager.HasData);
            Assert.Single(manager.GetDataFiles(0));
        }
    }
}
