namespace UI.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UI.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string addAllLines {
            get {
                return ResourceManager.GetString("addAllLines", resourceCulture);
            }
        }
        
        public static string addRow {
            get {
                return ResourceManager.GetString("addRow", resourceCulture);
            }
        }
        
        public static string APPEND_DB {
            get {
                return ResourceManager.GetString("APPEND_DB", resourceCulture);
            }
        }
        
        public static string AR_Condition {
            get {
                return ResourceManager.GetString("AR_Condition", resourceCulture);
            }
        }
        
        public static string AR_Condition_descr {
            get {
                return ResourceManager.GetString("AR_Condition_descr", resourceCulture);
            }
        }
        
        public static string AR_info {
            get {
                return ResourceManager.GetString("AR_info", resourceCulture);
            }
        }
        
        public static string AR_info_descr {
            get {
                return ResourceManager.GetString("AR_info_descr", resourceCulture);
            }
        }
        
        public static string cancelDel {
            get {
                return ResourceManager.GetString("cancelDel", resourceCulture);
            }
        }
        
        public static string cancelDelRules {
            get {
                return ResourceManager.GetString("cancelDelRules", resourceCulture);
            }
        }
        
        public static string checkCont {
            get {
                return ResourceManager.GetString("checkCont", resourceCulture);
            }
        }
        
        public static string EBJ_UserDefinedMethods_GridButtonText {
            get {
                return ResourceManager.GetString("EBJ_UserDefinedMethods_GridButtonText", resourceCulture);
            }
        }
        
        public static string Editable {
            get {
                return ResourceManager.GetString("Editable", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string empDraw {
            get {
                return ResourceManager.GetString("empDraw", resourceCulture);
            }
        }
        
        public static string ErrorMsg {
            get {
                return ResourceManager.GetString("ErrorMsg", resourceCulture);
            }
        }
        
        public static string failAddRow {
            get {
                return ResourceManager.GetString("failAddRow", resourceCulture);
            }
        }
        
        public static string failDupFile {
            get {
                return ResourceManager.GetString("failDupFile", resourceCulture);
            }
        }
        
        public static string failEdit {
            get {
                return ResourceManager.GetString("failEdit", resourceCulture);
            }
        }
        
        public static string failFile {
            get {
                return ResourceManager.GetString("failFile", resourceCulture);
            }
        }
        
        public static string failNewTemp {
            get {
                return ResourceManager.GetString("failNewTemp", resourceCulture);
            }
        }
        
        public static string failSave {
            get {
                return ResourceManager.GetString("failSave", resourceCulture);
            }
        }
        
        public static string failStkx {
            get {
                return ResourceManager.GetString("failStkx", resourceCulture);
            }
        }
        
        public static string failure_Copy {
            get {
                return ResourceManager.GetString("failure_Copy", resourceCulture);
            }
        }
        
        public static string favo {
            get {
                return ResourceManager.GetString("favo", resourceCulture);
            }
        }
        
        public static string fileRefresh {
            get {
                return ResourceManager.GetString("fileRefresh", resourceCulture);
            }
        }
        
        public static string genStkx {
            get {
                return ResourceManager.GetString("genStkx", resourceCulture);
            }
        }
        
        public static string IT_fullPath {
            get {
                return ResourceManager.GetString("IT_fullPath", resourceCulture);
            }
        }
        
        public static string IT_fullPath_descr {
            get {
                return ResourceManager.GetString("IT_fullPath_descr", resourceCulture);
            }
        }
        
        public static string IT_Name {
            get {
                return ResourceManager.GetString("IT_Name", resourceCulture);
            }
        }
        
        public static string IT_Name_descr {
            get {
                return ResourceManager.GetString("IT_Name_descr", resourceCulture);
            }
        }
        
        public static string IT_template {
            get {
                return ResourceManager.GetString("IT_template", resourceCulture);
            }
        }
        
        public static string IT_template_descr {
            get {
                return ResourceManager.GetString("IT_template_descr", resourceCulture);
            }
        }
        
        public static string IT_Type {
            get {
                return ResourceManager.GetString("IT_Type", resourceCulture);
            }
        }
        
        public static string IT_Type_descr {
            get {
                return ResourceManager.GetString("IT_Type_descr", resourceCulture);
            }
        }
        
        public static string load1Temp {
            get {
                return ResourceManager.GetString("load1Temp", resourceCulture);
            }
        }
        
        public static string loadTemp {
            get {
                return ResourceManager.GetString("loadTemp", resourceCulture);
            }
        }
        
        public static string newFilSel {
            get {
                return ResourceManager.GetString("newFilSel", resourceCulture);
            }
        }
        
        public static string newRowAdded {
            get {
                return ResourceManager.GetString("newRowAdded", resourceCulture);
            }
        }
        
        public static string newTemp {
            get {
                return ResourceManager.GetString("newTemp", resourceCulture);
            }
        }
        
        public static string noSelection {
            get {
                return ResourceManager.GetString("noSelection", resourceCulture);
            }
        }
        
        public static string noTempSel {
            get {
                return ResourceManager.GetString("noTempSel", resourceCulture);
            }
        }
        
        public static string notToDel {
            get {
                return ResourceManager.GetString("notToDel", resourceCulture);
            }
        }
        
        public static string overwrite {
            get {
                return ResourceManager.GetString("overwrite", resourceCulture);
            }
        }
        
        public static string removeLines {
            get {
                return ResourceManager.GetString("removeLines", resourceCulture);
            }
        }
        
        public static string savedRules {
            get {
                return ResourceManager.GetString("savedRules", resourceCulture);
            }
        }
        
        public static string selectType {
            get {
                return ResourceManager.GetString("selectType", resourceCulture);
            }
        }
        
        public static string stepIndex {
            get {
                return ResourceManager.GetString("stepIndex", resourceCulture);
            }
        }
        
        public static string SystemInfo {
            get {
                return ResourceManager.GetString("SystemInfo", resourceCulture);
            }
        }
        
        public static string tempLoaded {
            get {
                return ResourceManager.GetString("tempLoaded", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string TextDrawing {
            get {
                return ResourceManager.GetString("TextDrawing", resourceCulture);
            }
        }
        
        public static string TextfileName {
            get {
                return ResourceManager.GetString("TextfileName", resourceCulture);
            }
        }
        
        public static string TextfileType {
            get {
                return ResourceManager.GetString("TextfileType", resourceCulture);
            }
        }
        
        public static string ThickUnit {
            get {
                return ResourceManager.GetString("ThickUnit", resourceCulture);
            }
        }
        
        public static string TitleTemp {
            get {
                return ResourceManager.GetString("TitleTemp", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string TTaddRow {
            get {
                return ResourceManager.GetString("TTaddRow", resourceCulture);
            }
        }
        
        public static string TTaddTemp {
            get {
                return ResourceManager.GetString("TTaddTemp", resourceCulture);
            }
        }
        
        public static string TTaddToTemplate {
            get {
                return ResourceManager.GetString("TTaddToTemplate", resourceCulture);
            }
        }
        
        public static string TTdelTemp {
            get {
                return ResourceManager.GetString("TTdelTemp", resourceCulture);
            }
        }
        
        public static string TTdupFile {
            get {
                return ResourceManager.GetString("TTdupFile", resourceCulture);
            }
        }
        
        public static string TTEditRow {
            get {
                return ResourceManager.GetString("TTEditRow", resourceCulture);
            }
        }
        
        public static string TTfavo {
            get {
                return ResourceManager.GetString("TTfavo", resourceCulture);
            }
        }
        
        public static string TTFileFlder {
            get {
                return ResourceManager.GetString("TTFileFlder", resourceCulture);
            }
        }
        
        public static string TTopen {
            get {
                return ResourceManager.GetString("TTopen", resourceCulture);
            }
        }
        
        public static string TTrefresh {
            get {
                return ResourceManager.GetString("TTrefresh", resourceCulture);
            }
        }
        
        public static string TTremoveRow {
            get {
                return ResourceManager.GetString("TTremoveRow", resourceCulture);
            }
        }
        
        public static string TTsaveCopy {
            get {
                return ResourceManager.GetString("TTsaveCopy", resourceCulture);
            }
        }
        
        public static string TTsaveTemp {
            get {
                return ResourceManager.GetString("TTsaveTemp", resourceCulture);
            }
        }
        
        public static string TTstkx {
            get {
                return ResourceManager.GetString("TTstkx", resourceCulture);
            }
        }
        
        public static string UI_About_Label_64Bit {
            get {
                return ResourceManager.GetString("UI_About_Label_64Bit", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Active {
            get {
                return ResourceManager.GetString("UI_About_Label_Active", resourceCulture);
            }
        }
        
        public static string UI_About_Label_ActiveKey {
            get {
                return ResourceManager.GetString("UI_About_Label_ActiveKey", resourceCulture);
            }
        }
        
        public static string UI_About_Label_ActiveProductCode {
            get {
                return ResourceManager.GetString("UI_About_Label_ActiveProductCode", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Administrator {
            get {
                return ResourceManager.GetString("UI_About_Label_Administrator", resourceCulture);
            }
        }
        
        public static string UI_About_Label_ApplicationLicense {
            get {
                return ResourceManager.GetString("UI_About_Label_ApplicationLicense", resourceCulture);
            }
        }
        
        public static string UI_About_Label_SydevanLicensePath {
            get {
                return ResourceManager.GetString("UI_About_Label_SydevanLicensePath", resourceCulture);
            }
        }
        
        public static string UI_About_Label_BuildDate {
            get {
                return ResourceManager.GetString("UI_About_Label_BuildDate", resourceCulture);
            }
        }
        
        public static string UI_About_Label_CertifiedCurrentTime {
            get {
                return ResourceManager.GetString("UI_About_Label_CertifiedCurrentTime", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Computer {
            get {
                return ResourceManager.GetString("UI_About_Label_Computer", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Domain {
            get {
                return ResourceManager.GetString("UI_About_Label_Domain", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Keys {
            get {
                return ResourceManager.GetString("UI_About_Label_Keys", resourceCulture);
            }
        }
        
        public static string UI_About_Label_LicenseDate {
            get {
                return ResourceManager.GetString("UI_About_Label_LicenseDate", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Name {
            get {
                return ResourceManager.GetString("UI_About_Label_Name", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Path {
            get {
                return ResourceManager.GetString("UI_About_Label_Path", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Process {
            get {
                return ResourceManager.GetString("UI_About_Label_Process", resourceCulture);
            }
        }
        
        public static string UI_About_Label_SupportDate {
            get {
                return ResourceManager.GetString("UI_About_Label_SupportDate", resourceCulture);
            }
        }
        
        public static string UI_About_Label_TrialDate {
            get {
                return ResourceManager.GetString("UI_About_Label_TrialDate", resourceCulture);
            }
        }
        
        public static string UI_About_Label_User {
            get {
                return ResourceManager.GetString("UI_About_Label_User", resourceCulture);
            }
        }
        
        public static string UI_About_Label_Version {
            get {
                return ResourceManager.GetString("UI_About_Label_Version", resourceCulture);
            }
        }
        
        public static string UI_About_Label_WindowsVersion {
            get {
                return ResourceManager.GetString("UI_About_Label_WindowsVersion", resourceCulture);
            }
        }
        
        public static string UI_AdvancedLiquidEditor_Button_Check {
            get {
                return ResourceManager.GetString("UI_AdvancedLiquidEditor_Button_Check", resourceCulture);
            }
        }
        
        public static string UI_ChangeSettings_ButtonText_AddNewConstant {
            get {
                return ResourceManager.GetString("UI_ChangeSettings_ButtonText_AddNewConstant", resourceCulture);
            }
        }
        
        public static string UI_ChangeSettings_ButtonText_AddNewVariable {
            get {
                return ResourceManager.GetString("UI_ChangeSettings_ButtonText_AddNewVariable", resourceCulture);
            }
        }
        
        public static string UI_CNC_Button_AddNewGroup {
            get {
                return ResourceManager.GetString("UI_CNC_Button_AddNewGroup", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewBridgeStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewBridgeStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewConversion {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewConversion", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewDefaultMapping {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewDefaultMapping", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewDowelStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewDowelStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewEdgeStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewEdgeStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewEdgingTool {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewEdgingTool", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewExtendedMapping {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewExtendedMapping", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewLayoutPocketStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewLayoutPocketStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewMirroring {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewMirroring", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewOperationFilter {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewOperationFilter", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewOverride {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewOverride", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewOverrideMapping {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewOverrideMapping", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewPartFilter {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewPartFilter", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewPartPocketStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewPartPocketStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewRotation {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewRotation", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewStep {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewStep", resourceCulture);
            }
        }
        
        public static string UI_CNC_ButtonText_AddNewTranslation {
            get {
                return ResourceManager.GetString("UI_CNC_ButtonText_AddNewTranslation", resourceCulture);
            }
        }
        
        public static string UI_CNC_Header_Bridges {
            get {
                return ResourceManager.GetString("UI_CNC_Header_Bridges", resourceCulture);
            }
        }
        
        public static string UI_CNC_Label_Bridges_Optimization {
            get {
                return ResourceManager.GetString("UI_CNC_Label_Bridges_Optimization", resourceCulture);
            }
        }
        
        public static string UI_CNC_Label_Bridges_Strategy {
            get {
                return ResourceManager.GetString("UI_CNC_Label_Bridges_Strategy", resourceCulture);
            }
        }
        
        public static string UI_CNC_Text_LayoutFilter {
            get {
                return ResourceManager.GetString("UI_CNC_Text_LayoutFilter", resourceCulture);
            }
        }
        
        public static string UI_CNC_Text_OperationFilter {
            get {
                return ResourceManager.GetString("UI_CNC_Text_OperationFilter", resourceCulture);
            }
        }
        
        public static string UI_CNC_Text_PartFilter {
            get {
                return ResourceManager.GetString("UI_CNC_Text_PartFilter", resourceCulture);
            }
        }
        
        public static string UI_CNC_TextBlock_Steps {
            get {
                return ResourceManager.GetString("UI_CNC_TextBlock_Steps", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Header_DrillToolBased {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Header_DrillToolBased", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Header_MillingToolBased {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Header_MillingToolBased", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Header_SawToolBased {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Header_SawToolBased", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_EdgeSettings {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_EdgeSettings", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_FormatSpecificSettings {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_FormatSpecificSettings", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_LabelingSetup {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_LabelingSetup", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_MachineCalls {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_MachineCalls", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_MachineVariables {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_MachineVariables", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_ProbingSettings {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_ProbingSettings", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_ReportingSettings {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_ReportingSettings", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_Settings {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_Settings", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_ToolHeadersAndFooters {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_ToolHeadersAndFooters", resourceCulture);
            }
        }
        
        public static string UI_CncGuillotine_Tab_Tools {
            get {
                return ResourceManager.GetString("UI_CncGuillotine_Tab_Tools", resourceCulture);
            }
        }
        
        public static string UI_CncPPBuilder_DropDown_AddNewConversion {
            get {
                return ResourceManager.GetString("UI_CncPPBuilder_DropDown_AddNewConversion", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Accept_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Accept_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Cancel_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Cancel_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Check_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Check_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Clear_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Clear_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Close_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Close_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Continue_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Continue_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Delete_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Delete_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Edit_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Edit_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Evaluate_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Evaluate_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Help_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Help_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Import_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Import_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Left_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Left_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Right_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Right_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Button_Test_Content {
            get {
                return ResourceManager.GetString("UI_Common_Button_Test_Content", resourceCulture);
            }
        }
        
        public static string UI_Common_Caption_MachineProperties {
            get {
                return ResourceManager.GetString("UI_Common_Caption_MachineProperties", resourceCulture);
            }
        }
        
        public static string UI_Common_Header_General {
            get {
                return ResourceManager.GetString("UI_Common_Header_General", resourceCulture);
            }
        }
        
        public static string UI_Common_Label_ToolpathEvaluation {
            get {
                return ResourceManager.GetString("UI_Common_Label_ToolpathEvaluation", resourceCulture);
            }
        }
        
        public static string UI_Common_NullText_AddFormula {
            get {
                return ResourceManager.GetString("UI_Common_NullText_AddFormula", resourceCulture);
            }
        }
        
        public static string UI_Common_Tab_General_Header {
            get {
                return ResourceManager.GetString("UI_Common_Tab_General_Header", resourceCulture);
            }
        }
        
        public static string UI_Common_Text_CamCenter {
            get {
                return ResourceManager.GetString("UI_Common_Text_CamCenter", resourceCulture);
            }
        }
        
        public static string UI_Common_ToolTip_Cancel {
            get {
                return ResourceManager.GetString("UI_Common_ToolTip_Cancel", resourceCulture);
            }
        }
        
        public static string UI_Common_ToolTip_Finish {
            get {
                return ResourceManager.GetString("UI_Common_ToolTip_Finish", resourceCulture);
            }
        }
        
        public static string UI_ConditionButton_MissingInformation_Message {
            get {
                return ResourceManager.GetString("UI_ConditionButton_MissingInformation_Message", resourceCulture);
            }
        }
        
        public static string UI_ConditionButton_MissingInformation_Title {
            get {
                return ResourceManager.GetString("UI_ConditionButton_MissingInformation_Title", resourceCulture);
            }
        }
        
        public static string UI_ContextGenerator_Text_Fields {
            get {
                return ResourceManager.GetString("UI_ContextGenerator_Text_Fields", resourceCulture);
            }
        }
        
        public static string UI_ContextGenerator_Text_Methods {
            get {
                return ResourceManager.GetString("UI_ContextGenerator_Text_Methods", resourceCulture);
            }
        }
        
        public static string UI_CustomGrid_Content_SaveGridLayout {
            get {
                return ResourceManager.GetString("UI_CustomGrid_Content_SaveGridLayout", resourceCulture);
            }
        }
        
        public static string UI_CustomGrid_ToolTip_SaveGridLayout {
            get {
                return ResourceManager.GetString("UI_CustomGrid_ToolTip_SaveGridLayout", resourceCulture);
            }
        }
        
        public static string UI_CustomProperty_ButtonText_AddNewPartAttribute {
            get {
                return ResourceManager.GetString("UI_CustomProperty_ButtonText_AddNewPartAttribute", resourceCulture);
            }
        }
        
        public static string UI_CustomProperty_ButtonText_AddNewPartDrawAttribute {
            get {
                return ResourceManager.GetString("UI_CustomProperty_ButtonText_AddNewPartDrawAttribute", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_CrashFeedback {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_CrashFeedback", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_CrashMessage {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_CrashMessage", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_DefaultInput {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_DefaultInput", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_EnterName {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_EnterName", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_UniqueNameEdgebander {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_UniqueNameEdgebander", resourceCulture);
            }
        }
        
        public static string UI_Dialog_InputBox_UniqueNameProductionPath {
            get {
                return ResourceManager.GetString("UI_Dialog_InputBox_UniqueNameProductionPath", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_ALXSetupFailed {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_ALXSetupFailed", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_BadFileName {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_BadFileName", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_BadFileType {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_BadFileType", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_EmailError {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_EmailError", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_Error {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_Error", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_ErrorLicense {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_ErrorLicense", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_FailedLoadingLicense {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_FailedLoadingLicense", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_FileAlreadyExists {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_FileAlreadyExists", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_FileTypeNotProvided {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_FileTypeNotProvided", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_FolderNotExist {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_FolderNotExist", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_IncompleteData {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_IncompleteData", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_InvalidFileName {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_InvalidFileName", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_InvalidSupportDate {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_InvalidSupportDate", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_License {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_License", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_MissingInfoCondition {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_MissingInfoCondition", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_MissingInfoRule {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_MissingInfoRule", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_MissingSettings {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_MissingSettings", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_NoFolderSelected {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_NoFolderSelected", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_NoValidALX {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_NoValidALX", resourceCulture);
            }
        }
        
        public static string UI_Dialog_MessageBox_NoValidALXWithException {
            get {
                return ResourceManager.GetString("UI_Dialog_MessageBox_NoValidALXWithException", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_AddLinkedVariable {
            get {
                return ResourceManager.GetString("UI_EdgeBander_AddLinkedVariable", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_AddNewField {
            get {
                return ResourceManager.GetString("UI_EdgeBander_AddNewField", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_AddVariable {
            get {
                return ResourceManager.GetString("UI_EdgeBander_AddVariable", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_Caption_FieldMapping {
            get {
                return ResourceManager.GetString("UI_EdgeBander_Caption_FieldMapping", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_Caption_Rows {
            get {
                return ResourceManager.GetString("UI_EdgeBander_Caption_Rows", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_Caption_Strategy {
            get {
                return ResourceManager.GetString("UI_EdgeBander_Caption_Strategy", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_Header_MachineOverview {
            get {
                return ResourceManager.GetString("UI_EdgeBander_Header_MachineOverview", resourceCulture);
            }
        }
        
        public static string UI_EdgeBander_SummaryItemHeader_Machines {
            get {
                return ResourceManager.GetString("UI_EdgeBander_SummaryItemHeader_Machines", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_AddNewFieldMapping {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_AddNewFieldMapping", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_AddNewFilter {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_AddNewFilter", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_AddNewPartStrategy {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_AddNewPartStrategy", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_AddNewRow {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_AddNewRow", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_LinkedVariables {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_LinkedVariables", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_MapSelectOperation {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_MapSelectOperation", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_ButtonText_Variable {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_ButtonText_Variable", resourceCulture);
            }
        }
        
        public static string UI_EdgeBanderControl_CheckBox_AutocompleteHeaders {
            get {
                return ResourceManager.GetString("UI_EdgeBanderControl_CheckBox_AutocompleteHeaders", resourceCulture);
            }
        }
        
        public static string UI_EdgeSettingsDetails_DropDown_AddNewEdgeTool {
            get {
                return ResourceManager.GetString("UI_EdgeSettingsDetails_DropDown_AddNewEdgeTool", resourceCulture);
            }
        }
        
        public static string UI_ExpressionButton_SelectType_Message {
            get {
                return ResourceManager.GetString("UI_ExpressionButton_SelectType_Message", resourceCulture);
            }
        }
        
        public static string UI_ExpressionButton_SelectValidType_Message {
            get {
                return ResourceManager.GetString("UI_ExpressionButton_SelectValidType_Message", resourceCulture);
            }
        }
        
        public static string UI_Import_Button_AddNewCustomClass {
            get {
                return ResourceManager.GetString("UI_Import_Button_AddNewCustomClass", resourceCulture);
            }
        }
        
        public static string UI_Import_Button_AddNewRow {
            get {
                return ResourceManager.GetString("UI_Import_Button_AddNewRow", resourceCulture);
            }
        }
        
        public static string UI_Import_Button_AddNewVariables {
            get {
                return ResourceManager.GetString("UI_Import_Button_AddNewVariables", resourceCulture);
            }
        }
        
        public static string UI_Import_Button_ImportFiles {
            get {
                return ResourceManager.GetString("UI_Import_Button_ImportFiles", resourceCulture);
            }
        }
        
        public static string UI_Import_Button_ImportNewVariables {
            get {
                return ResourceManager.GetString("UI_Import_Button_ImportNewVariables", resourceCulture);
            }
        }
        
        public static string UI_Import_ButtonText_AddNewConstant {
            get {
                return ResourceManager.GetString("UI_Import_ButtonText_AddNewConstant", resourceCulture);
            }
        }
        
        public static string UI_Import_ButtonText_AddNewDefinition {
            get {
                return ResourceManager.GetString("UI_Import_ButtonText_AddNewDefinition", resourceCulture);
            }
        }
        
        public static string UI_Import_CreateTemplate_Description {
            get {
                return ResourceManager.GetString("UI_Import_CreateTemplate_Description", resourceCulture);
            }
        }
        
        public static string UI_Import_OpenDirectory_Description {
            get {
                return ResourceManager.GetString("UI_Import_OpenDirectory_Description", resourceCulture);
            }
        }
        
        public static string UI_Import_OpenHelp_Description {
            get {
                return ResourceManager.GetString("UI_Import_OpenHelp_Description", resourceCulture);
            }
        }
        
        public static string UI_infoFiles_LabelMigration_LabelMigrationMapping_MachineDescription_Name {
            get {
                return ResourceManager.GetString("UI_infoFiles_LabelMigration_LabelMigrationMapping_MachineDescription_Name", resourceCulture);
            }
        }
        
        public static string UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostDescription_Name {
            get {
                return ResourceManager.GetString("UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostDescription_Name", resourceCulture);
            }
        }
        
        public static string UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostName_Name {
            get {
                return ResourceManager.GetString("UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostName_Name", resourceCulture);
            }
        }
        
        public static string UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostPath_Name {
            get {
                return ResourceManager.GetString("UI_infoFiles_LabelMigration_LabelMigrationMapping_ProductionPostPath_Name", resourceCulture);
            }
        }
        
        public static string UI_infoFiles_LabelMigration_LabelMigrationMapping_ToMachine_Name {
            get {
                return ResourceManager.GetString("UI_infoFiles_LabelMigration_LabelMigrationMapping_ToMachine_Name", resourceCulture);
            }
        }
        
        public static string UI_LogTab_ColumnHeader_Path {
            get {
                return ResourceManager.GetString("UI_LogTab_ColumnHeader_Path", resourceCulture);
            }
        }
        
        public static string UI_LogTab_LogFiles_Label {
            get {
                return ResourceManager.GetString("UI_LogTab_LogFiles_Label", resourceCulture);
            }
        }
        
        public static string UI_LogTab_LoggingSinceStartup {
            get {
                return ResourceManager.GetString("UI_LogTab_LoggingSinceStartup", resourceCulture);
            }
        }
        
        public static string UI_Machine_AddNewVariable {
            get {
                return ResourceManager.GetString("UI_Machine_AddNewVariable", resourceCulture);
            }
        }
        
        public static string UI_Machine_CreateTemplate_Description {
            get {
                return ResourceManager.GetString("UI_Machine_CreateTemplate_Description", resourceCulture);
            }
        }
        
        public static string UI_Machine_OpenDirectory_Description {
            get {
                return ResourceManager.GetString("UI_Machine_OpenDirectory_Description", resourceCulture);
            }
        }
        
        public static string UI_Machine_OpenHelp_Description {
            get {
                return ResourceManager.GetString("UI_Machine_OpenHelp_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_CNC_Machine_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_CNC_Machine_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_CNC_ProductionPost_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_CNC_ProductionPost_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_CNC_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_CNC_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_Command_AnotherText {
            get {
                return ResourceManager.GetString("UI_MainWindow_Command_AnotherText", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_Edgebander_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_Edgebander_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_Import_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_Import_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_Log_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_Log_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_ProductionStrategy_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_ProductionStrategy_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_BackUp_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_BackUp_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_BackUp_Export_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_BackUp_Export_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_BackUp_Export_Tooltip {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_BackUp_Export_Tooltip", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_BackUp_Import_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_BackUp_Import_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_BackUp_Import_ToolTip {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_BackUp_Import_ToolTip", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Calculator_ASF_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Calculator_ASF_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Calculator_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Calculator_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Calculator_DXF_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Calculator_DXF_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Calculator_XML_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Calculator_XML_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_Implementation_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_Implementation_Content" +
                        "", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_TrueShape_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_TrueShape_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_WOPS_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Layout_Nesting_WOPS_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Dowel_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Dowel_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Implementation_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_Implementation_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_WOPS_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_CncPageGroup_ProductionPost_Part_PTP_WOPS_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Debug_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Debug_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Debug_NewTest_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Debug_NewTest_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Debug_RerunTest_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Debug_RerunTest_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Debug_Test_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Debug_Test_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_EdgebandPageGroup_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_EdgebandPageGroup_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Advanced_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Advanced_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Complex_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Complex_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Simple_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_EdgebandPageGroup_Type_Simple_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Edit_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Edit_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Edit_Copy_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Edit_Copy_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Edit_Delete_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Edit_Delete_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Edit_Refresh_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Edit_Refresh_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Edit_Refresh_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Edit_Refresh_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_File_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_File_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_File_Save_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_File_Save_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Functions_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Functions_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Help_About_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Help_About_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Help_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Help_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Help_Question_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Help_Question_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Import_Components_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Import_Components_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_ImportPageGroup_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_ImportPageGroup_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_ImportPageGroup_new_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_ImportPageGroup_new_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Options_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Options_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Options_Set_up_Caption {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Options_Set_up_Caption", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Options_Set_up_Role_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Options_Set_up_Role_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_Options_Set_up_Settings_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_Options_Set_up_Settings_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_SawPageGroup_Machine_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_SawPageGroup_Machine_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_SawPageGroup_ProductionPost_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_SawPageGroup_ProductionPost_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_StratPageGroup_Description {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_StratPageGroup_Description", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_TemplatePageGroup_New_Layout_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_TemplatePageGroup_New_Layout_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_TemplatePageGroup_New_Part_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_TemplatePageGroup_New_Part_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_RibbonPage_TemplatePageGroup_New_TrueShape_Content {
            get {
                return ResourceManager.GetString("UI_MainWindow_RibbonPage_TemplatePageGroup_New_TrueShape_Content", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_SAW_Machine_Tab_Header {
            get {
                return ResourceManager.GetString("UI_MainWindow_SAW_Machine_Tab_Header", resourceCulture);
            }
        }
        
        public static string UI_MainWindow_Title_CamCenter {
            get {
                return ResourceManager.GetString("UI_MainWindow_Title_CamCenter", resourceCulture);
            }
        }
        
        public static string UI_MonacoEditor_Button_Save {
            get {
                return ResourceManager.GetString("UI_MonacoEditor_Button_Save", resourceCulture);
            }
        }
        
        public static string UI_OverviewControl_Text_Description {
            get {
                return ResourceManager.GetString("UI_OverviewControl_Text_Description", resourceCulture);
            }
        }
        
        public static string UI_OverviewControl_Text_Name {
            get {
                return ResourceManager.GetString("UI_OverviewControl_Text_Name", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_Conversion {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_Conversion", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_GeneralDowel {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_GeneralDowel", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_IntelligentMilling {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_IntelligentMilling", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_Mirror {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_Mirror", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_Pocket {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_Pocket", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_Rotation {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_Rotation", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_SplitFile {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_SplitFile", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_SplitFileForDowel {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_SplitFileForDowel", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CNC_Header_Translation {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CNC_Header_Translation", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_CreateTemplate_Description {
            get {
                return ResourceManager.GetString("UI_ProductionPost_CreateTemplate_Description", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_OpenDirectory_Description {
            get {
                return ResourceManager.GetString("UI_ProductionPost_OpenDirectory_Description", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_OpenHelp_Description {
            get {
                return ResourceManager.GetString("UI_ProductionPost_OpenHelp_Description", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_SAW_Header_Filter {
            get {
                return ResourceManager.GetString("UI_ProductionPost_SAW_Header_Filter", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_SAW_Header_General {
            get {
                return ResourceManager.GetString("UI_ProductionPost_SAW_Header_General", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_SAW_Header_Manipulation {
            get {
                return ResourceManager.GetString("UI_ProductionPost_SAW_Header_Manipulation", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_SAW_Header_OffcutDivision {
            get {
                return ResourceManager.GetString("UI_ProductionPost_SAW_Header_OffcutDivision", resourceCulture);
            }
        }
        
        public static string UI_ProductionPost_SAW_Header_Sorting {
            get {
                return ResourceManager.GetString("UI_ProductionPost_SAW_Header_Sorting", resourceCulture);
            }
        }
        
        public static string UI_ProductionStrategy_AppendCncStep_Content {
            get {
                return ResourceManager.GetString("UI_ProductionStrategy_AppendCncStep_Content", resourceCulture);
            }
        }
        
        public static string UI_ProductionStrategy_AppendEdgebandStep_Content {
            get {
                return ResourceManager.GetString("UI_ProductionStrategy_AppendEdgebandStep_Content", resourceCulture);
            }
        }
        
        public static string UI_ProductionStrategy_AppendSawStep_Content {
            get {
                return ResourceManager.GetString("UI_ProductionStrategy_AppendSawStep_Content", resourceCulture);
            }
        }
        
        public static string UI_ProductionStrategy_AppendStep_Content {
            get {
                return ResourceManager.GetString("UI_ProductionStrategy_AppendStep_Content", resourceCulture);
            }
        }
        
        public static string UI_ProductionStrategy_AppendTrueshapeCncStep_Content {
            get {
                return ResourceManager.GetString("UI_ProductionStrategy_AppendTrueshapeCncStep_Content", resourceCulture);
            }
        }
        
        public static string UI_PropertyDescriptionProvider_NoDescription {
            get {
                return ResourceManager.GetString("UI_PropertyDescriptionProvider_NoDescription", resourceCulture);
            }
        }
        
        public static string UI_RoleBased_CurrentRole {
            get {
                return ResourceManager.GetString("UI_RoleBased_CurrentRole", resourceCulture);
            }
        }
        
        public static string UI_RoleBased_Role_Admin {
            get {
                return ResourceManager.GetString("UI_RoleBased_Role_Admin", resourceCulture);
            }
        }
        
        public static string UI_RoleBased_Role_Basic {
            get {
                return ResourceManager.GetString("UI_RoleBased_Role_Basic", resourceCulture);
            }
        }
        
        public static string UI_RoleBased_Role_Dev {
            get {
                return ResourceManager.GetString("UI_RoleBased_Role_Dev", resourceCulture);
            }
        }
        
        public static string UI_RoleBased_Role_SuperUser {
            get {
                return ResourceManager.GetString("UI_RoleBased_Role_SuperUser", resourceCulture);
            }
        }
        
        public static string UI_SAW_ButtonText_AddNewDefinition {
            get {
                return ResourceManager.GetString("UI_SAW_ButtonText_AddNewDefinition", resourceCulture);
            }
        }
        
        public static string UI_SAW_ButtonText_AddNewLayoutFilter {
            get {
                return ResourceManager.GetString("UI_SAW_ButtonText_AddNewLayoutFilter", resourceCulture);
            }
        }
        
        public static string UI_Saw_CreateTemplate_Description {
            get {
                return ResourceManager.GetString("UI_Saw_CreateTemplate_Description", resourceCulture);
            }
        }
        
        public static string UI_Saw_OpenDirectory_Description {
            get {
                return ResourceManager.GetString("UI_Saw_OpenDirectory_Description", resourceCulture);
            }
        }
        
        public static string UI_Saw_OpenHelp_Description {
            get {
                return ResourceManager.GetString("UI_Saw_OpenHelp_Description", resourceCulture);
            }
        }
        
        public static string UI_ThroughMaterial_Bridges {
            get {
                return ResourceManager.GetString("UI_ThroughMaterial_Bridges", resourceCulture);
            }
        }
        
        public static string UI_ThroughMaterial_Bridges_Structure {
            get {
                return ResourceManager.GetString("UI_ThroughMaterial_Bridges_Structure", resourceCulture);
            }
        }
        
        public static string UI_ToggleButton_Checked_V2 {
            get {
                return ResourceManager.GetString("UI_ToggleButton_Checked_V2", resourceCulture);
            }
        }
        
        public static string UI_ToggleButton_Unchecked_V1 {
            get {
                return ResourceManager.GetString("UI_ToggleButton_Unchecked_V1", resourceCulture);
            }
        }
        
        public static string UI_Tool_ButtonText_AddNewPartDraw {
            get {
                return ResourceManager.GetString("UI_Tool_ButtonText_AddNewPartDraw", resourceCulture);
            }
        }
        
        public static string UI_ToolConfigurator_Header_LeadIn {
            get {
                return ResourceManager.GetString("UI_ToolConfigurator_Header_LeadIn", resourceCulture);
            }
        }
        
        public static string UI_ToolConfigurator_Header_LeadOut {
            get {
                return ResourceManager.GetString("UI_ToolConfigurator_Header_LeadOut", resourceCulture);
            }
        }
        
        public static string UI_ToolDefinitionViewer_Header_Footer {
            get {
                return ResourceManager.GetString("UI_ToolDefinitionViewer_Header_Footer", resourceCulture);
            }
        }
        
        public static string UI_ToolDefinitionViewer_Header_Header {
            get {
                return ResourceManager.GetString("UI_ToolDefinitionViewer_Header_Header", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewCustomMill {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewCustomMill", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewDefaultMill {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewDefaultMill", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewDrill {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewDrill", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewHinge {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewHinge", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewMill {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewMill", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewMultiDrill {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewMultiDrill", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_Button_AddNewSaw {
            get {
                return ResourceManager.GetString("UI_ToolSettings_Button_AddNewSaw", resourceCulture);
            }
        }
        
        public static string UI_ToolSettings_DisplayText_NotDefined {
            get {
                return ResourceManager.GetString("UI_ToolSettings_DisplayText_NotDefined", resourceCulture);
            }
        }
        
        public static string UI_Window_About_DetailsButton_Content {
            get {
                return ResourceManager.GetString("UI_Window_About_DetailsButton_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Tab_Application_Header {
            get {
                return ResourceManager.GetString("UI_Window_About_Tab_Application_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Tab_Environment_Header {
            get {
                return ResourceManager.GetString("UI_Window_About_Tab_Environment_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Tab_License_Header {
            get {
                return ResourceManager.GetString("UI_Window_About_Tab_License_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Tab_Licenses_Header {
            get {
                return ResourceManager.GetString("UI_Window_About_Tab_Licenses_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Tab_Settings_Header {
            get {
                return ResourceManager.GetString("UI_Window_About_Tab_Settings_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_About_Title {
            get {
                return ResourceManager.GetString("UI_Window_About_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_AboutHtml_Title {
            get {
                return ResourceManager.GetString("UI_Window_AboutHtml_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_AddNewMachine_Title {
            get {
                return ResourceManager.GetString("UI_Window_AddNewMachine_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_AlxStrings_IdLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_AlxStrings_IdLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_AlxStrings_PathLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_AlxStrings_PathLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_AlxStrings_ShutdownButton_Content {
            get {
                return ResourceManager.GetString("UI_Window_AlxStrings_ShutdownButton_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_AlxStrings_Title {
            get {
                return ResourceManager.GetString("UI_Window_AlxStrings_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_Calculator_DetailsLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_Calculator_DetailsLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_Calculator_FormulaLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_Calculator_FormulaLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_Calculator_OperationsLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_Calculator_OperationsLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_Calculator_PartLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_Calculator_PartLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_Calculator_Title {
            get {
                return ResourceManager.GetString("UI_Window_Calculator_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeDeepPropertiesItem_Title {
            get {
                return ResourceManager.GetString("UI_Window_ChangeDeepPropertiesItem_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeExtendedMapping_AddButton_Content {
            get {
                return ResourceManager.GetString("UI_Window_ChangeExtendedMapping_AddButton_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeExtendedMapping_Title {
            get {
                return ResourceManager.GetString("UI_Window_ChangeExtendedMapping_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeSettings_Tab_GlobalCounter_Header {
            get {
                return ResourceManager.GetString("UI_Window_ChangeSettings_Tab_GlobalCounter_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeSettings_Tab_Settings_Header {
            get {
                return ResourceManager.GetString("UI_Window_ChangeSettings_Tab_Settings_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeSettings_Tab_VariablesCNC_Header {
            get {
                return ResourceManager.GetString("UI_Window_ChangeSettings_Tab_VariablesCNC_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeSettings_Tab_VariablesSAW_Header {
            get {
                return ResourceManager.GetString("UI_Window_ChangeSettings_Tab_VariablesSAW_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_ChangeSettings_Title {
            get {
                return ResourceManager.GetString("UI_Window_ChangeSettings_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ComponentSelection_FolderLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_ComponentSelection_FolderLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ComponentSelection_PatternLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_ComponentSelection_PatternLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ComponentSelection_SubdirCheckbox_Content {
            get {
                return ResourceManager.GetString("UI_Window_ComponentSelection_SubdirCheckbox_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ComponentSelection_Title {
            get {
                return ResourceManager.GetString("UI_Window_ComponentSelection_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomMapping_DrawTypeLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomMapping_DrawTypeLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomMapping_ExportTypeLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomMapping_ExportTypeLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomMapping_ExtendCheckbox_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomMapping_ExtendCheckbox_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomMapping_HeaderLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomMapping_HeaderLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomMapping_Title {
            get {
                return ResourceManager.GetString("UI_Window_CustomMapping_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_SydevanTypeLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_SydevanTypeLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_CadTypeLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_CadTypeLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_ExtendCheckbox_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_ExtendCheckbox_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_NameLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_NameLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_Tab_Part_Header {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_Tab_Part_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_Tab_PartDraw_Header {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_Tab_PartDraw_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_Title {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_CustomProperty_ValidateButton_Content {
            get {
                return ResourceManager.GetString("UI_Window_CustomProperty_ValidateButton_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_DecodeProgressBar_Text {
            get {
                return ResourceManager.GetString("UI_Window_DecodeProgressBar_Text", resourceCulture);
            }
        }
        
        public static string UI_Window_DxfCalculator_Title {
            get {
                return ResourceManager.GetString("UI_Window_DxfCalculator_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ExpressionEditor_Title {
            get {
                return ResourceManager.GetString("UI_Window_ExpressionEditor_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_ExpressionLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_ExpressionLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_Tab_Layout_Header {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_Tab_Layout_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_Tab_Part_Header {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_Tab_Part_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_Tab_Project_Header {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_Tab_Project_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_Tab_Sheet_Header {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_Tab_Sheet_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_FilterTester_Title {
            get {
                return ResourceManager.GetString("UI_Window_FilterTester_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_MigrateLabelSettings_Title {
            get {
                return ResourceManager.GetString("UI_Window_MigrateLabelSettings_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_MonacoEditor_Title {
            get {
                return ResourceManager.GetString("UI_Window_MonacoEditor_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_PassWord_Label_Content {
            get {
                return ResourceManager.GetString("UI_Window_PassWord_Label_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_PassWord_LogOut_Content {
            get {
                return ResourceManager.GetString("UI_Window_PassWord_LogOut_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_PassWord_Title {
            get {
                return ResourceManager.GetString("UI_Window_PassWord_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_PopUpEdgebanderStep_Title {
            get {
                return ResourceManager.GetString("UI_Window_PopUpEdgebanderStep_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ProductionPathBuilder_ImageLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_ProductionPathBuilder_ImageLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ProductionPathBuilder_NameLabel_Content {
            get {
                return ResourceManager.GetString("UI_Window_ProductionPathBuilder_NameLabel_Content", resourceCulture);
            }
        }
        
        public static string UI_Window_ProductionPathBuilder_Title {
            get {
                return ResourceManager.GetString("UI_Window_ProductionPathBuilder_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ScriptEditor_Title {
            get {
                return ResourceManager.GetString("UI_Window_ScriptEditor_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_SimplePropertyEditor_Title {
            get {
                return ResourceManager.GetString("UI_Window_SimplePropertyEditor_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_Tool_CustomLeadIn_Header {
            get {
                return ResourceManager.GetString("UI_Window_Tool_CustomLeadIn_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_Tool_CustomLeadOut_Header {
            get {
                return ResourceManager.GetString("UI_Window_Tool_CustomLeadOut_Header", resourceCulture);
            }
        }
        
        public static string UI_Window_Tool_Title {
            get {
                return ResourceManager.GetString("UI_Window_Tool_Title", resourceCulture);
            }
        }
        
        public static string UI_Window_ToolConfigurator_Title {
            get {
                return ResourceManager.GetString("UI_Window_ToolConfigurator_Title", resourceCulture);
            }
        }
        
        public static string updateRow {
            get {
                return ResourceManager.GetString("updateRow", resourceCulture);
            }
        }
        
        public static string UserLogon {
            get {
                return ResourceManager.GetString("UserLogon", resourceCulture);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        public static string UserName1 {
            get {
                return ResourceManager.GetString("UserName1", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string xwikiFail {
            get {
                return ResourceManager.GetString("xwikiFail", resourceCulture);
            }
        }
        
        public static string xwikiSuc {
            get {
                return ResourceManager.GetString("xwikiSuc", resourceCulture);
            }
        }
    }
}
