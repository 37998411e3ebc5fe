using System.Text.RegularExpressions;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config
{
	/// <summary>
	/// 	<para>Provides additional helper or utility methods related to the configuration system.</para>
	/// </summary>
	/// <remarks>
	/// 	<para>Most users should not use this class.</para>
	/// </remarks>
	public class SpcfConfigUtils
	{
		//$$m.
		private const string ConstantPrefix = "$$m.";
		//$$
		private const string ConstantPostfix = "$$";
		//\$
		private const string DollarSignPattern = "\\$";
		//\$\$m\.[^$]+\$\$
		private const string ConstantPattern = "\\$\\$m\\." + "[^$]+" + "\\$\\$";
		
		/// <summary>
		/// Treats null, empty and whitespace-only strings alike as blank, so "  " counts the same
		/// as no value.
		/// </summary>
		public static bool IsStringBlank(string theString)
		{
			if (theString == null || theString.Trim().Length == 0)
			{
				return true;
			}
			
			return false;
		}
		
		public static string GetDefaultApplicationConfigurationFile()
		{
			return System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
		}
		
		private static string GetConfigurationRoot()
		{
			return System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
		}
		
		/// <summary>
		/// Resolves a file name against the application base directory. A rooted name makes
		/// Path.Combine ignore the base, and GetFullPath collapses "..", so the result may lie
		/// outside the base.
		/// </summary>
		public static string GetConfigurationFilePath(string fileName)
		{
			SpcfParamValidator.CheckIsNotNull(fileName, "fileName");
			
			// Any '~' is refused before the path is built, so a short 8.3 style name never reaches
			// Path.Combine.
			if (fileName.IndexOf('~') != -1)
			{
				throw new System.NotSupportedException("The CMS does not support ~ in file names: " + fileName);
			}
			
			string path = System.IO.Path.Combine(SpcfConfigUtils.GetConfigurationRoot(), fileName.Trim());
			return System.IO.Path.GetFullPath(path);
		}
		
		/// <summary>
		/// Replaces every $$m.name$$ reference in the text with that constant's value. It returns
		/// null as soon as one name is unknown, and returns the text unchanged when no constants
		/// are given.
		/// </summary>
		public static string ExpandConstant(ISpcfImmutableConfiguration constants, string text)
		{
			if (constants == null)
			{
				return text;
			}
			
			SpcfStringBuilder result = SpcfFactory.Instance.CreateStringBuilder(text);
			
			Match match = Regex.Match(text, ConstantPattern);
			string notExpanded = null;
			for (; match.Success; match = match.NextMatch())
			{
				notExpanded = match.Value;
				// Strips the 4-character prefix and 2-character postfix. For example "$$m.root$$"
				// has length 10, so Substring(4, 4) yields "root".
				string constant = notExpanded.Substring(ConstantPrefix.Length, notExpanded.Length - ConstantPostfix.Length - ConstantPrefix.Length);
				
				if (constants.ContainsKey(constant))
				{
					string expanded = constants.GetString(constant);
					// Backslashes are doubled because the replacement string is read as a regex
					// replacement pattern, where a backslash escapes.
					string target = expanded.Replace("\\", "\\\\");
					
					// The match text and the value are both escaped, so a '$' is taken literally
					// in the pattern and is not read as a group reference in the replacement.
					result.ReplaceAll(SpcfConfigUtils.EscapeDollarSign(notExpanded), SpcfConfigUtils.EscapeDollarSign(target));
				}
				else
				{
					// The caller treats null as an invalid constant reference.
					return null;
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Escape all occurrences of '$' character since '$' has a special meaning in regular expression replacements.
		/// </summary>
		/// <param name="value">a String whose '$' characters need to be escaped if any.</param>
		/// <returns>a String whose '$' characters have been escaped.</returns>
		private static string EscapeDollarSign(string value)
		{
			SpcfStringBuilder result = SpcfFactory.Instance.CreateStringBuilder(value);
			Match match = Regex.Match(result.ToString(), DollarSignPattern);
			if (match.Success)
			{
				// The pattern \$ matches one dollar sign and the replacement \\\$ gives the text \$,
				// so each '$' becomes "\$".
				result.ReplaceAll(DollarSignPattern, "\\\\" + DollarSignPattern);
			}
			return result.ToString();
		}
	}
}
