/*
 * Flags an expression as script when it begins with return plus whitespace.
 */
using System.Text.RegularExpressions;

namespace Sydevan.UI.Expressions
{
	public static class Parser
	{
		public static bool IsJavaScript(string expr)
		{
			return Regex.IsMatch(expr ?? string.Empty, @"^\s*return\s");
		}
	}
}
