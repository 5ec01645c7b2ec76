/*
 * Collects the sensor log files whose recorded span overlaps a movie's span. SearchFiles clears
 * both result lists and returns false if save_dir is missing. It then walks per-day subfolders
 * named yyyyMMdd, starting eleven days before the movie start, and parses each matching file name
 * through FileItem.ParseFileName. Overlapping files are kept, and each distinct device serial is
 * recorded once, in first-seen order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lanvalor.SS2_Win.Sensor
{
    public class SearchSensorDataFileList
    {
        public List<FileItem> FoundFileItemList;
        public List<string> FoundDeviceNameList;
        public SearchSensorDataFileList()
        {
            this.FoundFileItemList = new List<FileItem>();
            this.FoundDeviceNameList = new List<string>();
        }
        public bool SearchFiles(DateTime movieStartDT, DateTime movieEndDT, string save_dir) {
            this.FoundFileItemList.Clear();
            this.FoundDeviceNameList.Clear();
            if (!System.IO.Directory.Exists(save_dir))
            {
                return false;
            }
            // Starting eleven days early reaches files stored under an earlier start day whose
            // span still extends into the movie.
            for (DateTime date = movieStartDT - TimeSpan.FromDays(11.0D); date <= movieEndDT; date = date + TimeSpan.FromDays(1.0D))
            {
                string dir = System.IO.Path.Combine(save_dir, date.ToString("yyyyMMdd"));
                DirectoryInfo workdir = new DirectoryInfo(dir);
                if (System.IO.Directory.Exists(dir))
                {
                    foreach (FileInfo fi in workdir.EnumerateFiles(SensorDataManager.DATAFILE_EXT, System.IO.SearchOption.TopDirectoryOnly))
                    {
                        FileItem a;
                        if (FileItem.ParseFileName(fi.Name, out a))
                        {
                            a.folder = fi.DirectoryName;
                            // File spans are treated as half-open [stDT, edDT). A file is kept
                            // when either movie endpoint falls inside it or when it lies wholly
                            // within the movie.
                            if ((movieStartDT >= a.stDT && movieStartDT < a.edDT) ||
                                    (movieEndDT >= a.stDT && movieEndDT < a.edDT) ||
                                    (movieStartDT >= a.stDT && movieEndDT < a.edDT) ||
                                    (a.stDT >= movieStartDT && a.edDT <= movieEndDT)
                                    )
                            {
                                this.FoundFileItemList.Add(a);
                                if (this.FoundDeviceNameList.Contains(a.device_serial) == false)
                                {
                                    this.FoundDeviceNameList.Add(a.device_serial);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
