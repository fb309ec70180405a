using System;
using System.Text.Json.Nodes;

namespace Sydevan.CAM.Common.Extensions
{
	public static class JsonNodeExtensions
	{
		/// <summary>
		/// Selects a token given a JSON path consisting of property names separated by dots.
		/// Properties are expected to be positioned statically, they cannot be lists.
		/// </summary>
		/// <param name="node">The JSON node.</param>
		/// <param name="path">The JSON path.</param>
		/// <returns>The token.</returns>
		public static JsonNode SelectToken(this JsonNode node, string path)
		{
			if (node == null || string.IsNullOrEmpty(path))
				return node;

			// A leading '$' is dropped and empty segments are skipped, so "$.a..b" and "a.b"
			// select the same node.
			string[] properties = path?.TrimStart('$')?.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			JsonNode currentNode = node;

			foreach (var property in properties)
			{
				// Any missing property or non-object step yields null rather than throwing; array
				// indices are not supported.
				if (currentNode is JsonObject jsonObject && jsonObject.ContainsKey(property))
				{
					currentNode = jsonObject[property];
				}
				else
				{
					return null;
				}
			}

			return currentNode;
		}

		public static int? GetInt32Value(this JsonNode node)
		{
			if (node is JsonValue jsonValue)
			{
				// A number is tried first; a numeric string such as "42" is parsed as a fallback,
				// anything else gives null.
				if (jsonValue.TryGetValue(out int intValue))
				{
					return intValue;
				}
				else if (jsonValue.TryGetValue(out string stringValue))
				{
					if (Int32.TryParse(stringValue, out int value))
						return value;
				}
			}
			return null;
		}
	}
}
