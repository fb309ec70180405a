namespace ASMS2.BO.EF
{
	/// <summary>What an audit entry records; stored by name in Audit.EntryType.</summary>
	public enum AuditEntryType
	{
		ADD,
		REMOVE,
		ItemUpdate,
		LabelSettingsReset,
		LabelSettingsUpdated,
		LocUpdate,
		LookupTableItemUpdate,
		ProdCreated,
		ProdDelete,
		ProdUpdate,
		ProductMoveIn,
		ProductMoveOut,
		PropertyDeleted,
		PropertySetDeleted,
		PropertySetUpdated,
		PropertyUpdated,
		PsValueUpdate,
		ScanBarcodeError,
		ScanLocation,
		ScanProduct,
		ScanUnk
	}

	/// <summary>Where an audit entry comes from; stored by name in Audit.EventSource.</summary>
	public enum AuditEventSource
	{
		Undefined,
		Asms2,
		BARCODE_SCANNER,
		Barcode,
		DAL_SERVER,
		Software,
		System
	}
}
