namespace Sydevan.CAM.Common.Properties {
    public partial class Resources {

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_SEI.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_SEI_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_SEI_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_SEI.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_SEI_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_SEI_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_SEN.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_SEN_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_SEN_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_SEN.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_SEN_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_SEN_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_TAN.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_TAN_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_TAN_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della LeadInType_TAN.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_LeadInType_TAN_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_LeadInType_TAN_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Level_Layout.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Level_Layout_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Level_Layout_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Level_Layout.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Level_Layout_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Level_Layout_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Level_Part.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Level_Part_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Level_Part_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Level_Part.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Level_Part_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Level_Part_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_x.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_x_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_x_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_x.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_x_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_x_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_XY.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_XY_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_XY_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_XY.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_XY_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_XY_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_y.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_y_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_y_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Mirrors_y.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Mirrors_y_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Mirrors_y_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Center.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Center_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Center_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Center.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Center_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Center_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Left.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Left_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Left_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Left.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Left_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Left_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Right.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Right_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Right_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationSide_Right.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationSide_Right_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationSide_Right_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_BiscuitJoint.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_BiscuitJoint.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_BiscuitJoint_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Chamfer.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Chamfer_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Chamfer_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Chamfer.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Chamfer_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Chamfer_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Contour.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Contour_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Contour_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Contour.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Contour_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Contour_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Dowel.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Dowel_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Dowel_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Dowel.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Dowel_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Dowel_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Edge.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Edge_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Edge_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Edge.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Edge_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Edge_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_EdgeRounding.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_EdgeRounding.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_EdgeRounding_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_EvaluatedPocket.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_EvaluatedPocket.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_EvaluatedPocket_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_ExternalPocket.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_ExternalPocket.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_ExternalPocket_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Fillet.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Fillet_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Fillet_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Fillet.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Fillet_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Fillet_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_FlushTrimming.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_FlushTrimming.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_FlushTrimming_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Hole.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Hole_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Hole_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Hole.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Hole_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Hole_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_InternalPocket.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_InternalPocket.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_InternalPocket_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Mill.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Mill_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Mill_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Mill.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Mill_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Mill_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Nail.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Nail_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Nail_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Nail.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Nail_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Nail_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_None.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_None_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_None_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_None.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_None_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_None_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Notch.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Notch_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Notch_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Notch.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Notch_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Notch_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Outline.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Outline_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Outline_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Outline.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Outline_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Outline_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Screw.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Screw_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Screw_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della OperationType_Screw.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_OperationType_Screw_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_OperationType_Screw_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Orientation_Horizontal.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Orientation_Horizontal_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Orientation_Horizontal_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Orientation_Horizontal.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Orientation_Horizontal_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Orientation_Horizontal_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Orientation_Vertical.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Orientation_Vertical_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Orientation_Vertical_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della Orientation_Vertical.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_Orientation_Vertical_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_Orientation_Vertical_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut1.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut1.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut1_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut10.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut10.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut10_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut2.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut2.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut2_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut3.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut3.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut3_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut4.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut4.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut4_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut5.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut5.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut5_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut6.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut6.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut6_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut7.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut7.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut7_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut8.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut8.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut8_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut9.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_CNCOut9.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_CNCOut9_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT01.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT01.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT01_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT02.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT02.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT02_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT03.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT03.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT03_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT04.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT04.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT04_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT05.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT05.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT05_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT06.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT06.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT06_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT07.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT07.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT07_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT08.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT08.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT08_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT09.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT09.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT09_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT10.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT10.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT10_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT11.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT11.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT11_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT12.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT12.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT12_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT13.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT13.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT13_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT14.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT14.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT14_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT15.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT15.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT15_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT16.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT16.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT16_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT17.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT17.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT17_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT18.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT18.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT18_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT19.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT19.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT19_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT20.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT20.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT20_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT21.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT21.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT21_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT22.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT22.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT22_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT23.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT23.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT23_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT24.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT24.Name.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Name {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT24_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Restituisce la stringa di risorse localizzata della PartFeedBackFields_EXT25.Description.
        /// </summary>
        public static string Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Description {
            get {
                return ResourceManager.GetString("Sydevan_CAM_Common_Entities_PartFeedBackFields_EXT25_Description", resourceCulture);
            }
        }
    }
}
