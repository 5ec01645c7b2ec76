/*
 * Persists the main window's placement and the chosen UI language as a data contract; the language
 * falls back to the current UI culture when none is stored.
 */
using System.Runtime.Serialization;

using MahApps.Metro.Native;

namespace Lanvalor.SS2_Win.Settings
{
    /// <summary>
    /// メインウィンドウの設定
    /// </summary>
    [DataContract]
    public class MainWindowSetting
    {
        [DataMember]
        public WINDOWPLACEMENT WindowPlacement { get; set; }

        /// <summary>
        /// カレントの言語
        /// </summary>
        public string Language
        {
            get
            {
                if (!string.IsNullOrEmpty(this._language)) {
                    return this._language;
                }
                else {
                    // Null and empty are treated alike: the current UI culture name, e.g. ja-JP,
                    // is returned and the field is left unchanged.
                    return System.Globalization.CultureInfo.CurrentUICulture.Name;
                }
            }
            set { this._language = value; }
        }
        [DataMember(Name = "Language")]
        private string _language;
    }
}
