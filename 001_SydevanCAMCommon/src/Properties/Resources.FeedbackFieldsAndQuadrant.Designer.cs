namespace Sydevan.CAM.Common.Properties
{
    // The accessors that the enums name (PartFeedBackFields, Quadrant) and that no other slice of this
    // generated class holds; their entries stand in Resources.resx.
    public partial class Resources
    {
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT26_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT27_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT28_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT29_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT30_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT31_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT32_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT33_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT34_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT35_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT36_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT37_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT38_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT39_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT40_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT41_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT42_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT43_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT44_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT45_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT46_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT47_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT48_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT49_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT50_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT51_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT52_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT53_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT54_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT55_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT56_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT57_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT58_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT59_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT60_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT61_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT62_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT63_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT64_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT65_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT66_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT67_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT68_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT69_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT70_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT71_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT72_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT73_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT74_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT75_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT76_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT77_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT78_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT79_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT80_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_None_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartCalc_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark2_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark3_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_PartRemark_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_FromParent_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_FromParent_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_FromParent_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_FromParent_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Description", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Name =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_LeftBottom_Name", resourceCulture);

        public static string Sydevan_CAM_Common_Entities_Quadrant_None_Description =>
            ResourceManager.GetString("Sydevan_CAM_Common_Entities_Quadrant_None_Description", resourceCulture);
    }
}
