/*
 * Reads a delimited text file and turns each row into a business entity built by the caller's
 * factory. The parser is chosen from the separator when one is given, otherwise the passed parser,
 * otherwise tab-delimited. The first row supplies the column names unless expected names are given
 * and that row lacks some of them, in which case those names are used and the first row is read as
 * data. Each data row's cells are assigned to the entity by column position.
 */
using Sydevan.Data;
using Sydevan.Data.Formats;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Data.Entity;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using Newtonsoft.Json;

namespace Sydevan.Asms2
{
	public static class FileParser
	{
		public static System.Type GetStorageType()
		{
			return typeof(string);
		}

		/// <summary>
		/// This is an iterator, so nothing is read until enumeration starts; the whole file is then
		/// read and parsed into a list before the first entity is yielded.
		/// </summary>
		public static IEnumerable<BusinessEntity> Enumerate(List<string> expectedFields, string path, Func<BusinessEntity> factory, FlatFileParser parser, string separator)
		{
			List<string> fields = null;
			if (!string.IsNullOrWhiteSpace(separator))
			{
				// A non-blank separator replaces whatever parser was passed in.
				parser = FlatFileParser.GetParser(separator);
			}
			foreach (var line in (parser ?? FlatFileParser.TabDelimited).Parse(File.ReadAllText(path, Encoding.UTF8)).ToList())
			{
				if (fields == null)
				{
					if (expectedFields != null)
					{
						// when the first line doesn't hold all expected names, it is data and the expected names are used
						if (expectedFields.Intersect(line.Select(x => FlatFileParser.EscapeColumn(x)), StringComparer.OrdinalIgnoreCase).Count() != expectedFields.Count)
						{
							fields = expectedFields;
						}
					}
				}
				if (fields == null)
				{
					// Header cells go through EscapeColumn, the same transform used when matching
					// expected names.
					fields = line.Select(x => FlatFileParser.EscapeColumn(x)).ToList();
				}
				else
				{
					var instance = factory();
					for (var i = 0; i < fields.Count; i++)
					{
						// Rows shorter than the header leave the missing fields null; for example,
						// fields A,B,C with cells "1","2" give C a null value. Extra cells beyond
						// the header are ignored.
						instance.TrySetValue(fields[i], line.ElementAtOrDefault(i));
					}
					yield return instance;
				}
			}
		}
	}
}
