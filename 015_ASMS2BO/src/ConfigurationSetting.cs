using System;
using ASMS2.Common;

namespace ASMS2.BO
{
	/// <summary>A row of ConfigurationSettings; an empty UserName applies to every user.</summary>
	[Serializable]
	public class ConfigurationSetting
	{
		public ConfigurationSetting()
		{
		}

		public ConfigurationSetting(BindingRow row)
		{
			ConfigurationSettingID = row.GetIntOrZero("Id");
			UserName = row.GetValue("UserId").NZ();
			SettingType = row.GetValue("SettingType").NZ();
			SettingName = row.GetValue("SettingName").NZ();
			SettingFormat = row.GetValue("SettingFormat").NZ();
			Settings = row.GetValue("Settings").NZ();
		}

		public int ConfigurationSettingID { get; set; }
		public string UserName { get; set; }
		public string SettingType { get; set; }
		public string SettingName { get; set; }
		public string SettingFormat { get; set; }
		public string Settings { get; set; }

		/// <summary>A dock layout: SettingType "UI", which the layout readers look for.</summary>
		public bool IsUISetting
		{
			get { return SettingType == "UI"; }
			set { if (value) SettingType = "UI"; else if (IsUISetting) SettingType = null; }
		}

		/// <summary>A grid layout: SettingType "Grid", which the layout readers look for.</summary>
		public bool IsGridSetting
		{
			get { return SettingType == "Grid"; }
			set { if (value) SettingType = "Grid"; else if (IsGridSetting) SettingType = null; }
		}
	}
}
