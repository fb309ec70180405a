/*
 * Holds one lead drawing step as text: a function name, strings for position, size, radius and two
 * Z values, plus a Direction. Each of those strings except the function name uses the grid editor
 * template named ExpressionOperation, and nothing here parses, checks or evaluates them. Clone
 * produces a separate copy through a private copy constructor.
 */
using Sydevan.CAM.Common.Attributes;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Interfaces;
using Sydevan.Tools.Math2D;


using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Sydevan.CAM.Common.Entities.Tooling
{
	public class LeadDraw : ICloneable
	{
		#region Public Members

		/// <summary>
		/// FUNCTNAME uses the grid editor template named dropDown, unlike the other text fields; it
		/// is stored as given, with no check against any list.
		/// </summary>
		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_FUNCTNAME_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "dropDown")]
		public string FUNCTNAME { get; set; }

		/// <summary>
		/// X, Y and the other text fields below start as null, and the copy constructor carries a
		/// null across unchanged.
		/// </summary>
		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_X_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string X { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Y_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Y { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Length_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Length { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Width_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Width { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Radius_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Radius { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z1_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Z1 { get; set; }

		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Z2_Description))]
		[DevExpress.Mvvm.DataAnnotations.GridEditor(TemplateKey = "ExpressionOperation")]
		public string Z2 { get; set; }

		/// <summary>
		/// Details of Lead Draw: Top left, right, bottom, or left
		/// </summary>
		/// 
		[Display(ResourceType = typeof(Resources), Name = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Name), Description = nameof(Resources.Sydevan_CAM_Common_Entities_Tooling_LeadDraw_Dir_Description))]
		public Direction Dir { get; set; }

		#endregion //Public Members

		#region C'tors
		/// <summary>
		/// Leaves all eight strings null and Dir at its enum's zero value.
		/// </summary>
		public LeadDraw()
		{

		}

		/// <summary>
		/// Private, so Clone is the only way to copy from outside the class; every member is a
		/// string or an enum, so the copy shares no mutable state with the source.
		/// </summary>
		private LeadDraw(LeadDraw leadDraw)
		{
			FUNCTNAME = leadDraw.FUNCTNAME;
			X = leadDraw.X;
			Y = leadDraw.Y;
			Length = leadDraw.Length;
			Width = leadDraw.Width;
			Radius = leadDraw.Radius;
			Z1 = leadDraw.Z1;
			Z2 = leadDraw.Z2;
			// Dir is the only member that is not a string; leaving this line out would leave the
			// copy at the enum's zero value.
			Dir = leadDraw.Dir;
		}

		#endregion //C'tors

		#region ICloneable
		/// <summary>
		/// Not virtual, so it cannot be overridden; the result is typed object, so callers cast it
		/// back to LeadDraw.
		/// </summary>
		public object Clone()
		{
			// Each call returns a new instance, and changing a property on it leaves this object
			// untouched.
			return new LeadDraw(this);
		}
		#endregion //ICloneable
	}
}
