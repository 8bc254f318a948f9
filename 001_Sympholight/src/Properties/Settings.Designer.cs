//------------------------------------------------------------------------------
// The user settings of the authoring tool (the generated settings class): each property is a
// user-scoped setting with its default value; Save writes the user's values to user.config.
//------------------------------------------------------------------------------

namespace Sympholight.Properties {


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Upgraded {
            get {
                return ((bool)(this["Upgraded"]));
            }
            set {
                this["Upgraded"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SavedLayout {
            get {
                return ((string)(this["SavedLayout"]));
            }
            set {
                this["SavedLayout"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LogOutputDirectory {
            get {
                return ((string)(this["LogOutputDirectory"]));
            }
            set {
                this["LogOutputDirectory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastLoadedOrSavedProject {
            get {
                return ((string)(this["LastLoadedOrSavedProject"]));
            }
            set {
                this["LastLoadedOrSavedProject"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProjectFilesLocation {
            get {
                return ((string)(this["ProjectFilesLocation"]));
            }
            set {
                this["ProjectFilesLocation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WhatsNewShown {
            get {
                return ((string)(this["WhatsNewShown"]));
            }
            set {
                this["WhatsNewShown"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Language {
            get {
                return ((int)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MuteOutputDuringInactivity")]
        public string MuteDisplayMode {
            get {
                return ((string)(this["MuteDisplayMode"]));
            }
            set {
                this["MuteDisplayMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StartUpTab {
            get {
                return ((int)(this["StartUpTab"]));
            }
            set {
                this["StartUpTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AskToSaveChanges {
            get {
                return ((bool)(this["AskToSaveChanges"]));
            }
            set {
                this["AskToSaveChanges"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Content_AskToSaveChanges {
            get {
                return ((bool)(this["Content_AskToSaveChanges"]));
            }
            set {
                this["Content_AskToSaveChanges"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection LruList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["LruList"]));
            }
            set {
                this["LruList"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int LruListSize {
            get {
                return ((int)(this["LruListSize"]));
            }
            set {
                this["LruListSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Maximized")]
        public global::System.Windows.WindowState MainWindowState {
            get {
                return ((global::System.Windows.WindowState)(this["MainWindowState"]));
            }
            set {
                this["MainWindowState"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public global::System.Windows.Point MainWindowLocation {
            get {
                return ((global::System.Windows.Point)(this["MainWindowLocation"]));
            }
            set {
                this["MainWindowLocation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1280,800")]
        public global::System.Windows.Size MainWindowSize {
            get {
                return ((global::System.Windows.Size)(this["MainWindowSize"]));
            }
            set {
                this["MainWindowSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("CenterOwner")]
        public global::System.Windows.WindowStartupLocation MessageBoxStartupLocation {
            get {
                return ((global::System.Windows.WindowStartupLocation)(this["MessageBoxStartupLocation"]));
            }
            set {
                this["MessageBoxStartupLocation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MessageBoxShowInTaskbar {
            get {
                return ((bool)(this["MessageBoxShowInTaskbar"]));
            }
            set {
                this["MessageBoxShowInTaskbar"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MessageBoxShowActivated {
            get {
                return ((bool)(this["MessageBoxShowActivated"]));
            }
            set {
                this["MessageBoxShowActivated"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:00")]
        public global::System.TimeSpan DefaultFadeTimesForEffects {
            get {
                return ((global::System.TimeSpan)(this["DefaultFadeTimesForEffects"]));
            }
            set {
                this["DefaultFadeTimesForEffects"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:00")]
        public global::System.TimeSpan DefaultFadeTimesForMedia {
            get {
                return ((global::System.TimeSpan)(this["DefaultFadeTimesForMedia"]));
            }
            set {
                this["DefaultFadeTimesForMedia"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AreThumbnailsEnabled {
            get {
                return ((bool)(this["AreThumbnailsEnabled"]));
            }
            set {
                this["AreThumbnailsEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double GammaPresetRed {
            get {
                return ((double)(this["GammaPresetRed"]));
            }
            set {
                this["GammaPresetRed"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double GammaPresetGreen {
            get {
                return ((double)(this["GammaPresetGreen"]));
            }
            set {
                this["GammaPresetGreen"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double GammaPresetBlue {
            get {
                return ((double)(this["GammaPresetBlue"]));
            }
            set {
                this["GammaPresetBlue"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Timeline_HideForeignTracks {
            get {
                return ((bool)(this["Timeline_HideForeignTracks"]));
            }
            set {
                this["Timeline_HideForeignTracks"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public double Timeline_DefaultTrackHeight {
            get {
                return ((double)(this["Timeline_DefaultTrackHeight"]));
            }
            set {
                this["Timeline_DefaultTrackHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoDisableTrackCursor {
            get {
                return ((bool)(this["AutoDisableTrackCursor"]));
            }
            set {
                this["AutoDisableTrackCursor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("864000000000")]
        public long MaxShowLength {
            get {
                return ((long)(this["MaxShowLength"]));
            }
            set {
                this["MaxShowLength"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public long SnapThreshold {
            get {
                return ((long)(this["SnapThreshold"]));
            }
            set {
                this["SnapThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long StartMarkerPosition {
            get {
                return ((long)(this["StartMarkerPosition"]));
            }
            set {
                this["StartMarkerPosition"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public double MinimumScale {
            get {
                return ((double)(this["MinimumScale"]));
            }
            set {
                this["MinimumScale"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600000000")]
        public double MaximumScale {
            get {
                return ((double)(this["MaximumScale"]));
            }
            set {
                this["MaximumScale"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double MinEffectLength {
            get {
                return ((double)(this["MinEffectLength"]));
            }
            set {
                this["MinEffectLength"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_createTrackForGroupMenuItem")]
        public string CreateTrackForGroupMenuItem {
            get {
                return ((string)(this["CreateTrackForGroupMenuItem"]));
            }
            set {
                this["CreateTrackForGroupMenuItem"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_changeInterpolationMenuItem")]
        public string ChangeInterpolationMenuItem {
            get {
                return ((string)(this["ChangeInterpolationMenuItem"]));
            }
            set {
                this["ChangeInterpolationMenuItem"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int GridWidth {
            get {
                return ((int)(this["GridWidth"]));
            }
            set {
                this["GridWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int GridHeight {
            get {
                return ((int)(this["GridHeight"]));
            }
            set {
                this["GridHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SnapToGrid {
            get {
                return ((bool)(this["SnapToGrid"]));
            }
            set {
                this["SnapToGrid"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowGrid {
            get {
                return ((bool)(this["ShowGrid"]));
            }
            set {
                this["ShowGrid"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20000")]
        public int GridSizeX {
            get {
                return ((int)(this["GridSizeX"]));
            }
            set {
                this["GridSizeX"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20000")]
        public int GridSizeY {
            get {
                return ((int)(this["GridSizeY"]));
            }
            set {
                this["GridSizeY"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GridSizeZ {
            get {
                return ((int)(this["GridSizeZ"]));
            }
            set {
                this["GridSizeZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int GridCellSizeX {
            get {
                return ((int)(this["GridCellSizeX"]));
            }
            set {
                this["GridCellSizeX"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int GridCellSizeY {
            get {
                return ((int)(this["GridCellSizeY"]));
            }
            set {
                this["GridCellSizeY"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int GridCellSizeZ {
            get {
                return ((int)(this["GridCellSizeZ"]));
            }
            set {
                this["GridCellSizeZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GridPositionX {
            get {
                return ((int)(this["GridPositionX"]));
            }
            set {
                this["GridPositionX"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GridPositionY {
            get {
                return ((int)(this["GridPositionY"]));
            }
            set {
                this["GridPositionY"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GridPositionZ {
            get {
                return ((int)(this["GridPositionZ"]));
            }
            set {
                this["GridPositionZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("64, 64, 64")]
        public global::System.Drawing.Color GridColorSmall {
            get {
                return ((global::System.Drawing.Color)(this["GridColorSmall"]));
            }
            set {
                this["GridColorSmall"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("96, 96, 96")]
        public global::System.Drawing.Color GridColorLarge {
            get {
                return ((global::System.Drawing.Color)(this["GridColorLarge"]));
            }
            set {
                this["GridColorLarge"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32, 32, 32")]
        public global::System.Drawing.Color GridColorBackground {
            get {
                return ((global::System.Drawing.Color)(this["GridColorBackground"]));
            }
            set {
                this["GridColorBackground"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Vsync {
            get {
                return ((bool)(this["Vsync"]));
            }
            set {
                this["Vsync"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int FpsDivider {
            get {
                return ((int)(this["FpsDivider"]));
            }
            set {
                this["FpsDivider"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SmoothLed {
            get {
                return ((bool)(this["SmoothLed"]));
            }
            set {
                this["SmoothLed"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ElementBorders {
            get {
                return ((bool)(this["ElementBorders"]));
            }
            set {
                this["ElementBorders"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DrawMatrixOffsetRectangles {
            get {
                return ((bool)(this["DrawMatrixOffsetRectangles"]));
            }
            set {
                this["DrawMatrixOffsetRectangles"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ColorEffectRectStayVisible {
            get {
                return ((bool)(this["ColorEffectRectStayVisible"]));
            }
            set {
                this["ColorEffectRectStayVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public global::Sympholight.Interfaces.Wave3D.Config.GroupEffectRectangleState GroupEffectRectVisibility {
            get {
                return ((global::Sympholight.Interfaces.Wave3D.Config.GroupEffectRectangleState)(this["GroupEffectRectVisibility"]));
            }
            set {
                this["GroupEffectRectVisibility"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ControlLayout {
            get {
                return ((string)(this["ControlLayout"]));
            }
            set {
                this["ControlLayout"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FrameQueueBuffering {
            get {
                return ((bool)(this["FrameQueueBuffering"]));
            }
            set {
                this["FrameQueueBuffering"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EditorTabDocking {
            get {
                return ((bool)(this["EditorTabDocking"]));
            }
            set {
                this["EditorTabDocking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SketchEditorTabDocking {
            get {
                return ((bool)(this["SketchEditorTabDocking"]));
            }
            set {
                this["SketchEditorTabDocking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ContentTabDocking {
            get {
                return ((bool)(this["ContentTabDocking"]));
            }
            set {
                this["ContentTabDocking"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WireEditorTabLayoutManager {
            get {
                return ((int)(this["WireEditorTabLayoutManager"]));
            }
            set {
                this["WireEditorTabLayoutManager"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SketchEditorTabLayoutManager {
            get {
                return ((int)(this["SketchEditorTabLayoutManager"]));
            }
            set {
                this["SketchEditorTabLayoutManager"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ContentTabLayoutManager {
            get {
                return ((int)(this["ContentTabLayoutManager"]));
            }
            set {
                this["ContentTabLayoutManager"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool WorkflowEditorDockSiteLayoutManager {
            get {
                return ((bool)(this["WorkflowEditorDockSiteLayoutManager"]));
            }
            set {
                this["WorkflowEditorDockSiteLayoutManager"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SessionScriptingEditorDockSiteLayoutManager {
            get {
                return ((bool)(this["SessionScriptingEditorDockSiteLayoutManager"]));
            }
            set {
                this["SessionScriptingEditorDockSiteLayoutManager"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GuiEditorDockSiteLayoutManager {
            get {
                return ((bool)(this["GuiEditorDockSiteLayoutManager"]));
            }
            set {
                this["GuiEditorDockSiteLayoutManager"] = value;
            }
        }
    }
}
