namespace MaestroProducts {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the product pictures.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Images {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Images() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MaestroProducts.Images", typeof(Images).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap RC9001_Background {
            get {
                object obj = ResourceManager.GetObject("RC9001_Background", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_About {
            get {
                object obj = ResourceManager.GetObject("Selbebex_About", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorDown {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorDown", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorIdle {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorIdle", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorLeft {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorLeft", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorOk {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorOk", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorRight {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorRight", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Selbebex_CursorUp {
            get {
                object obj = ResourceManager.GetObject("Selbebex_CursorUp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap TSU9300_Background {
            get {
                object obj = ResourceManager.GetObject("TSU9300_Background", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap TSU9400_Background {
            get {
                object obj = ResourceManager.GetObject("TSU9400_Background", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap TSU9600_Background {
            get {
                object obj = ResourceManager.GetObject("TSU9600_Background", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap TSU9800_Background {
            get {
                object obj = ResourceManager.GetObject("TSU9800_Background", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_About {
            get {
                object obj = ResourceManager.GetObject("Zentevik_About", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorDown {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorDown", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorIdle {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorIdle", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorLeft {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorLeft", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorOk {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorOk", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorRight {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorRight", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_CursorUp {
            get {
                object obj = ResourceManager.GetObject("Zentevik_CursorUp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_RoundButton {
            get {
                object obj = ResourceManager.GetObject("Zentevik_RoundButton", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Zentevik_SquareButton {
            get {
                object obj = ResourceManager.GetObject("Zentevik_SquareButton", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon WiEx {
            get {
                object obj = ResourceManager.GetObject("WiEx", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon pep2 {
            get {
                object obj = ResourceManager.GetObject("pep2", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
    }
}
