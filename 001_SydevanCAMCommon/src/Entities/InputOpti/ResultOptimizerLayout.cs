/*
 * Wraps the optimizer's result records for a sheet, a layout, the sheet file properties and a
 * project, and turns such an object into a flat ExpandoObject of property names for template use.
 * toCustomObject reads each public instance property and, for every non-null value, adds dotted
 * entries for its simple-typed sub-properties. The generic overload first calls getBaseObject so
 * that every section holds an empty record and all names appear. Results are cached per type name,
 * and property lists per type, in static dictionaries shared by all instances and threads.
 */
using Sydevan.Common;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.XML;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Common.Entities.InputOpti
{
	/// <summary>
	/// read from output of optimizer
	/// it contains all calculated data
	/// </summary>
	public class ResultOptimizerLayout : ILiquidSolvable, ICloneable
	{
		public SydevanOptimizerProjectResultSheet sheet { get; set; }
		public SydevanOptimizerProjectResultLayout layout { get; set; }
		public SydevanOptimizerProjectResultSheetFileProperties sheetFileProperties { get; set; }
		public SydevanOptimizerProject project { get; set; }

		[XmlIgnore, JsonIgnore]
		public ResultOptimizerLayout input { get { return this; ; } }

		[XmlIgnore, JsonIgnore]
		public ExpandoObject Root { get; set; }
		public static string derivedProperyIndication = "->";

		/// <summary>
		/// Separator for flattened keys: a property part with a sub-property Key becomes
		/// "part.Key".
		/// </summary>
		public static string NewderivedProperyIndication = ".";

		public ResultOptimizerLayout()
		{

		}

		/// <summary>
		/// Shallow copy: the new object shares the same records and Root. A null source leaves all
		/// of them null.
		/// </summary>
		protected ResultOptimizerLayout(ResultOptimizerLayout resultOptimzer) : this()
		{
			project = resultOptimzer?.project;
			layout = resultOptimzer?.layout;
			sheet = resultOptimzer?.sheet;
			sheetFileProperties = resultOptimzer?.sheetFileProperties;
			Root = resultOptimzer?.Root;
		}
		/// <summary>
		/// Copies the same four references as the copy constructor but leaves Root unchanged.
		/// </summary>
		public void CopyFrom(ResultOptimizerLayout resultOptimzer)
		{
			project = resultOptimzer?.project;
			layout = resultOptimzer?.layout;
			sheet = resultOptimzer?.sheet;
			sheetFileProperties = resultOptimzer?.sheetFileProperties;
		}

		/// deconstraction of object for written in fluid file
		public object toCustomObject(bool checkDictionary = true) => toCustomObject(this, checkDictionary);

		/// <summary>
		/// convert a custom object to build it with properties, usefull for apply to fluid file
		/// developpement flexibility,for populated a previous properties
		/// </summary>
		/// <typeparam name="C"></typeparam>
		/// <returns></returns>
		[ExcludeFromCodeCoverage]
		public static object toCustomObject<C>(bool checkDictionary = true)
		   where C : ResultOptimizerLayout, new()
		{
			// The cache is keyed by the short type name, so two types with the same name in
			// different namespaces share one entry.
			if (checkDictionary && customObjects.TryGetValue(typeof(C).Name, out object value))
				return value;
			// getBaseObject fills the new instance's sections with empty records, so the
			// flattening sees non-null values and emits every second-level name.
			return ((ResultOptimizerLayout)Activator.CreateInstance(typeof(C))).getBaseObject().toCustomObject(checkDictionary);
		}

		/// <summary>
		/// convert a custom object to build it with properties, usefull for apply to fluid file
		/// developpement flexibility,for populated a previous properties
		/// </summary>
		/// <returns></returns>
		[ExcludeFromCodeCoverage]
		public static object toCustomObject(object obj, bool checkDictionary = true)
		{

			// With checkDictionary false the result is rebuilt and is not stored in the cache.
			if (checkDictionary && customObjects.TryGetValue(obj.GetType().Name, out object value))
				return value;
			string guid = null;

			IDictionary<string, object> propertyValues = new ExpandoObject();
			// caching keeps one property list per type. On a cache hit, the list computed for the
			// call is discarded.
			foreach (var property in caching.GetOrAdd(obj.GetType(), obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).ToList()))
			{
				var propertyValue = property.GetValue(obj);
				propertyValues[property.Name] = propertyValue;

				if (propertyValue != null)
				{

					var firstProperties = getProp(propertyValue);
					foreach (var secondLevelProperty in firstProperties)
						try
						{
							if (secondLevelProperty.PropertyType == typeof(PointD))
							{
								// A PointD sub-property becomes two entries, "a.b.X" and "a.b.Y",
								// both set to 0 rather than the actual coordinates.
								propertyValues[$"{property.Name}{NewderivedProperyIndication}{secondLevelProperty.Name}{NewderivedProperyIndication}X"] = 0d;
								propertyValues[$"{property.Name}{NewderivedProperyIndication}{secondLevelProperty.Name}{NewderivedProperyIndication}Y"] = 0d;
							}
							else
							{
								// String sub-properties are emitted as empty strings rather than
								// their values. The other simple types keep their real values.
								var nestedValue = secondLevelProperty.PropertyType == typeof(string) ? "" : secondLevelProperty.GetValue(propertyValue);
								propertyValues[$"{property.Name}{NewderivedProperyIndication}{secondLevelProperty.Name}"] = nestedValue;
							}
						}
						catch (Exception ex)
						{
							// A failing getter is logged and skipped, so the remaining entries are
							// still built.
							Serilog.Log.Error(ex, $"Setting invalid data to filter object with error: {ex.Message} for property {secondLevelProperty.Name}");

						}
				}
			}
			if (!String.IsNullOrEmpty(guid))
				propertyValues["GUID"] = guid;


			if (checkDictionary)
				customObjects[obj.GetType().Name] = propertyValues;
			return propertyValues;
		}

		private static IEnumerable<PropertyInfo> getProp(object obj)
		{
			// Keeps public int, char, bool, string, double and PointD properties, and drops any
			// whose name contains "Specified", such as the KeySpecified flags. GetProperties
			// without flags also returns public static properties.
			return obj.GetType().GetProperties().Where(x => !x.Name.Contains("Specified")).Where(x => x.PropertyType == typeof(int) || x.PropertyType == typeof(char) || x.PropertyType == typeof(bool) || x.PropertyType == typeof(string) || x.PropertyType == typeof(double) || x.PropertyType == typeof(PointD));
		}
		private static ConcurrentDictionary<string, object> customObjects { get; set; } = new ConcurrentDictionary<string, object>();
		private static ConcurrentDictionary<Type, List<System.Reflection.PropertyInfo>> caching = new ConcurrentDictionary<Type, List<System.Reflection.PropertyInfo>>();

		/// <summary>
		/// Overwrites this instance's sections with empty records and returns the instance. The
		/// project gets one part file that holds one part with Key 1.
		/// </summary>
		public virtual ResultOptimizerLayout getBaseObject()
		{
			sheet = new SydevanOptimizerProjectResultSheet();
			layout = new SydevanOptimizerProjectResultLayout();
			project = new SydevanOptimizerProject { PartCollection = new SydevanOptimizerProjectPartFile[] { new SydevanOptimizerProjectPartFile() { PartList = new SydevanOptimizerProjectPartFilePart[] { new SydevanOptimizerProjectPartFilePart() { KeySpecified = true, Key = 1 } } } } };
			sheetFileProperties = new SydevanOptimizerProjectResultSheetFileProperties();
			return this;
		}

		/// <summary>
		/// Returns a new list on each call, so a caller can change it without affecting other
		/// callers.
		/// </summary>
		public virtual List<Type> ToRegister() => new List<Type>() { typeof(ResultOptimizerLayout), typeof(ResultOptimizerPart), typeof(SydevanOptimizerProjectResultPart), typeof(SydevanOptimizerProjectResultLayoutStrip), typeof(SydevanOptimizerProjectResultPartFileProperties), typeof(SydevanOptimizerProjectResultLayoutLayPart), typeof(SydevanOptimizerProjectResultEdge), typeof(SydevanOptimizerProjectResultSheet), typeof(SydevanOptimizerProjectResultLayout), typeof(SydevanOptimizerProject), typeof(SydevanOptimizerProjectResultSheetFileProperties) };

		public virtual object Clone()
		{
			return new ResultOptimizerLayout(this);
		}



	}
}
