/*
 * Checks the string-resource provider. Entries come from a resource embedded in the test assembly.
 * A wrong resource name passes initialization and fails only when the module's configuration is
 * requested. A missing resourceAssembly attribute fails at initialization, and storing is refused.
 */
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;
using Xunit;

namespace Spcf.Config.Tests
{
	public class StringResourceTests
	{
		[Fact]
		public void GivesAllEntriesOfAnEmbeddedResource()
		{
			ISpcfImmutableConfiguration config = TestFiles.Manager(
				"<module id='s'><stringResource resourceName='Spcf.Config.Tests.Strings' resourceAssembly='Spcf.Config.Tests'/></module>").GetConfiguration("s");

			Assert.Equal("Hello", config.GetString("greeting"));
			Assert.Equal("Goodbye", config.GetString("farewell"));
		}

		[Fact]
		public void RefusesAMissingResourceAndAMissingAssemblyAndStore()
		{
			SpcfConfigurationManagerImpl manager = TestFiles.Manager(
				"<module id='s'><stringResource resourceName='Spcf.Config.Tests.NoSuch' resourceAssembly='Spcf.Config.Tests'/></module>");
			// The bad resource name survived Initialize above and surfaces here as a load error.
			SpcfProviderLoadException e = Assert.Throws<SpcfProviderLoadException>(() => manager.GetConfiguration("s"));
			Assert.Contains("Make sure the resource name and resource assembly are correct", e.Message);

			// Without resourceAssembly, the failure comes during Initialize and not later.
			Assert.Throws<SpcfMetaConfigEntryMissingException>(() => TestFiles.Manager("<module id='s'><stringResource resourceName='Strings'/></module>"));

			// Builds the provider straight from metadata through the factory, bypassing the
			// manager, so that Store can be called on it.
			StringResourceConfigProvider meta = new StringResourceConfigProvider();
			meta.ResourceName = "Spcf.Config.Tests.Strings";
			meta.ResourceAssembly = "Spcf.Config.Tests";
			ISpcfConfigurationProvider provider = SpcfConfigurationProviderFactory.GetConfigurationProvider(meta);
			Assert.Throws<SpcfProviderUpdateUnsupportedException>(() => provider.Store(new SpcfInMemoryConfiguration()));
		}
	}
}
