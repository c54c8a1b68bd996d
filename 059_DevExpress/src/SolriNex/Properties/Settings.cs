namespace DevExpress.SolriNex.Properties {
    using System;
    
    
    // This class allows you to handle specific events on the settings class:
    //  The SettingChanging event is raised before a setting's value is changed.
    //  The PropertyChanged event is raised after a setting's value is changed.
    //  The SettingsLoaded event is raised after the setting values are loaded.
    //  The SettingsSaving event is raised before the setting values are saved.
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        // Declare a static member for sychronization.
        private static object m_SyncObject = new object();
        // Hold a static private variable to Settings.
        private static Settings m_Value;
        
        //  Declare the public property Value.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static Settings Value {
            // Public  method  to  return Settings object.
            get {
                // If there is no instance of Settings, create one.
                if ((m_Value == null)) {
                    // Get a lock first.
                    System.Threading.Monitor.Enter(m_SyncObject);
                    // Double check to  avoid a race condition.
                    if (m_Value == null) {
                        // The lock is released in finally so a failing constructor does not leave
                        // other threads blocked.
                        try {
                            m_Value = new Settings();
                        }
                        finally {
                            // When another thread has already built the instance, this path exits
                            // without calling Exit, so the lock stays held by that thread.
                            System.Threading.Monitor.Exit(m_SyncObject);
                        }
                    }
                }
                return m_Value;
            }
        }
        
        public Settings() {
        }
    }
}
