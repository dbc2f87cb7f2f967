namespace FirstFloor.XamlSpy.VisualStudio {
    /// <summary>
    /// The package's own messages (the shell has an internal class of the same name).
    /// </summary>
    internal static class Resources {
        public static string CanNotCreateWindow {
            get {
                return "Cannot create tool window";
            }
        }

        public static string ErrorLoading {
            get {
                return "Unable to save the license: {0}";
            }
        }

        public static string GeneralSettingsPage_SaveSettingsToStorage_ErrorSaving {
            get {
                return "Unable to save the settings: {0}";
            }
        }

        public static string SettingsChangedRestartService {
            get {
                return "The service settings have changed. Restart the XamlSpy service now?";
            }
        }

        public static string InvalidServicePortMessage {
            get {
                return "A port is a number from 1 to 65535";
            }
        }
    }
}
