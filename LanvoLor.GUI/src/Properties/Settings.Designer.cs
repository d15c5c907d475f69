//------------------------------------------------------------------------------
// The program's user settings: the ones its code reads, with their default values.
//------------------------------------------------------------------------------

namespace LanvoLor.GUI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int AutoRecoverMinutes {
            get {
                return ((int)(this["AutoRecoverMinutes"]));
            }
            set {
                this["AutoRecoverMinutes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Blue")]
        public string ColorScheme {
            get {
                return ((string)(this["ColorScheme"]));
            }
            set {
                this["ColorScheme"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ConfirmExitWindowShowAgain {
            get {
                return ((bool)(this["ConfirmExitWindowShowAgain"]));
            }
            set {
                this["ConfirmExitWindowShowAgain"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int ElementsSize {
            get {
                return ((int)(this["ElementsSize"]));
            }
            set {
                this["ElementsSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GrayScaleTiles {
            get {
                return ((bool)(this["GrayScaleTiles"]));
            }
            set {
                this["GrayScaleTiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsConfirmDeleteDutyHidden {
            get {
                return ((bool)(this["IsConfirmDeleteDutyHidden"]));
            }
            set {
                this["IsConfirmDeleteDutyHidden"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsConfirmDeleteTripsFromWorkBlockHidden {
            get {
                return ((bool)(this["IsConfirmDeleteTripsFromWorkBlockHidden"]));
            }
            set {
                this["IsConfirmDeleteTripsFromWorkBlockHidden"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsEmptySpaceReliefPointsVisible {
            get {
                return ((bool)(this["IsEmptySpaceReliefPointsVisible"]));
            }
            set {
                this["IsEmptySpaceReliefPointsVisible"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsMapActive {
            get {
                return ((bool)(this["IsMapActive"]));
            }
            set {
                this["IsMapActive"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsMessageErrorAddTripNoPaths {
            get {
                return ((bool)(this["IsMessageErrorAddTripNoPaths"]));
            }
            set {
                this["IsMessageErrorAddTripNoPaths"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsMessagesSucessCreateTripAddNode {
            get {
                return ((bool)(this["IsMessagesSucessCreateTripAddNode"]));
            }
            set {
                this["IsMessagesSucessCreateTripAddNode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsMessagesSucessJoinWorkBlocksVisible {
            get {
                return ((bool)(this["IsMessagesSucessJoinWorkBlocksVisible"]));
            }
            set {
                this["IsMessagesSucessJoinWorkBlocksVisible"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsSingleInsertion {
            get {
                return ((bool)(this["IsSingleInsertion"]));
            }
            set {
                this["IsSingleInsertion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsUndoRedoEnabled {
            get {
                return ((bool)(this["IsUndoRedoEnabled"]));
            }
            set {
                this["IsUndoRedoEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Openstreetmap")]
        public string MapType {
            get {
                return ((string)(this["MapType"]));
            }
            set {
                this["MapType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection MainWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MainWindowDefinition"]));
            }
            set {
                this["MainWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection CrewWalkingTimeWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["CrewWalkingTimeWindowDefinition"]));
            }
            set {
                this["CrewWalkingTimeWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection NodeWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["NodeWindowDefinition"]));
            }
            set {
                this["NodeWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection PathWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PathWindowDefinition"]));
            }
            set {
                this["PathWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection LineWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["LineWindowDefinition"]));
            }
            set {
                this["LineWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection TripWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["TripWindowDefinition"]));
            }
            set {
                this["TripWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection EditTripWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["EditTripWindowDefinition"]));
            }
            set {
                this["EditTripWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection VehicleTypeWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["VehicleTypeWindowDefinition"]));
            }
            set {
                this["VehicleTypeWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection VehicleDutyWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["VehicleDutyWindowDefinition"]));
            }
            set {
                this["VehicleDutyWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DriverDutyWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DriverDutyWindowDefinition"]));
            }
            set {
                this["DriverDutyWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection EditDriverDutyWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["EditDriverDutyWindowDefinition"]));
            }
            set {
                this["EditDriverDutyWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DriverDutyTypeWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DriverDutyTypeWindowDefinition"]));
            }
            set {
                this["DriverDutyTypeWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection EditDriverDutyTypeWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["EditDriverDutyTypeWindowDefinition"]));
            }
            set {
                this["EditDriverDutyTypeWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection GlobalParametersWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["GlobalParametersWindowDefinition"]));
            }
            set {
                this["GlobalParametersWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DynamicParameterWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DynamicParameterWindowDefinition"]));
            }
            set {
                this["DynamicParameterWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DynamicParameterMetricsWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DynamicParameterMetricsWindowDefinition"]));
            }
            set {
                this["DynamicParameterMetricsWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection MapWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MapWindowDefinition"]));
            }
            set {
                this["MapWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection TripsLevelsSortWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["TripsLevelsSortWindowDefinition"]));
            }
            set {
                this["TripsLevelsSortWindowDefinition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DutyValidationWindowDefinition {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DutyValidationWindowDefinition"]));
            }
            set {
                this["DutyValidationWindowDefinition"] = value;
            }
        }
    }
}
