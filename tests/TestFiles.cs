using System;
using System.IO;
using Intuit.Spc.Foundations.PrimarySpecific.Config;

namespace Spcf.Config.Tests
{
	/// <summary>
	/// Writes the input files of a test into a folder of its own, and builds managers from
	/// meta-config text.
	/// </summary>
	public static class TestFiles
	{
		/// <summary>Creates a new empty folder and returns its full path.</summary>
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "spcf-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>Writes text to name in folder and returns the file's full path.</summary>
		public static string Write(string folder, string name, string text)
		{
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>An XML file holding the entries under root (key, value, key, value, ...).</summary>
		public static string Entries(params string[] keysAndValues)
		{
			string xml = "";
			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				xml += "<entry key=\"" + keysAndValues[i] + "\">" + keysAndValues[i + 1] + "</entry>";
			}
			return xml;
		}

		/// <summary>A manager initialized with the meta configuration &lt;meta-config&gt;body&lt;/meta-config&gt;.</summary>
		public static SpcfConfigurationManagerImpl Manager(string body)
		{
			SpcfConfigurationManagerImpl manager = new SpcfConfigurationManagerImpl();
			manager.Initialize("<meta-config>" + body + "</meta-config>", null);
			return manager;
		}
	}
}
