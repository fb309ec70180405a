/*
 * Returns the full text of the first embedded resource whose name ends with postfix, or null when
 * no resource name matches.
 */
using System;
using System.IO;
using System.Linq;

public static class ReflectionExtensions
{
	public static string GetResourceText(this System.Reflection.Assembly assembly, string postfix)
	{
		using (var resource = assembly
			.GetManifestResourceNames()
			.Where(y => y.EndsWith(postfix))
			.Select(y => assembly.GetManifestResourceStream(y))
			.FirstOrDefault())
		{
			if (resource != null)
			{
				using (StreamReader reader = new StreamReader(resource))
				{
					return reader.ReadToEnd();
				}
			}
		}
				
		return null;
	}
}
