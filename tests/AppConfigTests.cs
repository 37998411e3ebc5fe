/*
 * Runs the configuration manager inside a new AppDomain whose app config file is written for each
 * test, so every test sees only its own configSections. The runner returns everything it read, or
 * any exception's type and message, as one string, which the tests compare with the expected text.
 */
using System;
using System.Configuration;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Xunit;

namespace Spcf.Config.Tests
{
	/// <summary>Reads configurations inside the AppDomain of an app config file.</summary>
	public class AppConfigRunner : MarshalByRefObject
	{
		/// <summary>
		/// "[id] key=value ..." for each module of a manager initialized from the app config file,
		/// then "[section] ..." for GetSection(section) where one is named; or the exception's type
		/// and message.
		/// </summary>
		public string Read(string section, string[] moduleIds)
		{
			string result = "";
			try
			{
				SpcfConfigurationManagerImpl manager = new SpcfConfigurationManagerImpl();
				// Null for both arguments makes the manager look for its meta configuration
				// itself, which here means the app config file of this domain.
				manager.Initialize(null, null);
				foreach (string id in moduleIds)
				{
					result += "[" + id + "]" + Entries(manager.GetConfiguration(id));
				}
				if (section != null)
				{
					// The handler's section object is cast to ISpcfImmutableConfiguration, so a
					// handler that returns another type ends in an InvalidCastException, which the
					// catch below reports.
					result += "[" + section + "]" + Entries((ISpcfImmutableConfiguration) ConfigurationManager.GetSection(section));
				}
			}
			catch (Exception e)
			{
				// Catching every exception turns a failure into plain text, so it comes back
				// across the domain boundary just like a result.
				result += e.GetType().Name + ": " + e.Message;
			}
			return result;
		}

		private static string Entries(ISpcfImmutableConfiguration config)
		{
			string result = "";
			ISpcfIterator<string> keys = config.Keys;
			while (keys.HasNext())
			{
				string key = keys.Next();
				// Each entry is written as " key=value" in the order Keys gives, so module m
				// holding k=v yields "[m] k=v".
				result += " " + key + "=" + config.GetString(key);
			}
			return result;
		}
	}

	public class AppConfigTests
	{
		private const string Handlers = "Intuit.Spc.Foundations.PrimarySpecific.Config.";

		private static string ReadIn(string configuration, string section, params string[] moduleIds)
		{
			AppDomainSetup setup = new AppDomainSetup();
			// The new domain shares this domain's base directory, so it can load the test assembly
			// and the handler assembly named in the config.
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = TestFiles.Write(TestFiles.NewFolder(), "app.config", "<configuration>" + configuration + "</configuration>");
			AppDomain domain = AppDomain.CreateDomain("app config", null, setup);
			try
			{
				// CreateInstanceAndUnwrap gives a proxy to a runner that lives in the other
				// domain; the runner must therefore be a MarshalByRefObject.
				AppConfigRunner runner = (AppConfigRunner) domain.CreateInstanceAndUnwrap(typeof(AppConfigRunner).Assembly.FullName, typeof(AppConfigRunner).FullName);
				return runner.Read(section, moduleIds);
			}
			finally
			{
				// The domain is unloaded even when Read throws, so no test leaves its domain
				// behind.
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void ReadsTheMetaConfigSection()
		{
			string file = TestFiles.Write(TestFiles.NewFolder(), "a.xml", "<a>" + TestFiles.Entries("k", "v") + "</a>");

			string read = ReadIn("<configSections><section name='SpcfMetaConfig' type='" + Handlers + "MetaData.SpcfMetaConfigSectionHandler, Spcf.Config'/></configSections>"
				+ "<SpcfMetaConfig><meta-config><module id='m'><xml file='" + file + "'/></module></meta-config></SpcfMetaConfig>", null, "m");

			Assert.Equal("[m] k=v", read);
		}

		[Fact]
		public void ReadsEachSectionOfTheConfigSectionGroupAsAModule()
		{
			// The fragment closes the name attribute and the element, so "<section name='db" +
			// section forms a whole section element.
			string section = "' type='" + Handlers + "Xml.SpcfConfigSectionHandler, Spcf.Config'/>";

			string read = ReadIn("<configSections><sectionGroup name='SpcfConfig'><section name='db" + section + "<section name='mail" + section + "</sectionGroup></configSections>"
				+ "<SpcfConfig><db>" + TestFiles.Entries("host", "h") + "</db><mail>" + TestFiles.Entries("from", "f", "to", "t") + "</mail></SpcfConfig>",
				"SpcfConfig/mail", "db", "mail");

			// Each section of the group is answered as a module named after the section, and
			// GetSection on "SpcfConfig/mail" returns the same entries in the same order.
			Assert.Equal("[db] host=h[mail] from=f to=t[SpcfConfig/mail] from=f to=t", read);
		}

		[Fact]
		public void RefusesAFileWithNeither()
		{
			// StartsWith is used because the message goes on past the quoted part.
			Assert.StartsWith("SpcfCannotLoadMetaConfigException: No default meta configuration found (neither 'SpcfMetaConfig' nor 'SpcfConfig' is present)",
				ReadIn("<appSettings/>", null));
		}
	}
}
