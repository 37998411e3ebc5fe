using System;
using System.IO;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;

namespace Example
{
	/// <summary>
	/// Prints the entries of each module named on the command line, as the meta configuration
	/// file given first describes them. Relative file names in it resolve against this program's
	/// folder.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: Example.exe META-CONFIG-FILE MODULE-ID...");
				return 2;
			}
			try
			{
				SpcfConfigurationManagerImpl manager = new SpcfConfigurationManagerImpl();
				manager.Initialize(File.ReadAllText(args[0]), null);
				for (int i = 1; i < args.Length; i++)
				{
					Console.WriteLine("[" + args[i] + "]");
					ISpcfImmutableConfiguration config = manager.GetConfiguration(args[i]);
					ISpcfIterator<string> keys = config.Keys;
					while (keys.HasNext())
					{
						string key = keys.Next();
						Console.WriteLine(key + "=" + config.GetString(key));
					}
				}
			}
			catch (SpcfConfigModuleException e)
			{
				Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
				return 1;
			}
			return 0;
		}
	}
}
