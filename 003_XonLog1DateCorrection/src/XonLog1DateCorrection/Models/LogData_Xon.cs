/*
 * Finds recorded log text files for a chosen day and turns each one into a Log1FileItem that holds
 * its start and end time, length in seconds, read number and device serial. SearchFiles takes
 * every value from the LOG_ file name. SearchFiles_NoDate parses the NODATE_ file name, then
 * replaces the start time with the one in the file's second header line. Both search methods
 * return an empty list when the folder is missing. If an exception escapes the loop, they show its
 * message in a MessageBox and return the items gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using System.Reactive.Disposables;

namespace Lanvalor.SS2_Win.DateCorrection.Models
{
    public class SS2Util
    {
        /// <summary>
        /// Wildcard for data files, in the form Directory.GetFiles accepts.
        /// </summary>
        public static readonly string DATAFILE_EXT = "*.txt";
        public static readonly string DATAFILE_VERSION_VER0 = "XONLOG10";

        /// <summary>
        /// Value the first column of the header line must equal, compared case-sensitively, for
        /// GetCreatedTimeFromFileHeader to accept a file.
        /// </summary>
        public static readonly string DATAFILE_VERSION = "XONLOG1X";


        // XonLog1 File HEADER INDEX
        public enum FILE_HEADER_XSS21000
        {
            VERSION = 0,
            DEVICE,
            STARTDT,
            DELAYMS,
            REC_COUNT,
            DEVICE_NAME,

            MAX_COLUMN,
        };

        /// <summary>
        /// Looks in dataDir\NoDate for files named NODATE_yyyyMMdd*.txt, so a reading_date of
        /// 2016-01-01 matches NODATE_20160101*.txt. A file is kept only if both its name and its
        /// header parse.
        /// </summary>
        public static List<Log1FileItem> SearchFiles_NoDate(DateTime reading_date, string dataDir) {

            List<Log1FileItem> items = new List<Log1FileItem>();

            string dataDirDate = Path.Combine(dataDir, "NoDate");

            string allowFormat = String.Format("NODATE_{0}*.txt", reading_date.ToString("yyyyMMdd"));

            DirectoryInfo readingDirInfo = new DirectoryInfo(dataDirDate);
            if (!readingDirInfo.Exists)
            {
                return items;
            }
            var files = Directory.GetFiles(readingDirInfo.FullName, allowFormat);
            try {
                for (int i = 0; i < files.Length; i++)
                {
                    Log1FileItem fi;
                    DateTime ct;
                    if (ParseFileName_NoDate(Path.GetFileName(files[i]), out fi)
                        && GetCreatedTimeFromFileHeader(files[i], out ct)) {

                        fi.folder = dataDirDate;
                        // The header start time replaces the one ParseFileName_NoDate took from
                        // the name, and the end time is recomputed from it. For example, 10:00:00
                        // with a sec_length of 90 gives an end of 10:01:30.
                        fi.stDT = ct;
                        fi.edDT = ct.AddSeconds(fi.sec_length);
                        items.Add(fi);
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return items;
        }

        /// <summary>
        /// Looks in dataDir\yyyyMMdd for LOG_yyyyMMdd*.txt files. Start time, end time and serial
        /// all come from the file name, and only the folder is filled in here.
        /// </summary>
        public static List<Log1FileItem> SearchFiles(DateTime reading_date, string dataDir)
        {
            List<Log1FileItem> items = new List<Log1FileItem>();

            string dataDirDate = Path.Combine(dataDir, reading_date.ToString("yyyyMMdd"));

            string allowFormat = String.Format("LOG_{0}*.txt", reading_date.ToString("yyyyMMdd"));

            DirectoryInfo readingDirInfo = new DirectoryInfo(dataDirDate);
            if (!readingDirInfo.Exists)
            {
                return items;
            }
            var files = Directory.GetFiles(readingDirInfo.FullName, allowFormat);

            try {
                for (int i = 0; i < files.Length; i++) {
                    Log1FileItem fi;
                    if (ParseFileName(Path.GetFileName(files[i]), out fi)) {

                        fi.folder = dataDirDate;

                        items.Add(fi);
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return items;
        }

        /// <summary>
        /// Reads the second line of the file as Shift_JIS and splits it on commas. It needs at
        /// least five columns, covering VERSION through REC_COUNT, and the device name column may
        /// be absent. A missing second line makes Split throw, and the catch turns that, or any
        /// parse failure, into false.
        /// </summary>
        public static bool GetCreatedTimeFromFileHeader(string stFilePath, out DateTime createdtime)
        {
            createdtime = new DateTime();
            try
            {
                using (FileStream fs = new FileStream(stFilePath, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("shift_jis")))
                {
                    // skip 1st line header
                    sr.ReadLine();

                    string[] col = sr.ReadLine().Split(',');
                    if (col.Length < (int)FILE_HEADER_XSS21000.DEVICE_NAME)
                    {
                        Console.WriteLine("GetCreatedTimeFromFileHeader invalidate header columns ");
                        return false;
                    }
                    if (col[(int)FILE_HEADER_XSS21000.VERSION] != DATAFILE_VERSION)
                    {
                        Console.WriteLine("GetCreatedTimeFromFileHeader invalidate header version ");
                        return false;
                    }

                    string device_name = "";
                    if (col.Length > (int)FILE_HEADER_XSS21000.DEVICE_NAME)
                    {
                        device_name = col[(int)FILE_HEADER_XSS21000.DEVICE_NAME];
                    }

                    // DateTime.Parse follows the current culture's date format and throws on text
                    // it cannot read. The catch below turns that into a false result.
                    createdtime = DateTime.Parse(col[(int)FILE_HEADER_XSS21000.STARTDT]);
                    UInt32 offset_ms = UInt32.Parse(col[(int)FILE_HEADER_XSS21000.DELAYMS]);
                    // For an unsigned value this test is true only when the delay is 0, and such a
                    // file is rejected.
                    if (offset_ms <= 0)
                    {
                        return false;
                    }
                    var millisecond = -(UInt32.Parse((col[(int)FILE_HEADER_XSS21000.REC_COUNT])) * offset_ms);
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("GetCreatedTimeFromFileHeader:" + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Expects NODATE_&lt;14-digit start&gt;_&lt;read no&gt;_&lt;8-digit
        /// seconds&gt;_&lt;20-char serial&gt;.txt. The read number can be any length, so this
        /// method checks a minimum length only, with a one-character read number as the shortest
        /// case.
        /// </summary>
        public static bool ParseFileName_NoDate(string filename, out Log1FileItem fi) {

            int IDX_NODATE = 6; // NODATE
            int IDX_STARTDT = 14; // YYYYMMDDhhmmss
            int IDX_READNO = 1; // 1 if exist
            int IDX_LENGTH = 8; // 8 digit val
            int IDX_SERIAL = 20; // 20 char var
            fi = new Log1FileItem();

            if (filename.Length <
                "NODATE_20160101235959_0_12345678_XXXXXXXXXXXXXXXXXXXX.txt".Length) {
                return false;
            }

            fi.fname = filename;

            // Check if filename begin with "NODATE_"
            if (filename.Substring(0, IDX_NODATE) != "NODATE") {
                return false;
            }


            // Find the length of READ NO
            int ed = filename.IndexOf("_", IDX_NODATE + 1 + IDX_STARTDT + 1);
            if (ed < 1) {
                return false;
            }
            IDX_READNO = ed - (IDX_NODATE + 1 + IDX_STARTDT + 1);

            // Parse month/day/time
            if (!DateTime.TryParse(
                Regex.Replace(filename.Substring(IDX_NODATE + 1, IDX_STARTDT),
                @"(\d{4})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})",
                "$1/$2/$3 $4:$5:$6"), out fi.stDT)) {
                return false;
            }

            fi.readNo = filename.Substring(IDX_NODATE + 1 + IDX_STARTDT + 1, IDX_READNO);

            // Parse length
            if (!uint.TryParse(filename.Substring(IDX_NODATE + 1 + IDX_STARTDT + 1 + IDX_READNO + 1,
                IDX_LENGTH), out fi.sec_length)) {
                return false;
            }

            fi.edDT = fi.stDT.AddSeconds(fi.sec_length);

            fi.device_serial = filename.Substring(IDX_NODATE + 1 + IDX_STARTDT + 1 + IDX_READNO + 1 + IDX_LENGTH + 1, IDX_SERIAL);

            return true;
        }

        /// <summary>
        /// The LOG_ form has no read number, so every field sits at a fixed offset. The name must
        /// be exactly 52 characters: the date starts at index 4, the seconds at 19 and the serial
        /// at 28.
        /// </summary>
        public static bool ParseFileName(string filename, out Log1FileItem fi) {

            // The LOG prefix itself is matched by the search pattern in SearchFiles rather than
            // checked in this method.
            int IDX_LOG = 3; // LOG
            int IDX_STARTDT = 14; // YYYYMMDDhhmmss
            int IDX_LENGTH = 8; // 8 digit val
            int IDX_SERIAL = 20; // 20 char var

            fi = new Log1FileItem();

            if (filename.Length !=
                "LOG_20160101235959_12345678_XXXXXXXXXXXXXXXXXXXX.txt".Length) {
                return false;
            }

            fi.fname = filename;

            // Parse month/day/time
            if (!DateTime.TryParse(
                Regex.Replace(filename.Substring(IDX_LOG + 1, IDX_STARTDT),
                @"(\d{4})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})",
                "$1/$2/$3 $4:$5:$6"), out fi.stDT)) {
                return false;
            }
            // Parse length
            if (!uint.TryParse(filename.Substring(IDX_LOG + 1 + IDX_STARTDT + 1,
                IDX_LENGTH), out fi.sec_length)) {
                return false;
            }

            fi.edDT = fi.stDT.AddSeconds(fi.sec_length);

            fi.device_serial = filename.Substring(IDX_LOG + 1 + IDX_STARTDT + 1 + IDX_LENGTH + 1, IDX_SERIAL);
            return true;
        }
    }

    /// <summary>
    /// Holds the result for one data file. The search methods fill in folder after parsing, and
    /// filepath depends on it.
    /// </summary>
    public class Log1FileItem
    {

        public string folder;

        public string fname { get; set; }

        public string filepath {
            get {
                // Path.Combine throws while folder is still null, so this property works only on
                // items returned by the search methods.
                return Path.Combine(folder, fname);
            }
        }

        public string duration {
            get {
                // Formats the length as hh:mm:ss, so a sec_length of 3725 gives "01:02:05".
                // Lengths of one day or more gain a day prefix.
                return new TimeSpan(0, 0, (int)this.sec_length).ToString();
            }
        }

        public int sec {
            get { return (int)sec_length; }
        }

        public string timestr { get { return this.stDT.ToLongTimeString(); } }

        public DateTime stDT;

        public DateTime edDT;

        public uint sec_length;

        public string device_serial { get; set; }

        public string readNo { get; set; }

        // nodate: start time since 2015-1-1
        public string nodatetimestr {
            get {
                // For example, a stDT of 2015-01-02 01:00:00 gives "1.01:00:00".
                return (this.stDT - new DateTime(2015, 1, 1)).ToString();
            }
        }
    }
}
