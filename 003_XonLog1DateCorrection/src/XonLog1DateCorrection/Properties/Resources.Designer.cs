namespace Lanvalor.SS2_Win.DateCorrection.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Lanvalor.SS2_Win.DateCorrection.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string App_Title {
            get {
                return ResourceManager.GetString("App_Title", resourceCulture);
            }
        }

        public static string App_HelpLink {
            get {
                return ResourceManager.GetString("App_HelpLink", resourceCulture);
            }
        }

        public static string About_Title {
            get {
                return ResourceManager.GetString("About_Title", resourceCulture);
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

        public static string Button_Close {
            get {
                return ResourceManager.GetString("Button_Close", resourceCulture);
            }
        }

        public static string Button_Cancel {
            get {
                return ResourceManager.GetString("Button_Cancel", resourceCulture);
            }
        }

        public static string Button_Prev {
            get {
                return ResourceManager.GetString("Button_Prev", resourceCulture);
            }
        }

        public static string Button_Next {
            get {
                return ResourceManager.GetString("Button_Next", resourceCulture);
            }
        }

        public static string Button_Home {
            get {
                return ResourceManager.GetString("Button_Home", resourceCulture);
            }
        }

        public static string Button_Help {
            get {
                return ResourceManager.GetString("Button_Help", resourceCulture);
            }
        }

        public static string Button_About {
            get {
                return ResourceManager.GetString("Button_About", resourceCulture);
            }
        }

        public static string Button_OpenVideo {
            get {
                return ResourceManager.GetString("Button_OpenVideo", resourceCulture);
            }
        }

        public static string Button_Apply {
            get {
                return ResourceManager.GetString("Button_Apply", resourceCulture);
            }
        }

        public static string Button_Undo {
            get {
                return ResourceManager.GetString("Button_Undo", resourceCulture);
            }
        }

        public static string Menu_Video {
            get {
                return ResourceManager.GetString("Menu_Video", resourceCulture);
            }
        }

        public static string Menu_Log1NoDate {
            get {
                return ResourceManager.GetString("Menu_Log1NoDate", resourceCulture);
            }
        }

        public static string Menu_Log1 {
            get {
                return ResourceManager.GetString("Menu_Log1", resourceCulture);
            }
        }

        public static string Label_Video {
            get {
                return ResourceManager.GetString("Label_Video", resourceCulture);
            }
        }

        public static string Label_CreatedTime {
            get {
                return ResourceManager.GetString("Label_CreatedTime", resourceCulture);
            }
        }

        public static string Label_Utc {
            get {
                return ResourceManager.GetString("Label_Utc", resourceCulture);
            }
        }

        public static string Label_Absolute {
            get {
                return ResourceManager.GetString("Label_Absolute", resourceCulture);
            }
        }

        public static string Label_Relative {
            get {
                return ResourceManager.GetString("Label_Relative", resourceCulture);
            }
        }

        public static string Label_Days {
            get {
                return ResourceManager.GetString("Label_Days", resourceCulture);
            }
        }

        public static string Label_Advance {
            get {
                return ResourceManager.GetString("Label_Advance", resourceCulture);
            }
        }

        public static string Label_Back {
            get {
                return ResourceManager.GetString("Label_Back", resourceCulture);
            }
        }

        public static string Label_FromGps {
            get {
                return ResourceManager.GetString("Label_FromGps", resourceCulture);
            }
        }

        public static string Label_FromLog1 {
            get {
                return ResourceManager.GetString("Label_FromLog1", resourceCulture);
            }
        }

        public static string Label_Reset {
            get {
                return ResourceManager.GetString("Label_Reset", resourceCulture);
            }
        }

        public static string Label_AllFiles {
            get {
                return ResourceManager.GetString("Label_AllFiles", resourceCulture);
            }
        }

        public static string Label_SearchDate {
            get {
                return ResourceManager.GetString("Label_SearchDate", resourceCulture);
            }
        }

        public static string Label_FileName {
            get {
                return ResourceManager.GetString("Label_FileName", resourceCulture);
            }
        }

        public static string Label_StartTime {
            get {
                return ResourceManager.GetString("Label_StartTime", resourceCulture);
            }
        }

        public static string Label_Duration {
            get {
                return ResourceManager.GetString("Label_Duration", resourceCulture);
            }
        }

        public static string Label_Serial {
            get {
                return ResourceManager.GetString("Label_Serial", resourceCulture);
            }
        }

        public static string Message_Undoed {
            get {
                return ResourceManager.GetString("Message_Undoed", resourceCulture);
            }
        }

        public static string Message_ConfirmReplace {
            get {
                return ResourceManager.GetString("Message_ConfirmReplace", resourceCulture);
            }
        }

        public static string Gps_NoFile {
            get {
                return ResourceManager.GetString("Gps_NoFile", resourceCulture);
            }
        }

        public static string Gps_EmptyData {
            get {
                return ResourceManager.GetString("Gps_EmptyData", resourceCulture);
            }
        }

        public static string Gps_ReadError {
            get {
                return ResourceManager.GetString("Gps_ReadError", resourceCulture);
            }
        }
    }
}
