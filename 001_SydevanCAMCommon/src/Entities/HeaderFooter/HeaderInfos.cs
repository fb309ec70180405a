using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sydevan.CAM.Utilities.Processing;
using Sydevan.CAM.Utilities.Attributes;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Common.Entities.HeaderFooter
{
	[System.Serializable]
	[XwikiTag("CC-header_footer")]
	public class HeaderInfos : ObservableCollection<HeaderInfo>, System.ICloneable
	{
		public HeaderInfos() : base() { }
		public HeaderInfos(IEnumerable<HeaderInfo> items) : base(items) { }


		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			// Each HeaderInfo is cloned through CloneCollection, so the copy does not share items.
			return this.CloneCollection<HeaderInfos, HeaderInfo>();
		}
		public override string ToString()
		{
			return "Header parameters";
		}
	}
}
