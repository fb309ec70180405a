/*
 * Represents one configurable header or footer entry for exported CNC files, bound to a grid
 * through display attributes and change notifications. The Type and HeaderInfoType setters are
 * coupled: the GENERICGCODE and Implementation export types force HeaderInfoType to Replace, and a
 * change of HeaderInfoType after its first assignment clears Value. Clone uses a copy constructor
 * whose assignment order relies on that coupling. GetDefault looks up default header or footer
 * text for the current Type.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using DevExpress.Mvvm.DataAnnotations;
using Sydevan.CAM.Utilities.Processing;
using Sydevan.CAM.Utilities.Attributes;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Common.Entities.HeaderFooter
{
    /// <summary>
    /// Defined header and footer for cnc files
    /// </summary>
    /// <remarks>all properites are localized
    /// 
    /// </remarks>
    [XwikiTag("CC-header_footer")]
    public class HeaderInfo : INotifyPropertyChanged, ITogglableSettings, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The comparison ignores case and treats a null value as empty, so "genericgcode" also
		/// forces Replace. HeaderInfoType is updated before the new type is stored, and that update
		/// may clear Value.
		/// </summary>
		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Type_Name", Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Type_Description")]
		[GridEditor(TemplateKey = "dropDown")]
		[Required]
		public string Type { get { return _Type; } set { if (ExportFileType.GENERICGCODE.ToString().Equals(value ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)
					|| ExportFileType.Implementation.ToString().Equals(value ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
					HeaderInfoType = HeaderInfoType.Replace;
				_Type = value; OnPropertyChanged(nameof(Type)); } }
		string _Type { get; set; }
		[Display(Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_name_Name", Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_name_Description", ResourceType = typeof(Resources))]
		[GridEditor(TemplateKey = "sydevanType")]
		public string name { get; set; }
		[Display(Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Value_Name", ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Value_Description")]
		[GridEditor(TemplateKey = "condition")]
		[JsonPropertyName("value")]
		public string Value
		{
			get => _Value;
			set
			{
				_Value = value;
				OnPropertyChanged(nameof(Value));
			}
		}
		string _Value { get; set; }
		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Condition_Name", Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Condition_Description")]
		[GridEditor(TemplateKey = "partExpression")]
		public string Condition { get; set; }
		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Remark_Name", Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Remark_Description")]
		public string Remark { get; set; }
		[Display(Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Section_Name", ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Section_Description")]
		public Sections Section { get; set; }
		[Display(Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_HeaderInfoType_Name", ResourceType = typeof(Resources), Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_HeaderInfoType_Description")]
		public HeaderInfoType HeaderInfoType { get => _HeaderInfoType; set
			{
				// Checks the Type that is already stored, so any value assigned while the type is
				// GENERICGCODE or Implementation becomes Replace.
				if (ExportFileType.GENERICGCODE.ToString().Equals(Type ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) || ExportFileType.Implementation.ToString().Equals(Type ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
					value = HeaderInfoType.Replace;
				// FirstTimeSetType is false only before the first assignment, so the initial
				// assignment never clears Value. A later change to a different type sets Value to
				// null, while assigning the same type again keeps Value.
				if (FirstTimeSetType && _HeaderInfoType != value)
					Value = null;
				_HeaderInfoType = value;
				FirstTimeSetType = true;
				OnPropertyChanged(nameof(this.HeaderInfoType));
			}
		}
		HeaderInfoType _HeaderInfoType { get; set; }
		bool FirstTimeSetType { get; set; }
		
		#region Methods

		[Display(ResourceType = typeof(Resources), Name = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Enable_Name", Description = "Sydevan_CAM_Common_Entities_HeaderFooter_HeaderInfo_Enable_Description")]
		public bool Enable { get; set; } = true;

		public HeaderInfo() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderInfo"/> class.
		/// </summary>
		protected HeaderInfo(HeaderInfo other)
		{
			Enable = other.Enable;
			// Value is copied before HeaderInfoType. At that point Type is still null and
			// FirstTimeSetType is false, so the HeaderInfoType assignment below is taken as given
			// and does not clear the copied Value.
			Value = other.Value;
			Condition = other.Condition;
			Remark = other.Remark;
			Section = other.Section;
			this.HeaderInfoType = other.HeaderInfoType;
			name = other.name;
			// Type is assigned last. For GENERICGCODE or Implementation it forces Replace again,
			// which clears Value only if the copied HeaderInfoType was something else.
			Type = other.Type;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			return new HeaderInfo(this);
		}

		/// <summary>
		/// Only the Type, Value and HeaderInfoType setters raise this. Changes to the other
		/// properties send no notification.
		/// </summary>
		[ExcludeFromCodeCoverage]
		protected void OnPropertyChanged([CallerMemberName] string name = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		#endregion

		[ExcludeFromCodeCoverage]
		public string GetDefault(Sections section)
		{
			// Footer uses the footer defaults and every other section uses the header defaults. A
			// Type with no entry returns an empty string.
			if (section == Sections.Footer)
				return DefaultHeaders.DefaultFooter.TryGetValue(Type, out string value) ? value : "";
			return DefaultHeaders.DefaultHeader.TryGetValue(Type, out string header) ? header : "";

		}
	}
}
