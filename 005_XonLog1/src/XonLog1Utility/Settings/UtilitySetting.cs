/*
 * Holds the utility's persisted settings, a data folder and a map from device serial to display
 * name, serialized as a data contract under the member names given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanvalor.SS2_Win.Utility.Settings
{
    [DataContract]
    class UtilitySetting
    {
        [DataMember(Name = "SensorFolder")]
        private string _sensorFolder;
        public string SensorFolder { get {
                // Falls back to the Personal folder plus \XonLog1Data when the stored path is
                // null, empty or no longer exists; the fallback is computed on each read and never
                // written back.
                if (String.IsNullOrEmpty(_sensorFolder) || System.IO.Directory.Exists(_sensorFolder) == false)
                {
                    return System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\XonLog1Data";
                }
                else
                {
                    return _sensorFolder;
                }
            } set
            {
                _sensorFolder = value;
            }
        }

        [DataMember(Name = "DeviceNames")]
        public Dictionary<string, string> DeviceNames { set; get; }
    }
}
