namespace Lanvalor.SS2_Win.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder によって自動生成されました
    // (これは ResGen または Visual Studio などのツールを使用して .resx ファイルから生成されます)。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を再度実行するか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lanvalor.SS2_Win.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About_Copyright {
            get {
                return ResourceManager.GetString("About_Copyright", resourceCulture);
            }
        }
        
        public static string About_LicenseInfo {
            get {
                return ResourceManager.GetString("About_LicenseInfo", resourceCulture);
            }
        }
        
        public static string About_LicenseLink {
            get {
                return ResourceManager.GetString("About_LicenseLink", resourceCulture);
            }
        }
        
        public static string About_Title {
            get {
                return ResourceManager.GetString("About_Title", resourceCulture);
            }
        }
        
        public static string App_HelpLink {
            get {
                return ResourceManager.GetString("App_HelpLink", resourceCulture);
            }
        }
        
        public static string App_Title {
            get {
                return ResourceManager.GetString("App_Title", resourceCulture);
            }
        }
        
        public static string Calibration_CalibrationHelp {
            get {
                return ResourceManager.GetString("Calibration_CalibrationHelp", resourceCulture);
            }
        }
        
        public static string Calibration_CalibrationNow {
            get {
                return ResourceManager.GetString("Calibration_CalibrationNow", resourceCulture);
            }
        }
        
        public static string Calibration_CalibrationPosition {
            get {
                return ResourceManager.GetString("Calibration_CalibrationPosition", resourceCulture);
            }
        }
        
        public static string Calibration_GPS {
            get {
                return ResourceManager.GetString("Calibration_GPS", resourceCulture);
            }
        }
        
        public static string Calibration_GpsStartTimeOffsetHelp {
            get {
                return ResourceManager.GetString("Calibration_GpsStartTimeOffsetHelp", resourceCulture);
            }
        }
        
        public static string Calibration_JustOn {
            get {
                return ResourceManager.GetString("Calibration_JustOn", resourceCulture);
            }
        }
        
        public static string Calibration_SS2 {
            get {
                return ResourceManager.GetString("Calibration_SS2", resourceCulture);
            }
        }
        
        public static string Calibration_StartTimeOffset {
            get {
                return ResourceManager.GetString("Calibration_StartTimeOffset", resourceCulture);
            }
        }
        
        public static string Calibration_StartTimeOffsetHelp {
            get {
                return ResourceManager.GetString("Calibration_StartTimeOffsetHelp", resourceCulture);
            }
        }
        
        public static string Calibration_StartTimeOffsetUnit {
            get {
                return ResourceManager.GetString("Calibration_StartTimeOffsetUnit", resourceCulture);
            }
        }
        
        public static string Calibration_Title {
            get {
                return ResourceManager.GetString("Calibration_Title", resourceCulture);
            }
        }
        
        public static string Calibration_VideoDropTime {
            get {
                return ResourceManager.GetString("Calibration_VideoDropTime", resourceCulture);
            }
        }
        
        public static string Calibration_VideoDropTimeHelp {
            get {
                return ResourceManager.GetString("Calibration_VideoDropTimeHelp", resourceCulture);
            }
        }
        
        public static string Calibration_VideoGap {
            get {
                return ResourceManager.GetString("Calibration_VideoGap", resourceCulture);
            }
        }
        
        public static string Dialog_Cancel {
            get {
                return ResourceManager.GetString("Dialog_Cancel", resourceCulture);
            }
        }
        
        public static string Dialog_Confirm {
            get {
                return ResourceManager.GetString("Dialog_Confirm", resourceCulture);
            }
        }
        
        public static string Dialog_Error {
            get {
                return ResourceManager.GetString("Dialog_Error", resourceCulture);
            }
        }
        
        public static string Dialog_No {
            get {
                return ResourceManager.GetString("Dialog_No", resourceCulture);
            }
        }
        
        public static string Dialog_OK {
            get {
                return ResourceManager.GetString("Dialog_OK", resourceCulture);
            }
        }
        
        public static string Dialog_Yes {
            get {
                return ResourceManager.GetString("Dialog_Yes", resourceCulture);
            }
        }
        
        public static string EditTitle_TextHint {
            get {
                return ResourceManager.GetString("EditTitle_TextHint", resourceCulture);
            }
        }
        
        public static string EditTitle_Title {
            get {
                return ResourceManager.GetString("EditTitle_Title", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page1_Caution {
            get {
                return ResourceManager.GetString("EditTutorial_Page1_Caution", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page1_Description {
            get {
                return ResourceManager.GetString("EditTutorial_Page1_Description", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page1_Sentence1 {
            get {
                return ResourceManager.GetString("EditTutorial_Page1_Sentence1", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page1_Sentence2 {
            get {
                return ResourceManager.GetString("EditTutorial_Page1_Sentence2", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page1_Title {
            get {
                return ResourceManager.GetString("EditTutorial_Page1_Title", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page2_Caution {
            get {
                return ResourceManager.GetString("EditTutorial_Page2_Caution", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page2_Description {
            get {
                return ResourceManager.GetString("EditTutorial_Page2_Description", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page2_Sentence1 {
            get {
                return ResourceManager.GetString("EditTutorial_Page2_Sentence1", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page2_Sentence2 {
            get {
                return ResourceManager.GetString("EditTutorial_Page2_Sentence2", resourceCulture);
            }
        }
        
        public static string EditTutorial_Page2_Title {
            get {
                return ResourceManager.GetString("EditTutorial_Page2_Title", resourceCulture);
            }
        }
        
        public static string EditTutorial_Picture1 {
            get {
                return ResourceManager.GetString("EditTutorial_Picture1", resourceCulture);
            }
        }
        
        public static string EditTutorial_Picture2 {
            get {
                return ResourceManager.GetString("EditTutorial_Picture2", resourceCulture);
            }
        }
        
        public static string EditTutorial_Picture3 {
            get {
                return ResourceManager.GetString("EditTutorial_Picture3", resourceCulture);
            }
        }
        
        public static string EditTutorial_SkipCheckBox {
            get {
                return ResourceManager.GetString("EditTutorial_SkipCheckBox", resourceCulture);
            }
        }
        
        public static string ImportSc1_Import {
            get {
                return ResourceManager.GetString("ImportSc1_Import", resourceCulture);
            }
        }
        
        public static string ImportSc1_ImportFolder {
            get {
                return ResourceManager.GetString("ImportSc1_ImportFolder", resourceCulture);
            }
        }
        
        public static string ImportSc1_ImportFolderError {
            get {
                return ResourceManager.GetString("ImportSc1_ImportFolderError", resourceCulture);
            }
        }
        
        public static string ImportSc1_ImportFolderNote {
            get {
                return ResourceManager.GetString("ImportSc1_ImportFolderNote", resourceCulture);
            }
        }
        
        public static string ImportSc1_Sc1Folder {
            get {
                return ResourceManager.GetString("ImportSc1_Sc1Folder", resourceCulture);
            }
        }
        
        public static string ImportSc1_Sc1FolderError {
            get {
                return ResourceManager.GetString("ImportSc1_Sc1FolderError", resourceCulture);
            }
        }
        
        public static string ImportSc1_Title {
            get {
                return ResourceManager.GetString("ImportSc1_Title", resourceCulture);
            }
        }
        
        public static string MainWindow_Help {
            get {
                return ResourceManager.GetString("MainWindow_Help", resourceCulture);
            }
        }
        
        public static string MainWindow_HelpAbout {
            get {
                return ResourceManager.GetString("MainWindow_HelpAbout", resourceCulture);
            }
        }
        
        public static string MainWindow_HelpOnline {
            get {
                return ResourceManager.GetString("MainWindow_HelpOnline", resourceCulture);
            }
        }
        
        public static string MovieEdit_BitRateUnit {
            get {
                return ResourceManager.GetString("MovieEdit_BitRateUnit", resourceCulture);
            }
        }
        
        public static string MovieEdit_Calibration {
            get {
                return ResourceManager.GetString("MovieEdit_Calibration", resourceCulture);
            }
        }
        
        public static string MovieEdit_ConfirmDiscard {
            get {
                return ResourceManager.GetString("MovieEdit_ConfirmDiscard", resourceCulture);
            }
        }
        
        public static string MovieEdit_DefaultTitle {
            get {
                return ResourceManager.GetString("MovieEdit_DefaultTitle", resourceCulture);
            }
        }
        
        public static string MovieEdit_EditTitle {
            get {
                return ResourceManager.GetString("MovieEdit_EditTitle", resourceCulture);
            }
        }
        
        public static string MovieEdit_Export {
            get {
                return ResourceManager.GetString("MovieEdit_Export", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportBitRate {
            get {
                return ResourceManager.GetString("MovieEdit_ExportBitRate", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportCanceled {
            get {
                return ResourceManager.GetString("MovieEdit_ExportCanceled", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportError {
            get {
                return ResourceManager.GetString("MovieEdit_ExportError", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportFileFilter {
            get {
                return ResourceManager.GetString("MovieEdit_ExportFileFilter", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportFinished {
            get {
                return ResourceManager.GetString("MovieEdit_ExportFinished", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportProgressMessage {
            get {
                return ResourceManager.GetString("MovieEdit_ExportProgressMessage", resourceCulture);
            }
        }
        
        public static string MovieEdit_ExportProgressTitle {
            get {
                return ResourceManager.GetString("MovieEdit_ExportProgressTitle", resourceCulture);
            }
        }
        
        public static string MovieEdit_InitializeError {
            get {
                return ResourceManager.GetString("MovieEdit_InitializeError", resourceCulture);
            }
        }
        
        public static string MovieEdit_LoadError {
            get {
                return ResourceManager.GetString("MovieEdit_LoadError", resourceCulture);
            }
        }
        
        public static string MovieEdit_SaveProject {
            get {
                return ResourceManager.GetString("MovieEdit_SaveProject", resourceCulture);
            }
        }
        
        public static string MovieEdit_SaveProjectError {
            get {
                return ResourceManager.GetString("MovieEdit_SaveProjectError", resourceCulture);
            }
        }
        
        public static string MovieEdit_SensorOption {
            get {
                return ResourceManager.GetString("MovieEdit_SensorOption", resourceCulture);
            }
        }
        
        public static string MovieEdit_SetIn {
            get {
                return ResourceManager.GetString("MovieEdit_SetIn", resourceCulture);
            }
        }
        
        public static string MovieEdit_SetOut {
            get {
                return ResourceManager.GetString("MovieEdit_SetOut", resourceCulture);
            }
        }
        
        public static string Navigation_Back {
            get {
                return ResourceManager.GetString("Navigation_Back", resourceCulture);
            }
        }
        
        public static string Navigation_Home {
            get {
                return ResourceManager.GetString("Navigation_Home", resourceCulture);
            }
        }
        
        public static string Navigation_Next {
            get {
                return ResourceManager.GetString("Navigation_Next", resourceCulture);
            }
        }
        
        public static string SensorOption_AccelerationLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_AccelerationLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_AltitudeLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_AltitudeLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_AltitudeUnit {
            get {
                return ResourceManager.GetString("SensorOption_AltitudeUnit", resourceCulture);
            }
        }
        
        public static string SensorOption_ComponentColumn {
            get {
                return ResourceManager.GetString("SensorOption_ComponentColumn", resourceCulture);
            }
        }
        
        public static string SensorOption_DeviceColumn {
            get {
                return ResourceManager.GetString("SensorOption_DeviceColumn", resourceCulture);
            }
        }
        
        public static string SensorOption_GlevelLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_GlevelLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_GyroLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_GyroLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_IsAccelerationEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsAccelerationEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsGlevelEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsGlevelEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsGpsEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsGpsEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsGyroEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsGyroEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsMagnetCounterEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsMagnetCounterEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsMagnetSwitchEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsMagnetSwitchEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsPressureEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsPressureEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsRotationEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsRotationEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsSpeedEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsSpeedEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_IsTemperatureEnabled {
            get {
                return ResourceManager.GetString("SensorOption_IsTemperatureEnabled", resourceCulture);
            }
        }
        
        public static string SensorOption_LabelColumn {
            get {
                return ResourceManager.GetString("SensorOption_LabelColumn", resourceCulture);
            }
        }
        
        public static string SensorOption_LabelReset {
            get {
                return ResourceManager.GetString("SensorOption_LabelReset", resourceCulture);
            }
        }
        
        public static string SensorOption_MagnetCounterLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_MagnetCounterLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_MagnetSwitchLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_MagnetSwitchLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_PartsDisable {
            get {
                return ResourceManager.GetString("SensorOption_PartsDisable", resourceCulture);
            }
        }
        
        public static string SensorOption_PeakColorChange {
            get {
                return ResourceManager.GetString("SensorOption_PeakColorChange", resourceCulture);
            }
        }
        
        public static string SensorOption_PressureLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_PressureLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_RotationLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_RotationLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_RouteLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_RouteLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_SpeedLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_SpeedLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_SpeedUnit {
            get {
                return ResourceManager.GetString("SensorOption_SpeedUnit", resourceCulture);
            }
        }
        
        public static string SensorOption_TemperatureLabelDefault {
            get {
                return ResourceManager.GetString("SensorOption_TemperatureLabelDefault", resourceCulture);
            }
        }
        
        public static string SensorOption_ThresholdAuto {
            get {
                return ResourceManager.GetString("SensorOption_ThresholdAuto", resourceCulture);
            }
        }
        
        public static string SensorOption_Title {
            get {
                return ResourceManager.GetString("SensorOption_Title", resourceCulture);
            }
        }
        
        public static string SensorOption_UnitOption {
            get {
                return ResourceManager.GetString("SensorOption_UnitOption", resourceCulture);
            }
        }
        
        public static string SourceSelect_ContinuityError {
            get {
                return ResourceManager.GetString("SourceSelect_ContinuityError", resourceCulture);
            }
        }
        
        public static string SourceSelect_Duration {
            get {
                return ResourceManager.GetString("SourceSelect_Duration", resourceCulture);
            }
        }
        
        public static string SourceSelect_FileName {
            get {
                return ResourceManager.GetString("SourceSelect_FileName", resourceCulture);
            }
        }
        
        public static string SourceSelect_FrameSize {
            get {
                return ResourceManager.GetString("SourceSelect_FrameSize", resourceCulture);
            }
        }
        
        public static string SourceSelect_ItemDate {
            get {
                return ResourceManager.GetString("SourceSelect_ItemDate", resourceCulture);
            }
        }
        
        public static string SourceSelect_ItemDateUtc {
            get {
                return ResourceManager.GetString("SourceSelect_ItemDateUtc", resourceCulture);
            }
        }
        
        public static string SourceSelect_LoadProject {
            get {
                return ResourceManager.GetString("SourceSelect_LoadProject", resourceCulture);
            }
        }
        
        public static string SourceSelect_LoadProjectError {
            get {
                return ResourceManager.GetString("SourceSelect_LoadProjectError", resourceCulture);
            }
        }
        
        public static string SourceSelect_ProjectFileFilter {
            get {
                return ResourceManager.GetString("SourceSelect_ProjectFileFilter", resourceCulture);
            }
        }
        
        public static string SourceSelect_SelectFolder {
            get {
                return ResourceManager.GetString("SourceSelect_SelectFolder", resourceCulture);
            }
        }
        
        public static string SourceSelect_Title {
            get {
                return ResourceManager.GetString("SourceSelect_Title", resourceCulture);
            }
        }
        
        public static string ThemeCustom_Title {
            get {
                return ResourceManager.GetString("ThemeCustom_Title", resourceCulture);
            }
        }
        
        public static string ThemeSelect_Custom {
            get {
                return ResourceManager.GetString("ThemeSelect_Custom", resourceCulture);
            }
        }
        
        public static string ThemeSelect_Original {
            get {
                return ResourceManager.GetString("ThemeSelect_Original", resourceCulture);
            }
        }
        
        public static string ThemeSelect_Title {
            get {
                return ResourceManager.GetString("ThemeSelect_Title", resourceCulture);
            }
        }
        
        public static string Welcome_CreateMovie {
            get {
                return ResourceManager.GetString("Welcome_CreateMovie", resourceCulture);
            }
        }
        
        public static string Welcome_ImportSC1 {
            get {
                return ResourceManager.GetString("Welcome_ImportSC1", resourceCulture);
            }
        }
        
        public static string Welcome_ImportSC1ProgressMessage {
            get {
                return ResourceManager.GetString("Welcome_ImportSC1ProgressMessage", resourceCulture);
            }
        }
        
        public static string Welcome_ImportSC1ProgressTitle {
            get {
                return ResourceManager.GetString("Welcome_ImportSC1ProgressTitle", resourceCulture);
            }
        }
        
        public static string Welcome_ImportSS2 {
            get {
                return ResourceManager.GetString("Welcome_ImportSS2", resourceCulture);
            }
        }
        
        public static string Welcome_LaunchUtilityMessage {
            get {
                return ResourceManager.GetString("Welcome_LaunchUtilityMessage", resourceCulture);
            }
        }
        
        public static string Welcome_LaunchUtilityTitle {
            get {
                return ResourceManager.GetString("Welcome_LaunchUtilityTitle", resourceCulture);
            }
        }
        
        public static string Welcome_Title {
            get {
                return ResourceManager.GetString("Welcome_Title", resourceCulture);
            }
        }
    }
}
