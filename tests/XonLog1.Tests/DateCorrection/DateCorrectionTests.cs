using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Lanvalor.SS2_Win.DateCorrection.Models;
using Lanvalor.SS2_Win.DateCorrection.Views;
using Lanvalor.SS2_Win.Models;

using Xunit;

namespace XonLog1.Tests.DateCorrection
{
    public class DateCorrectionTests : IDisposable
    {
        const string Serial = "XSS2U012345678901234";
        readonly TempFolder _dir = new TempFolder();

        public void Dispose() => _dir.Dispose();

        [Fact]
        public void SS2Util_ParsesLogAndNoDateNamesAndTheInfoLineTime()
        {
            Assert.True(SS2Util.ParseFileName("LOG_20260501100000_00000004_" + Serial + ".txt", out var log));
            Assert.Equal(new DateTime(2026, 5, 1, 10, 0, 0), log.stDT);
            Assert.Equal(new DateTime(2026, 5, 1, 10, 0, 4), log.edDT);
            Assert.Equal(Serial, log.device_serial);
            Assert.False(SS2Util.ParseFileName("LOG_20260501100000_00000004_SHORT.txt", out _));

            Assert.True(SS2Util.ParseFileName_NoDate("NODATE_20261210141700_12_00000010_" + Serial + ".txt", out var nodate));
            Assert.Equal("12", nodate.readNo);
            Assert.Equal(10u, nodate.sec_length);
            Assert.Equal(Serial, nodate.device_serial);
            Assert.False(SS2Util.ParseFileName_NoDate("LOG_20261210141700_12_00000010_" + Serial + ".txt", out _));

            var recorded = new DateTime(2015, 1, 1, 0, 3, 20);
            string file = _dir.File("NODATE.txt");
            File.WriteAllLines(file, new[] { "Version,DeviceSerialNo,StartDatetime,Interval[ms],Record Count,DeviceName", "XONLOG1X," + Serial + "," + recorded + ",80,50,Device1" });
            Assert.True(SS2Util.GetCreatedTimeFromFileHeader(file, out DateTime created));
            Assert.Equal(recorded, created);
            File.WriteAllLines(file, new[] { "header", "XONLOG10," + Serial + "," + recorded + ",80,50,Device1" });
            Assert.False(SS2Util.GetCreatedTimeFromFileHeader(file, out _));
        }

        [Fact]
        public void Mp4Util_WritesTheCreationTimeItReadsAndNothingElse()
        {
            string movie = _dir.File("MOVI0001.MP4");
            var recorded = new DateTime(2026, 5, 1, 1, 0, 0, DateTimeKind.Utc);
            Mp4Files.Write(movie, recorded);
            byte[] before = File.ReadAllBytes(movie);
            Assert.Equal(recorded, Mp4Util.GetCreationTime(movie));

            Mp4Util.SetCreationTime(movie, recorded.AddHours(9).AddSeconds(5));
            Assert.Equal(recorded.AddHours(9).AddSeconds(5), Mp4Util.GetCreationTime(movie));
            byte[] after = File.ReadAllBytes(movie);
            Assert.Equal(before.Length, after.Length);
            Assert.All(Enumerable.Range(0, before.Length).Where(i => before[i] != after[i]),
                i => Assert.InRange(i, Mp4Files.CreationTimeOffset, Mp4Files.CreationTimeOffset + 3));

            Mp4Files.Write(movie, recorded, 1);
            before = File.ReadAllBytes(movie);
            Assert.Equal(recorded, Mp4Util.GetCreationTime(movie));
            Mp4Util.SetCreationTime(movie, recorded.AddHours(9));
            Assert.Equal(recorded.AddHours(9), Mp4Util.GetCreationTime(movie));
            after = File.ReadAllBytes(movie);
            Assert.All(Enumerable.Range(0, before.Length).Where(i => before[i] != after[i]),
                i => Assert.InRange(i, Mp4Files.CreationTimeOffset, Mp4Files.CreationTimeOffset + 7));

            File.WriteAllBytes(movie, new byte[] { 0, 0, 0, 8, (byte)'f', (byte)'r', (byte)'e', (byte)'e' });
            Assert.Throws<EndOfStreamException>(() => Mp4Util.GetCreationTime(movie));
        }

        static SmallProgressControl ShownProgress(List<double> values)
        {
            var control = new SmallProgressControl();
            control.EventShowProgressRing += (s, e) => { };
            control.EventCloseProgressRing += (s, e) => { };
            control.EventSetProgressRingValue += (s, e) => { lock (values) values.Add(((SmallProgressControlArgs)e).Value); };
            control.Show("Please wait...");
            return control;
        }

        [Fact]
        public void BackupFile_CopiesIntoBackWithProgressAndCancelLeavesNoCopy()
        {
            string file = _dir.File("MOVI0001.MP4");
            byte[] contents = Enumerable.Range(0, 3 * 1024 * 1024 + 10).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(file, contents);

            var values = new List<double>();
            var control = ShownProgress(values);
            Assert.True(FileUtil.BackupFile(file, control));
            Assert.Equal(_dir.File("back", "MOVI0001.MP4"), FileUtil.MakeBackupFilename(file));
            Assert.Equal(contents, File.ReadAllBytes(FileUtil.MakeBackupFilename(file)));
            for (int i = 0; i < 100 && !values.Contains(100); i++) Thread.Sleep(10);
            lock (values) Assert.Contains(100.0, values);
            Assert.False(FileUtil.BackupFile(file, control));

            string other = _dir.File("MOVI0002.MP4");
            File.WriteAllBytes(other, contents);
            var cancelled = ShownProgress(new List<double>());
            cancelled.cts.Cancel();
            Assert.Throws<OperationCanceledException>(() => FileUtil.BackupFile(other, cancelled));
            Assert.False(File.Exists(FileUtil.MakeBackupFilename(other)));
        }

        [Fact]
        public void GpsUtil_GivesTheVideosRecordingTimeFromItsLog()
        {
            string video = _dir.File("VIDEO", "MOVI0001.MP4");
            Directory.CreateDirectory(_dir.File("VIDEO"));
            Assert.Equal(GpsUtil.RESULT.NO_FILE, GpsUtil.GetRec1GpsDatetime(video, out _));

            Directory.CreateDirectory(_dir.File("GPS"));
            File.WriteAllLines(_dir.File("GPS", "MOVI0001.log"), new[]
            {
                "$XONREC1,v1.0,1000",
                "$GPRMC,010000.000,V,,,,,,,010526,,,N*00",
                "$GPRMC,010001.000,A,3512.7936,N,13638.6600,E,10.0,0.0,010526,,,A*00",
                "$GPGGA,010001.000,3512.7936,N,13638.6600,E,1,08,0.93,100.0,M,0.0,M,,*00",
            });
            Assert.Equal(GpsUtil.RESULT.SUCCESSD, GpsUtil.GetRec1GpsDatetime(video, out DateTime recorded));
            Assert.Equal(new DateTime(2026, 5, 1, 1, 0, 0, DateTimeKind.Utc).ToLocalTime(), recorded);

            File.WriteAllLines(_dir.File("GPS", "MOVI0001.log"), new[] { "$XONREC1,v1.0,1000" });
            Assert.Equal(GpsUtil.RESULT.EMPTY_DATA, GpsUtil.GetRec1GpsDatetime(video, out _));
            Assert.NotEmpty(GpsUtil.ResultErrorMessage(GpsUtil.RESULT.EMPTY_DATA));
        }
    }
}
