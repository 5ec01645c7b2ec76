/*
 * Tests SS2DeviceModel and MainWindowViewModel against a device described by a text file, whose
 * path is passed in the process-wide SS2API_DEVICE_FILE variable. Each test's constructor writes
 * that file and points the static Setting.Provider at the test folder, and Dispose clears the
 * variable. Reads are checked by the log files they leave behind. One test also feeds a written
 * log to SensorDataManager, to show both sides agree on the layout.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Common.Settings;
using Lanvalor.SS2_Win.Sensor;
using Lanvalor.SS2_Win.Utility.Settings;
using Lanvalor.SS2_Win.Utility.SS2;
using Lanvalor.SS2_Win.Utility.ViewModels;

using Xunit;

namespace XonLog1.Tests.Utility
{
    /// <summary>Through SS2DeviceModel and MainWindowViewModel, with the SS2 device stand-in (stubs/SS2API).</summary>
    public class SS2DeviceModelTests : IDisposable
    {
        const string Serial = "XSS2U012345678901234";
        static readonly DateTime RecordedAt = new DateTime(2026, 5, 1, 10, 0, 0, DateTimeKind.Local);

        readonly TempFolder _dir = new TempFolder();

        public SS2DeviceModelTests()
        {
            // Recording starts are given as Unix seconds of the local RecordedAt.
            long start = new DateTimeOffset(RecordedAt).ToUnixTimeSeconds();
            // After the serial, each line describes one recording as start, interval in ms and
            // record count: 50 records at 80 ms last 4 s, hence 00000004 in the log name below,
            // and the zero start gives the NoDate file.
            File.WriteAllLines(_dir.File("device.txt"), new[]
            {
                Serial,
                $"{start} 80 50",
                $"{start + 3600} 1000 20",
                "0 1000 10",
            });
            Environment.SetEnvironmentVariable("SS2API_DEVICE_FILE", _dir.File("device.txt"));
            Setting.Provider = new FileSettingsProvider(_dir.File("settings"));
        }

        public void Dispose()
        {
            // The variable is process-wide, so it is cleared before the folder is deleted.
            Environment.SetEnvironmentVariable("SS2API_DEVICE_FILE", null);
            _dir.Dispose();
        }

        static SS2DeviceModel Connected()
        {
            var model = new SS2DeviceModel();
            // Most tests need a connected device, so a failed scan fails the test here.
            Assert.True(model.ScanDevice());
            return model;
        }

        [Fact]
        public void ReadData_WritesLogAndNoDateFilesAndSkipsThemNextTime()
        {
            var model = Connected();
            string folder = _dir.File("XonLog1Data");

            // The undated recording makes the read return false with ERR_OUT_OF_TIME, even though
            // both dated recordings are written.
            Assert.False(model.ReadDataToFileCSV(folder));
            Assert.Equal(ERROR_CODE.ERR_OUT_OF_TIME, model.LastErrorCode);
            Assert.Equal(2, model.SuccessFileCount);
            Assert.Equal(1, model.ErrTimeFileCount);

            string log = Path.Combine(folder, "20260501", "LOG_20260501100000_00000004_" + Serial + ".txt");
            string[] lines = File.ReadAllLines(log);
            // Three header lines plus one line per record.
            Assert.Equal(3 + 50, lines.Length);
            // The info line ends with an empty device name.
            Assert.Equal("XONLOG1X," + Serial + "," + RecordedAt + ",80,50,", lines[1]);
            // Index 4 is the record with index 1, the second after the three headers.
            Assert.Equal("1,0:00:00.08,-0.001,0.001,-1,2,-1,-3,20.01,1013,0,0", lines[4]);
            Assert.True(File.Exists(Path.Combine(folder, "20260501", "LOG_20260501110000_00000020_" + Serial + ".txt")));
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "NoDate"), "NODATE_*_2_00000010_" + Serial + ".txt"));
            // The temporary file used while writing is gone after a successful read.
            Assert.False(File.Exists(Path.Combine(folder, "_temp.tmp")));

            // the Movie program reads what the Utility wrote
            var sensor = new SensorDataManager();
            // Positions are measured from RecordedAt over the 4 s the first log lasts.
            sensor.AddMovieTime(RecordedAt, TimeSpan.FromSeconds(4));
            Assert.Equal(SensorDataManager.ERROR_CODE.OK, sensor.LoadSensorDataWithFileNames(new[] { log }));
            // 80 ms is the record with index 1.
            Assert.Equal(20.01, sensor.GetNearestTimecodeData(0, TimeSpan.FromMilliseconds(80)).Temperature, 3);

            // A second read finds the files already present and writes none.
            model.ReadDataToFileCSV(folder);
            Assert.Equal(0, model.SuccessFileCount);
            Assert.InRange(model.SkipFileCount, 2, 3);     // a NODATE name read within the same second is skipped too

            // no recording can be written: the read fails
            Directory.CreateDirectory(_dir.File("Blocked", "_temp.tmp"));
            // A folder named _temp.tmp takes the place of the temporary file, so writing throws
            // and the code is ERR_EXCEPTION.
            Assert.False(model.ReadDataToFileCSV(_dir.File("Blocked")));
            Assert.Equal(ERROR_CODE.ERR_EXCEPTION, model.LastErrorCode);
        }

        [Fact]
        public void ReadData_CancelKeepsTheFinishedRecordingsAndNoTempFile()
        {
            long start = new DateTimeOffset(RecordedAt).ToUnixTimeSeconds();
            // Replaces the constructor's file with two recordings, the second 1000 records long,
            // so the read is still running when the progress reaches 60.
            File.WriteAllLines(_dir.File("long.txt"), new[] { Serial, $"{start} 80 50", $"{start + 3600} 1000 1000" });
            Environment.SetEnvironmentVariable("SS2API_DEVICE_FILE", _dir.File("long.txt"));
            var model = Connected();
            string folder = _dir.File("XonLog1Data");
            using (var vm = new MainWindowViewModel())
            {
                // The model reports progress through this view model, and that progress value
                // triggers the cancel.
                model._vm = vm;
                vm.ProgressBar_Value.Subscribe(value => { if (value == 60) model.ProgressBar_CancelledCommand(); });
                // A cancelled read still returns true.
                Assert.True(model.ReadDataToFileCSV(folder));
            }

            Assert.Equal(1, model.SuccessFileCount);
            Assert.True(File.Exists(Path.Combine(folder, "20260501", "LOG_20260501100000_00000004_" + Serial + ".txt")));
            // Only the first recording's date folder is left: no temporary file and no NoDate
            // folder.
            Assert.Equal(new[] { "20260501" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName));
        }

        [Fact]
        public async Task Scan_ConnectsAndNamesTheDeviceInTheUtilitySettings()
        {
            // Loads the UtilitySetting from this test's settings file before the view model uses
            // it.
            await Setting.ReloadAsync<UtilitySetting>();
            using (var vm = new MainWindowViewModel())
            {
                vm.ScanDeviceCommand.Execute();
                // The scan finishes asynchronously, so the header text is polled up to 100 times
                // at 50 ms, 5 s in all.
                for (int i = 0; i < 100 && vm.HeadText1.Value != Lanvalor.SS2_Win.Utility.Properties.Resources.Top_Message_Connect1; i++)
                {
                    await Task.Delay(50);
                }
                // The header shows the assigned name with the serial split by hyphens.
                Assert.Equal("Device1 (XSS2U012-3456-78901234)", vm.HeadText2.Value);
                Assert.True(vm.ReadDataCommand.CanExecute());
            }
            // A new provider on the same file shows the name was saved to disk, not only held in
            // memory.
            var reloaded = await new FileSettingsProvider(_dir.File("settings")).LoadAsync<UtilitySetting>();
            Assert.Equal("Device1", reloaded.DeviceNames[Serial]);
        }

        [Fact]
        public void Options_ReadBackWhatWasSet()
        {
            var model = Connected();
            Assert.True(model.SetOption(1000, false));
            uint delay = 0;
            bool magnet = true;
            Assert.True(model.GetOption(ref delay, ref magnet));
            Assert.Equal(1000u, delay);
            Assert.False(magnet);
            // Setting 80 ms with the magnet switch on must succeed as well.
            Assert.True(model.SetOption(80, true));
        }

        [Fact]
        public void Delete_EmptiesTheDevice()
        {
            var model = Connected();
            // After RemoveData a read succeeds with nothing written, skipped or undated.
            Assert.True(model.RemoveData());
            Assert.True(model.ReadDataToFileCSV(_dir.File("XonLog1Data")));
            Assert.Equal(0, model.SuccessFileCount + model.ErrTimeFileCount + model.SkipFileCount);
            Assert.True(model.SetTime());
        }

        [Fact]
        public void NoDevice_ScanFailsWithItsMessage()
        {
            // With no file at this path, no device is found.
            Environment.SetEnvironmentVariable("SS2API_DEVICE_FILE", _dir.File("none.txt"));
            var model = new SS2DeviceModel();
            Assert.False(model.ScanDevice());
            Assert.Equal(ERROR_CODE.ERR_DEVICE_NOT_FOUND, model.LastErrorCode);
            Assert.Equal(Lanvalor.SS2_Win.Utility.Properties.Resources.ScanDevice_Error_NoDevice, model.GetLastErrorMessage());
            Assert.False(model.IsConnect());
        }
    }
}
