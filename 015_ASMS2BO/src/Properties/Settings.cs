/*
 * Exposes the barcode prefix texts as read-only application-scoped string settings, all through
 * the one shared instance in Default. Each getter goes through the ApplicationSettingsBase
 * indexer, which looks the value up in the configuration by the setting's name and falls back to
 * the DefaultSettingValue when the configuration holds none. Application-scoped settings cannot be
 * written back at run time, so the properties have no setters.
 */
using System.Configuration;

namespace ASMS2.BO.Properties
{
	/// <summary>
	/// Application defaults of the barcode prefixes (012's BarcodeASMS reads them by name, a user
	/// setting of the same name overrides them), as the comments beside their names give them.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that its members can be used from several threads at
		/// once; the instance is made once, when the type is first used.
		/// </summary>
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		/// <summary>
		/// The string in each indexer call must match its property name exactly, since the base
		/// class registers each setting under its property name. A key that matches no property
		/// throws SettingsPropertyNotFoundException when the getter runs.
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue(":")]
		public string BcrAddrDelim => (string)this["BcrAddrDelim"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("+-")]
		public string BcrInput => (string)this["BcrInput"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("Move")]
		public string BcrMove => (string)this["BcrMove"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("--")]
		public string BcrOutput => (string)this["BcrOutput"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("ED")]
		public string BcrEdit => (string)this["BcrEdit"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("US")]
		public string BcrUser => (string)this["BcrUser"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("ORDER")]
		public string BcrRef => (string)this["BcrRef"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("idx-")]
		public string BcrIndex => (string)this["BcrIndex"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("#")]
		public string BcrID => (string)this["BcrID"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("#B#")]
		public string BcrHashBarcode => (string)this["BcrHashBarcode"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("New")]
		public string BcrNew => (string)this["BcrNew"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("Print")]
		public string BcrPrint => (string)this["BcrPrint"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("Reception")]
		public string BcrReception => (string)this["BcrReception"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("Execute")]
		public string BcrExecute => (string)this["BcrExecute"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("Finish")]
		public string BcrFinish => (string)this["BcrFinish"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("CARRY-BACK")]
		public string GrundnerCarryBack => (string)this["GrundnerCarryBack"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("QTY")]
		public string BcrNumber => (string)this["BcrNumber"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("LOC")]
		public string BcrLocation => (string)this["BcrLocation"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("CONFIRM")]
		public string BcrConfirmFlag => (string)this["BcrConfirmFlag"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("PL")]
		public string BcrPallet => (string)this["BcrPallet"];

		[ApplicationScopedSetting]
		[DefaultSettingValue("STOCK")]
		public string BcrStock => (string)this["BcrStock"];

		/// <summary>
		/// The limit is stored as text like the prefixes, so a caller must parse it; the default
		/// gives "99", not the number 99.
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue("99")]
		public string BcrMaxQty => (string)this["BcrMaxQty"];
	}
}
