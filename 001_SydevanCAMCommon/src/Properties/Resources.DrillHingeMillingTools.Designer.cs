namespace Sydevan.CAM.Common.Properties
{
    public partial class Resources
    {
        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Flag_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HomeZ_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_HorDrill_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadDrill_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_LeadInDistance_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetX_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_OffSetY_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_Rotation_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SafetyDistance_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_SpeedMode_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_BigRadius_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaBigSmall_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_DeltaSmall_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine0_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine180_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine270_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_IdOnMachine90_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_SmallRadius_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_HingeTool_Tolerance_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachMode_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_ApproachModeOut_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadIn_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CixLeadOut_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_CuttingTechnique_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_DirRotation_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableBlower_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_EnableHoodPosition_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_FlushTrim_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HomeZ_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_Hood_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadIn_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_HopLeadOut_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_MillingTool_LeadInAngle_Name", resourceCulture);
    }
}
