using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Common.Settings;
using Lanvalor.SS2_Win.Sensor;

using Xunit;

namespace XonLog1.Tests.Common
{
    public class CommonTests
    {
        [DataContract]
        public class SampleSetting
        {
            [DataMember, DefaultValue(80)]
            public int Interval { get; set; }

            [DataMember]
            public string Folder { get; set; }
        }

        [DataContract]
        public class SampleProject : IPersistable
        {
            [DataMember]
            public string[] Movies { get; set; }
        }

        class Logged : ILogEnabled
        { }

        [Fact]
        public async Task Settings_AreSavedPerKeyAndReadByAFreshProvider()
        {
            using (var dir = new TempFolder())
            {
                Setting.Provider = new FileSettingsProvider(dir.Path);
                var setting = await Setting.ReloadAsync<SampleSetting>();
                Assert.Equal(80, setting.Interval);

                setting.Interval = 1000;
                setting.Folder = "data";
                await Setting.SaveAsync(setting);
                Assert.True(File.Exists(dir.File("sample.json")));

                Setting.Provider = new FileSettingsProvider(dir.Path);
                var reloaded = await Setting.ReloadAsync<SampleSetting>();
                Assert.Equal(1000, reloaded.Interval);
                Assert.Equal("data", reloaded.Folder);

                var reset = await Setting.ResetToDefaultsAsync<SampleSetting>();
                Assert.Equal(80, reset.Interval);
                Assert.Null(reset.Folder);
                Assert.Equal(80, (await new FileSettingsProvider(dir.Path).LoadAsync<SampleSetting>()).Interval);
            }
        }

        [Fact]
        public void Setting_RefusesANullProvider()
        {
            Assert.Throws<ArgumentNullException>(() => Setting.Provider = null);
        }

        [Fact]
        public async Task Persistence_SavesCompressedAndLoadsBack()
        {
            using (var dir = new TempFolder())
            {
                string path = dir.File("a.log1proj");
                var project = Persistence.CreateNew<SampleProject>();
                project.FileVersion = 3;
                project.Movies = new[] { "MOVI0001.MP4", "MOVI0002.MP4" };
                await Persistence.SaveAsync(path, project);

                Assert.Equal(new byte[] { 0x04, 0x22, 0x4D, 0x18 }, File.ReadAllBytes(path).Take(4));
                Assert.Equal(3, await Persistence.GetVersionAsync(path));
                var loaded = await Persistence.LoadAsync<SampleProject>(path);
                Assert.Equal(project.Movies, loaded.Movies);
            }
        }

        [Fact]
        public async Task Persistence_MissingFileGivesANewObject()
        {
            using (var dir = new TempFolder())
            {
                var loaded = await Persistence.LoadAsync<SampleProject>(dir.File("none.log1proj"));
                Assert.Equal(0, loaded.FileVersion);
                Assert.Null(loaded.Movies);
            }
        }

        [Fact]
        public void LogUtil_WritesTheRollingLogFile()
        {
            string company = "xonlog1-test-" + Guid.NewGuid().ToString("N");
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company);
            try
            {
                LogUtil.Setup(company, "Product", "test", false);
                new Logged().LogInformation("Count={Count}", 7);
                new SensorDataManager().Gps.ConvAltitudeValue(100, "F");
                LogUtil.Shutdown();

                string[] files = Directory.GetFiles(Path.Combine(root, "Product", "Log"), "test-*.txt");
                string text = File.ReadAllText(Assert.Single(files));
                Assert.Contains("=== Application Start ===", text);
                Assert.Contains("Logged::LogUtil_WritesTheRollingLogFile() Count=7", text);
                Assert.Contains("GpsModel::ConvAltitudeValue() unknown altitude unit (\"F\")", text);
                Assert.Contains("=== Application End ===", text);
            }
            finally
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TaskUtil_RunsAnAsyncBodyToItsResult()
        {
            int result = TaskUtil.AwaitTaskSynchronously(async () =>
            {
                await Task.Yield();
                return 42;
            });
            Assert.Equal(42, result);
            Assert.Throws<ArgumentNullException>(() => TaskUtil.AwaitTaskSynchronously((Func<Task>)null));
        }
    }
}
