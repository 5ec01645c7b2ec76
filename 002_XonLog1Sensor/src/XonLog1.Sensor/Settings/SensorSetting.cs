/*
 * Holds GPS unit labels and scale lists, all starting empty; empty means the built-in values are
 * used. Every member is a DataContract member and a Json.NET property. Json.NET skips a member
 * whose value is null when writing, and a member missing from the JSON keeps the empty initial
 * value.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Lanvalor.SS2_Win.Sensor.Settings
{
    /// <summary>
    /// GPSの単位表記と目盛り。空のときは組み込みの値を使う
    /// (項目が無いときも初期値の空のままにする)
    /// </summary>
    [DataContract]
    public class SensorSetting
    {
        /// <summary>
        /// The empty-string initial value is not the type default, so with
        /// DefaultValueHandling.Ignore an empty string is still written; only null is skipped.
        /// </summary>
        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SpeedUnit_KirometerHour { get; set; } = "";

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SpeedUnit_MileHour { get; set; } = "";

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AltitudeUnit_Meter { get; set; } = "";

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AltitudeUnit_Feet { get; set; } = "";

        /// <summary>
        /// Empty arrays, not null, so readers can loop without null checks when no scales are
        /// stored.
        /// </summary>
        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] SpeedScales_KirometerHour { get; set; } = new int[0];

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] SpeedScales_MileHour { get; set; } = new int[0];

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] AltitudeScales_Meter { get; set; } = new int[0];

        [DataMember, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] AltitudeScales_Feet { get; set; } = new int[0];
    }
}
