namespace Lanvalor.SS2_Win.Sensor.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Lanvalor.SS2_Win.Sensor.Properties.Resources", typeof(Resources).Assembly);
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

        public static string LoadGpsData_Success {
            get {
                return ResourceManager.GetString("LoadGpsData_Success", resourceCulture);
            }
        }

        public static string LoadGpsData_Exception {
            get {
                return ResourceManager.GetString("LoadGpsData_Exception", resourceCulture);
            }
        }

        public static string LoadGpsData_NoFiles {
            get {
                return ResourceManager.GetString("LoadGpsData_NoFiles", resourceCulture);
            }
        }

        public static string LoadGpsData_EmptyData {
            get {
                return ResourceManager.GetString("LoadGpsData_EmptyData", resourceCulture);
            }
        }

        public static string LoadGpsData_MightNotFirst {
            get {
                return ResourceManager.GetString("LoadGpsData_MightNotFirst", resourceCulture);
            }
        }

        public static string SensorData_Ok {
            get {
                return ResourceManager.GetString("SensorData_Ok", resourceCulture);
            }
        }

        public static string SensorData_OmitDeviceToGps {
            get {
                return ResourceManager.GetString("SensorData_OmitDeviceToGps", resourceCulture);
            }
        }

        public static string SensorData_ErrorNoFolder {
            get {
                return ResourceManager.GetString("SensorData_ErrorNoFolder", resourceCulture);
            }
        }

        public static string SensorData_ErrorFileRead {
            get {
                return ResourceManager.GetString("SensorData_ErrorFileRead", resourceCulture);
            }
        }

        public static string SensorData_ErrorSamplingRate {
            get {
                return ResourceManager.GetString("SensorData_ErrorSamplingRate", resourceCulture);
            }
        }

        public static string SensorData_ErrorOthers {
            get {
                return ResourceManager.GetString("SensorData_ErrorOthers", resourceCulture);
            }
        }
    }
}
