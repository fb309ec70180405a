namespace ASMS2.BO
{
	/// <summary>
	/// Values of PropertySets.[Type]: 0 plain property sets (Item among them), 1 product types,
	/// 2 location types, 3 item locations; the system sets follow.
	/// </summary>
	public enum ps_type
	{
		NotSet = -1,
		PropertySet = 0,
		UserDefined = PropertySet,
		Item = PropertySet,
		ProductType = 1,
		Product = ProductType,
		LocationType = 2,
		Location = LocationType,
		ItemLocation = 3,
		Item_Location = ItemLocation,
		ENUM = 20,
		Property,
		Printer,
		ConfigurationSetting,
		Translation,
		Entry,
		UserLevel,
		DBEdit,
		Report
	}

	/// <summary>Scan-only reception steps that read a free barcode as something else than an article.</summary>
	public enum any_action
	{
		orders = 2,
		input = 4
	}

	/// <summary>State written with a PlcLogEntries row.</summary>
	public enum c_state
	{
		success = 0
	}

	/// <summary>Column types that PropertySet.AddProperty gives to Property.Type.</summary>
	public enum KnownTypes
	{
		String,
		Int32,
		Boolean
	}
}
