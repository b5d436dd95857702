namespace Milabex.WPF.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal language() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Milabex.WPF.Resources.language", typeof(language).Assembly);
                    resourceMan = temp;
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
        
        public static string All_windows {
            get {
                return ResourceManager.GetString("All_windows", resourceCulture);
            }
        }
        public static string ZENRITIX_Reporting {
            get {
                return ResourceManager.GetString("ZENRITIX_Reporting", resourceCulture);
            }
        }
        public static string FILE_EXIT_menu {
            get {
                return ResourceManager.GetString("FILE_EXIT_menu", resourceCulture);
            }
        }
        public static string FILE_menu {
            get {
                return ResourceManager.GetString("FILE_menu", resourceCulture);
            }
        }
        public static string FILE_NEW_menu {
            get {
                return ResourceManager.GetString("FILE_NEW_menu", resourceCulture);
            }
        }
        public static string FILE_OPEN_menu {
            get {
                return ResourceManager.GetString("FILE_OPEN_menu", resourceCulture);
            }
        }
        public static string HELP_menu {
            get {
                return ResourceManager.GetString("HELP_menu", resourceCulture);
            }
        }
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        public static string TOOLS_menu {
            get {
                return ResourceManager.GetString("TOOLS_menu", resourceCulture);
            }
        }
        public static string VIEW_menu {
            get {
                return ResourceManager.GetString("VIEW_menu", resourceCulture);
            }
        }
        public static string WINDOW_menu {
            get {
                return ResourceManager.GetString("WINDOW_menu", resourceCulture);
            }
        }
    }
}
