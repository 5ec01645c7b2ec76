/*
 * Holds utility settings that DataContract serialization reads and writes, including a sensor data
 * folder that falls back to an XonLog1Data folder under the user's documents whenever the stored
 * path is empty or no longer exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Lanvalor.SS2_Win.Sensor.Settings
{
    [DataContract]
    public class UtilitySetting
    {
        /// <summary>
        /// The raw field is serialized rather than the property, so the fallback path is never
        /// written back.
        /// </summary>
        [DataMember(Name = "SensorFolder")]
        private string _sensorFolder;
        public string SensorFolder
        {
            get
            {
                if (string.IsNullOrEmpty(this._sensorFolder) || !Directory.Exists(this._sensorFolder))
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\XonLog1Data";
                }
                return this._sensorFolder;
            }
            set
            {
                this._sensorFolder = value;
            }
        }
        /// <summary>
        /// There is no initializer, so this stays null until it is set or deserialized.
        /// </summary>
        [DataMember(Name = "DeviceNames")]
        public Dictionary<string, string> DeviceNames { get; set; }

    }
}
