using System;
using System.Collections.Generic;
namespace ASMS2.BO
{
	public class PropertySet { }
	public class Property { }
	public class BarcodeScan { }
	public class BindingRow { }
	public class BindingList { }
	public class ConfigurationSetting { }
	public class Translation { }
	public class PlcLogEntry { }
	public class LabelSetting { }
	public class ProductType { }
	public class LocationType { }
	public class Product { }
	public class Locations { }
	public class TreeNode<T> { }
	public static partial class DataUtils { }
	public enum KnownTypes { String, Int32, Boolean }
	public enum ps_type { NotSet = -1, PropertySet = 0, UserDefined = 0, Item = 0, ProductType = 1, Product = 1, LocationType = 2, Location = 2, ItemLocation = 3, Item_Location = 3, ENUM = 20, Property, Printer, ConfigurationSetting, Translation, Entry, UserLevel, DBEdit, Report }
	public enum any_action { input, orders }
	public enum c_state { success }
}
namespace ASMS2.BO.EF
{
	public class AuditEntry { }
	public class Scanner { }
	public class LookupTable { }
	public class EntityProductType { }
	public class EntityLocation { }
	public enum AuditEntryType { ADD, REMOVE }
	public enum AuditEventSource { Undefined }
}
namespace ASMS2.BO.Generic
{
	public class ExtendedDataTable { }
	public class ExtendedDataColumn { }
	public class ExtendedDataSet { }
}
namespace ASMS2.BO.Validation
{
	public class BaseValidator { }
	public class RequiredValidator : BaseValidator { }
	public class RangeValidator : BaseValidator { }
	public class LengthValidator : BaseValidator { }
	public class PatternValidator : BaseValidator { }
	public class ScriptValidator : BaseValidator { }
}
namespace ASMS2.BO.Properties
{
	public class Settings { }
}
