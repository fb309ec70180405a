namespace Sydevan.CAM.Common.Properties
{
    public partial class Resources
    {
        public static string Sydevan_CAM_Common_Entities_Quadrant_None_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_None_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_RightBottom_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_UpperLeft_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_UpperRight_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_ClockWise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_ClockWise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_ClockWise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_ClockWise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_CounterClockwise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_Defined_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_Defined_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Rotation_Defined_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Rotation_Defined_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_ninety_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_ninety_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_ninety_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_ninety_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_none_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_none_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_none_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_none_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_oneEighty_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_RotationAngle_twoSeventy_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_Footer_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_Footer_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_Footer_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_Footer_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_Header_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_Header_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_Header_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_Header_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_NA_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_NA_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Sections_NA_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Sections_NA_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_BackFace_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_BackFace_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_BackFace_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_BackFace_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_BottomEdge_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_BottomEdge_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_BottomEdge_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_BottomEdge_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_LeftEdge_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_LeftEdge_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_LeftEdge_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_LeftEdge_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_MainFace_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_MainFace_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_MainFace_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_MainFace_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_RightEdge_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_RightEdge_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_RightEdge_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_RightEdge_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_TopEdge_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_TopEdge_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Side_TopEdge_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Side_TopEdge_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_CenterInnerLongestLine_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_CenterLongestLine_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_Corner_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_Corner_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_Corner_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_Corner_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_FinishTowardsCenter_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_Standard_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_Standard_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SplitMethods_Standard_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SplitMethods_Standard_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExecutionType_Insert_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_All_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_All_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_All_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_All_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_Database_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_Database_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_Database_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_Database_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_File_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_File_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_SqlExportType_File_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_SqlExportType_File_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_ClockWise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingDirection_CounterClockWise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_CustomMillingDir_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadInDefinition_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CustomMillingTool_LeadOutDefinition_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Climb_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_Conventional_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_CuttingTechniques_NotApplicable_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_Clockwise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_CounterClockwise_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRotation_omniDirectional_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DirectionOfRouter_RoughEndMilling_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithRetractionFromBelow_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_DrillingWithReturn_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastFromBelow_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fast_fastThrough_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastFromBelow_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Fast_fastToDepth_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowThrough_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fast_slowToDepthFromDownSide_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepth_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillMode_Slow_fastToDepthFromDownSide_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Fast_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Medium_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillSpeedMode_Slow_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_DrillFeed_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillMode_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_LocalizedCategory", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillSpeed_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_LocalizedCategory =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Tooling_DrillTool_drillType_LocalizedCategory", resourceCulture);
    }
}
