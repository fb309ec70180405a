namespace Sydevan.CAM.Common.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdBXF2_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdCIX_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdDXF_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdHOP_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMachine_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdMPR_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionPath_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdProductionStrat_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdPYXCAM_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdWoodDevelop_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_stdXXL_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_TemplateFolder_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Custom_CustomSettings_UseAdvancedFormulaeBuilder_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Absolute_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Absolute_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Absolute_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Absolute_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Center_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Center_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Center_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Center_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Relative_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Relative_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Dim_Relative_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Dim_Relative_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_ClockWise_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_ClockWise_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_ClockWise_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_ClockWise_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_ClockWiseLarge_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_CounterClockwise_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_CounterClockwiseLarge_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_NotAny_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_NotAny_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Direction_NotAny_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Direction_NotAny_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_EdgebanderExportType_CSV_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_EdgebanderExportType_SQL_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Angle_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LaserPower_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadIn_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_LeadOut_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_MagazinePosition_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Mode_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Mode_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Mode_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_Mode_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_ApplyEdgeTool_SpecifyHeatingPower_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Angle_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_BlowTool_Overlap_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_Front_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_Front_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_Front_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_Front_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_Rear_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_Rear_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_Rear_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_Rear_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_RearAndFront_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_RearAndFront_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutMode_RearAndFront_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutMode_RearAndFront_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_Angle_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_CutOffTool_CutMode_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Default_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Default_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Default_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Default_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Override_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Override_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Override_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Override_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Replace_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Replace_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeMode_Replace_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeMode_Replace_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_ApproachFeedSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_ApproachFeedSpeed_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_ApproachFeedSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_ApproachFeedSpeed_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_FeedSpeed_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_IdOnMachine_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Name_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_Description", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_LocalizedCategory {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_LocalizedCategory", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_Offset_Name", resourceCulture);
            }
        }
        
        public static string Sydevan_CAM_Common_Entities_Edging_EdgeTool_ToolType_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Edging_EdgeTool_ToolType_Description", resourceCulture);
            }
        }
    }
}
