/*
 * Adds properties to the Resources class that look up texts through MainWindow.res_man under this
 * class's resourceCulture, not through the class's own resource. Each getter runs the lookup every
 * time it is read, so a change of culture shows on the next read. Each key passed to GetString is
 * the property's own name. So when MachineTab uses nameof on one of these properties, the name it
 * gets and the key that is looked up are the same.
 */
namespace UI.Properties {
    
    /// <summary>
    /// The keys that MachineTab names (with nameof) for LocalizationService; their texts are in languages.resx,
    /// so these read that resource.
    /// </summary>
    public partial class Resources {
        
        /// <summary>
        /// The key is the property's name, so renaming the property means renaming the entry in
        /// languages.resx too.
        /// </summary>
        public static string Dialog_Title_Warning {
            get {
                return MainWindow.res_man.GetString("Dialog_Title_Warning", resourceCulture);
            }
        }
        
        public static string Error_InvalidFileName {
            get {
                return MainWindow.res_man.GetString("Error_InvalidFileName", resourceCulture);
            }
        }
        
        public static string Message_ConfirmDelete {
            get {
                return MainWindow.res_man.GetString("Message_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string Message_ForgotToSave {
            get {
                return MainWindow.res_man.GetString("Message_ForgotToSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two license messages share the title read from Title_MissingLicense.
        /// </summary>
        public static string Message_MissingLicense_MaxReached {
            get {
                return MainWindow.res_man.GetString("Message_MissingLicense_MaxReached", resourceCulture);
            }
        }
        
        public static string Message_MissingLicense_NoAccess {
            get {
                return MainWindow.res_man.GetString("Message_MissingLicense_NoAccess", resourceCulture);
            }
        }
        
        public static string Message_NoMachineSelected {
            get {
                return MainWindow.res_man.GetString("Message_NoMachineSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Pairs with Error_InvalidFileName as the title of the same dialog.
        /// </summary>
        public static string Title_BadFileName {
            get {
                return MainWindow.res_man.GetString("Title_BadFileName", resourceCulture);
            }
        }
        
        public static string Title_Delete {
            get {
                return MainWindow.res_man.GetString("Title_Delete", resourceCulture);
            }
        }
        
        public static string Title_ForgotToSave {
            get {
                return MainWindow.res_man.GetString("Title_ForgotToSave", resourceCulture);
            }
        }
        
        public static string Title_MissingLicense {
            get {
                return MainWindow.res_man.GetString("Title_MissingLicense", resourceCulture);
            }
        }
        
    }
}
