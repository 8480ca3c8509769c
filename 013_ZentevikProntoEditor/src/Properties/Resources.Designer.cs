namespace Zentevik.Pronto.Editor.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zentevik.Pronto.Editor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream Error_Mono {
            get {
                return ResourceManager.GetStream("Error_Mono", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap ReusableMacro {
            get {
                object obj = ResourceManager.GetObject("ReusableMacro", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ReusableMacroCategory {
            get {
                object obj = ResourceManager.GetObject("ReusableMacroCategory", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream Success_Mono {
            get {
                return ResourceManager.GetStream("Success_Mono", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap actionIconChannelLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconChannelLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconFunctionLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconFunctionLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconJumpLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconJumpLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconMacroLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconMacroLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconNullLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconNullLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconProntoScriptLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconProntoScriptLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap actionIconWarningLarge {
            get {
                object obj = ResourceManager.GetObject("actionIconWarningLarge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityEscient {
            get {
                object obj = ResourceManager.GetObject("activityEscient", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityHome {
            get {
                object obj = ResourceManager.GetObject("activityHome", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityHomeScaled {
            get {
                object obj = ResourceManager.GetObject("activityHomeScaled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityImerge {
            get {
                object obj = ResourceManager.GetObject("activityImerge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityLutron {
            get {
                object obj = ResourceManager.GetObject("activityLutron", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityMediaCenter {
            get {
                object obj = ResourceManager.GetObject("activityMediaCenter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityNormal {
            get {
                object obj = ResourceManager.GetObject("activityNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activityNormalScaled {
            get {
                object obj = ResourceManager.GetObject("activityNormalScaled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activitySpecial {
            get {
                object obj = ResourceManager.GetObject("activitySpecial", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activitySystem {
            get {
                object obj = ResourceManager.GetObject("activitySystem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap activitySystemScaled {
            get {
                object obj = ResourceManager.GetObject("activitySystemScaled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignBottom {
            get {
                object obj = ResourceManager.GetObject("alignBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignCenter {
            get {
                object obj = ResourceManager.GetObject("alignCenter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignLeft {
            get {
                object obj = ResourceManager.GetObject("alignLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignMiddle {
            get {
                object obj = ResourceManager.GetObject("alignMiddle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignRight {
            get {
                object obj = ResourceManager.GetObject("alignRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap alignTop {
            get {
                object obj = ResourceManager.GetObject("alignTop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap blank {
            get {
                object obj = ResourceManager.GetObject("blank", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bringForward {
            get {
                object obj = ResourceManager.GetObject("bringForward", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bringToFront {
            get {
                object obj = ResourceManager.GetObject("bringToFront", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap button {
            get {
                object obj = ResourceManager.GetObject("button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap centerHorizontal {
            get {
                object obj = ResourceManager.GetObject("centerHorizontal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap centerVertical {
            get {
                object obj = ResourceManager.GetObject("centerVertical", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap checkbox {
            get {
                object obj = ResourceManager.GetObject("checkbox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap conflictBottomToTop {
            get {
                object obj = ResourceManager.GetObject("conflictBottomToTop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap conflictTopToBottom {
            get {
                object obj = ResourceManager.GetObject("conflictTopToBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap database {
            get {
                object obj = ResourceManager.GetObject("database", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap databaseFactory {
            get {
                object obj = ResourceManager.GetObject("databaseFactory", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap databaseMyDb {
            get {
                object obj = ResourceManager.GetObject("databaseMyDb", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap databaseOther {
            get {
                object obj = ResourceManager.GetObject("databaseOther", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap decreaseHorizontalSpacing {
            get {
                object obj = ResourceManager.GetObject("decreaseHorizontalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap decreaseVerticalSpacing {
            get {
                object obj = ResourceManager.GetObject("decreaseVerticalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap device {
            get {
                object obj = ResourceManager.GetObject("device", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap deviceAdd {
            get {
                object obj = ResourceManager.GetObject("deviceAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap deviceRemove {
            get {
                object obj = ResourceManager.GetObject("deviceRemove", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap deviceReplace {
            get {
                object obj = ResourceManager.GetObject("deviceReplace", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap deviceSynchronize {
            get {
                object obj = ResourceManager.GetObject("deviceSynchronize", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap distributeHorizontal {
            get {
                object obj = ResourceManager.GetObject("distributeHorizontal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap distributeVertical {
            get {
                object obj = ResourceManager.GetObject("distributeVertical", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap down {
            get {
                object obj = ResourceManager.GetObject("down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editCopy {
            get {
                object obj = ResourceManager.GetObject("editCopy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editCut {
            get {
                object obj = ResourceManager.GetObject("editCut", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editDelete {
            get {
                object obj = ResourceManager.GetObject("editDelete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editPaste {
            get {
                object obj = ResourceManager.GetObject("editPaste", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editRedo {
            get {
                object obj = ResourceManager.GetObject("editRedo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap editUndo {
            get {
                object obj = ResourceManager.GetObject("editUndo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap extender {
            get {
                object obj = ResourceManager.GetObject("extender", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap extenderDiscovery {
            get {
                object obj = ResourceManager.GetObject("extenderDiscovery", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileDownload {
            get {
                object obj = ResourceManager.GetObject("fileDownload", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileExportProject {
            get {
                object obj = ResourceManager.GetObject("fileExportProject", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileImportProject {
            get {
                object obj = ResourceManager.GetObject("fileImportProject", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileNew {
            get {
                object obj = ResourceManager.GetObject("fileNew", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileOpen {
            get {
                object obj = ResourceManager.GetObject("fileOpen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fileSave {
            get {
                object obj = ResourceManager.GetObject("fileSave", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap fillColor {
            get {
                object obj = ResourceManager.GetObject("fillColor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey {
            get {
                object obj = ResourceManager.GetObject("firmKey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey1 {
            get {
                object obj = ResourceManager.GetObject("firmKey1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey2 {
            get {
                object obj = ResourceManager.GetObject("firmKey2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey3 {
            get {
                object obj = ResourceManager.GetObject("firmKey3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey4 {
            get {
                object obj = ResourceManager.GetObject("firmKey4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKey5 {
            get {
                object obj = ResourceManager.GetObject("firmKey5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKeyDelete {
            get {
                object obj = ResourceManager.GetObject("firmKeyDelete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap firmKeys {
            get {
                object obj = ResourceManager.GetObject("firmKeys", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap functionGeneralDelay {
            get {
                object obj = ResourceManager.GetObject("functionGeneralDelay", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap functionIR {
            get {
                object obj = ResourceManager.GetObject("functionIR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap functionPowerOnDelay {
            get {
                object obj = ResourceManager.GetObject("functionPowerOnDelay", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap functionRS {
            get {
                object obj = ResourceManager.GetObject("functionRS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap gallery {
            get {
                object obj = ResourceManager.GetObject("gallery", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap galleryDefaultPreview {
            get {
                object obj = ResourceManager.GetObject("galleryDefaultPreview", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap group {
            get {
                object obj = ResourceManager.GetObject("group", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap help {
            get {
                object obj = ResourceManager.GetObject("help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap increaseHorizontalSpacing {
            get {
                object obj = ResourceManager.GetObject("increaseHorizontalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap increaseVerticalSpacing {
            get {
                object obj = ResourceManager.GetObject("increaseVerticalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap layout {
            get {
                object obj = ResourceManager.GetObject("layout", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mail {
            get {
                object obj = ResourceManager.GetObject("mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap masterProject {
            get {
                object obj = ResourceManager.GetObject("masterProject", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap newProject {
            get {
                object obj = ResourceManager.GetObject("newProject", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap overlayPage {
            get {
                object obj = ResourceManager.GetObject("overlayPage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap page {
            get {
                object obj = ResourceManager.GetObject("page", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageHidden {
            get {
                object obj = ResourceManager.GetObject("pageHidden", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageHiddenLocked {
            get {
                object obj = ResourceManager.GetObject("pageHiddenLocked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageHome {
            get {
                object obj = ResourceManager.GetObject("pageHome", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageHomeLocked {
            get {
                object obj = ResourceManager.GetObject("pageHomeLocked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageLocked {
            get {
                object obj = ResourceManager.GetObject("pageLocked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pageSystem {
            get {
                object obj = ResourceManager.GetObject("pageSystem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap panel {
            get {
                object obj = ResourceManager.GetObject("panel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap project {
            get {
                object obj = ResourceManager.GetObject("project", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap projectTSU9300 {
            get {
                object obj = ResourceManager.GetObject("projectTSU9300", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap projectTSU9400 {
            get {
                object obj = ResourceManager.GetObject("projectTSU9400", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap projectTSU9600 {
            get {
                object obj = ResourceManager.GetObject("projectTSU9600", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap projectTSU9800 {
            get {
                object obj = ResourceManager.GetObject("projectTSU9800", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap projectTSW9500 {
            get {
                object obj = ResourceManager.GetObject("projectTSW9500", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptLibraryGreyIcon {
            get {
                object obj = ResourceManager.GetObject("prontoScriptLibraryGreyIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptLibraryIcon {
            get {
                object obj = ResourceManager.GetObject("prontoScriptLibraryIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptLibraryThumbnail {
            get {
                object obj = ResourceManager.GetObject("prontoScriptLibraryThumbnail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptProtectedLibraryGreyIcon {
            get {
                object obj = ResourceManager.GetObject("prontoScriptProtectedLibraryGreyIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptProtectedLibraryIcon {
            get {
                object obj = ResourceManager.GetObject("prontoScriptProtectedLibraryIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap prontoScriptProtectedLibraryThumbnail {
            get {
                object obj = ResourceManager.GetObject("prontoScriptProtectedLibraryThumbnail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap quickStartWizard {
            get {
                object obj = ResourceManager.GetObject("quickStartWizard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap removeHorizontalSpacing {
            get {
                object obj = ResourceManager.GetObject("removeHorizontalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap removeVerticalSpacing {
            get {
                object obj = ResourceManager.GetObject("removeVerticalSpacing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap sendBackward {
            get {
                object obj = ResourceManager.GetObject("sendBackward", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap sendToBack {
            get {
                object obj = ResourceManager.GetObject("sendToBack", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap settings {
            get {
                object obj = ResourceManager.GetObject("settings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap simulate {
            get {
                object obj = ResourceManager.GetObject("simulate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemItem {
            get {
                object obj = ResourceManager.GetObject("systemItem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemProperties {
            get {
                object obj = ResourceManager.GetObject("systemProperties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemActivityLabel {
            get {
                object obj = ResourceManager.GetObject("systemitemActivityLabel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemBattery {
            get {
                object obj = ResourceManager.GetObject("systemitemBattery", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemDate {
            get {
                object obj = ResourceManager.GetObject("systemitemDate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemPageLabel {
            get {
                object obj = ResourceManager.GetObject("systemitemPageLabel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemSending {
            get {
                object obj = ResourceManager.GetObject("systemitemSending", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemTime {
            get {
                object obj = ResourceManager.GetObject("systemitemTime", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemUsb {
            get {
                object obj = ResourceManager.GetObject("systemitemUsb", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap systemitemWifi {
            get {
                object obj = ResourceManager.GetObject("systemitemWifi", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap textField {
            get {
                object obj = ResourceManager.GetObject("textField", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap toggleGridOff {
            get {
                object obj = ResourceManager.GetObject("toggleGridOff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap toggleGridOn {
            get {
                object obj = ResourceManager.GetObject("toggleGridOn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap toggleSnapToGridOff {
            get {
                object obj = ResourceManager.GetObject("toggleSnapToGridOff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap toggleSnapToGridOn {
            get {
                object obj = ResourceManager.GetObject("toggleSnapToGridOn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap toggleViewMode {
            get {
                object obj = ResourceManager.GetObject("toggleViewMode", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ungroup {
            get {
                object obj = ResourceManager.GetObject("ungroup", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap up {
            get {
                object obj = ResourceManager.GetObject("up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap viewOptions {
            get {
                object obj = ResourceManager.GetObject("viewOptions", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap viewoptionActionIcons {
            get {
                object obj = ResourceManager.GetObject("viewoptionActionIcons", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap viewoptionGuide {
            get {
                object obj = ResourceManager.GetObject("viewoptionGuide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap viewoptionRuler {
            get {
                object obj = ResourceManager.GetObject("viewoptionRuler", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warning {
            get {
                object obj = ResourceManager.GetObject("warning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityEscient {
            get {
                object obj = ResourceManager.GetObject("warningActivityEscient", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityHome {
            get {
                object obj = ResourceManager.GetObject("warningActivityHome", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityImerge {
            get {
                object obj = ResourceManager.GetObject("warningActivityImerge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityLutron {
            get {
                object obj = ResourceManager.GetObject("warningActivityLutron", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityMediaCenter {
            get {
                object obj = ResourceManager.GetObject("warningActivityMediaCenter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivityNormal {
            get {
                object obj = ResourceManager.GetObject("warningActivityNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap warningActivitySystem {
            get {
                object obj = ResourceManager.GetObject("warningActivitySystem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
