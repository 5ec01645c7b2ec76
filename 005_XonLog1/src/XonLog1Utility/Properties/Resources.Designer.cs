namespace Lanvalor.SS2_Win.Utility.Properties {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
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
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lanvalor.SS2_Win.Utility.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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

        public static string aa {
            get {
                return ResourceManager.GetString("aa", resourceCulture);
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

        public static string Button_Close {
            get {
                return ResourceManager.GetString("Button_Close", resourceCulture);
            }
        }

        public static string Button_DeleteDeviceData {
            get {
                return ResourceManager.GetString("Button_DeleteDeviceData", resourceCulture);
            }
        }

        public static string Button_ReadData {
            get {
                return ResourceManager.GetString("Button_ReadData", resourceCulture);
            }
        }

        public static string Button_ScanDevice {
            get {
                return ResourceManager.GetString("Button_ScanDevice", resourceCulture);
            }
        }

        public static string Button_SensorOption {
            get {
                return ResourceManager.GetString("Button_SensorOption", resourceCulture);
            }
        }

        public static string Button_SetDeviceTime {
            get {
                return ResourceManager.GetString("Button_SetDeviceTime", resourceCulture);
            }
        }

        public static string Commend_Error_NotConnect {
            get {
                return ResourceManager.GetString("Commend_Error_NotConnect", resourceCulture);
            }
        }

        public static string DeleteData_Confirm {
            get {
                return ResourceManager.GetString("DeleteData_Confirm", resourceCulture);
            }
        }

        public static string DeleteData_Done {
            get {
                return ResourceManager.GetString("DeleteData_Done", resourceCulture);
            }
        }

        public static string Dialog_Cancel {
            get {
                return ResourceManager.GetString("Dialog_Cancel", resourceCulture);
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

        public static string Dialog_OpenFolder {
            get {
                return ResourceManager.GetString("Dialog_OpenFolder", resourceCulture);
            }
        }

        public static string Dialog_Yes {
            get {
                return ResourceManager.GetString("Dialog_Yes", resourceCulture);
            }
        }

        public static string MagnetEnable_OFF {
            get {
                return ResourceManager.GetString("MagnetEnable_OFF", resourceCulture);
            }
        }

        public static string MagnetEnable_ON {
            get {
                return ResourceManager.GetString("MagnetEnable_ON", resourceCulture);
            }
        }

        public static string MagnetEnable_Title {
            get {
                return ResourceManager.GetString("MagnetEnable_Title", resourceCulture);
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

        public static string ReadData_Done {
            get {
                return ResourceManager.GetString("ReadData_Done", resourceCulture);
            }
        }

        public static string ReadData_Done_Already {
            get {
                return ResourceManager.GetString("ReadData_Done_Already", resourceCulture);
            }
        }

        public static string ReadData_Done_IncludeNoTime {
            get {
                return ResourceManager.GetString("ReadData_Done_IncludeNoTime", resourceCulture);
            }
        }

        public static string ReadData_Done_NoTime {
            get {
                return ResourceManager.GetString("ReadData_Done_NoTime", resourceCulture);
            }
        }

        public static string ReadData_Error_NotSetTimeData {
            get {
                return ResourceManager.GetString("ReadData_Error_NotSetTimeData", resourceCulture);
            }
        }

        public static string ReadData_NoData {
            get {
                return ResourceManager.GetString("ReadData_NoData", resourceCulture);
            }
        }

        public static string ReadData_Reading {
            get {
                return ResourceManager.GetString("ReadData_Reading", resourceCulture);
            }
        }

        public static string SamplingRate_High {
            get {
                return ResourceManager.GetString("SamplingRate_High", resourceCulture);
            }
        }

        public static string SamplingRate_Low {
            get {
                return ResourceManager.GetString("SamplingRate_Low", resourceCulture);
            }
        }

        public static string SamplingRate_Title {
            get {
                return ResourceManager.GetString("SamplingRate_Title", resourceCulture);
            }
        }

        public static string ScanDevice_Error_NoDevice {
            get {
                return ResourceManager.GetString("ScanDevice_Error_NoDevice", resourceCulture);
            }
        }

        public static string ScanDevice_Found {
            get {
                return ResourceManager.GetString("ScanDevice_Found", resourceCulture);
            }
        }

        public static string ScanDevice_NotFound {
            get {
                return ResourceManager.GetString("ScanDevice_NotFound", resourceCulture);
            }
        }

        public static string SensorOption_Title {
            get {
                return ResourceManager.GetString("SensorOption_Title", resourceCulture);
            }
        }

        public static string SetSamplingRate_Done {
            get {
                return ResourceManager.GetString("SetSamplingRate_Done", resourceCulture);
            }
        }

        public static string Setthing_Title {
            get {
                return ResourceManager.GetString("Setthing_Title", resourceCulture);
            }
        }

        public static string SetTime_Done {
            get {
                return ResourceManager.GetString("SetTime_Done", resourceCulture);
            }
        }

        public static string SettingDialog_DataFolder {
            get {
                return ResourceManager.GetString("SettingDialog_DataFolder", resourceCulture);
            }
        }

        public static string String1Top_Message_ConneTop_Message_Connect1 {
            get {
                return ResourceManager.GetString("String1Top_Message_ConneTop_Message_Connect1", resourceCulture);
            }
        }

        public static string Top_Message_Connect1 {
            get {
                return ResourceManager.GetString("Top_Message_Connect1", resourceCulture);
            }
        }

        public static string Top_Message_UInconnect2 {
            get {
                return ResourceManager.GetString("Top_Message_UInconnect2", resourceCulture);
            }
        }

        public static string Top_Message_Unconnect1 {
            get {
                return ResourceManager.GetString("Top_Message_Unconnect1", resourceCulture);
            }
        }
    }
}
