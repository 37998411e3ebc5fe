/*
 * Tests how $$m.name$$ references are expanded: in the meta configuration text, in module entries
 * and in SpcfConfigUtils.ExpandConstant directly. They pin down which exception each kind of
 * unknown reference raises, and that a constant's value is inserted exactly as written.
 */
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Xunit;

namespace Spcf.Config.Tests
{
	public class ConstantsTests
	{
		private const string StringsWithConstants = "<stringResource resourceName='Spcf.Config.Tests.StringsWithConstants' resourceAssembly='Spcf.Config.Tests'/>";

		[Fact]
		public void ExpandsReferencesInModuleEntriesAndInTheMetaConfigText()
		{
			string folder = TestFiles.NewFolder();
			// The value of root holds a backslash and "$1", which must come through unchanged. In
			// SpcfStringBuilder.ReplaceAll's replacement syntax they would mean an escape and
			// group 1.
			TestFiles.Write(folder, "constants.xml", "<c>" + TestFiles.Entries("root", @"C:\dir\pay$1", "app", "shop") + "</c>");
			// Both the key and the value hold references, so this entry is read as shop.path =
			// C:\dir\pay$1\x.
			TestFiles.Write(folder, "entries.xml", "<e>" + TestFiles.Entries("$$m.app$$.path", @"$$m.root$$\x") + "</e>");
			SpcfInMemoryConfiguration metaConfigConstants = new SpcfInMemoryConfiguration();
			// dir serves only the meta configuration text, where $$m.dir$$ names the folder of
			// both files.
			metaConfigConstants.SetString("dir", folder);

			SpcfConfigurationManagerImpl manager = new SpcfConfigurationManagerImpl();
			manager.Initialize("<meta-config><constants><xml file='$$m.dir$$/constants.xml'/></constants>"
				+ "<module id='m'><xml file='$$m.dir$$/entries.xml'/>" + StringsWithConstants + "</module></meta-config>", metaConfigConstants);
			ISpcfImmutableConfiguration config = manager.GetConfiguration("m");

			Assert.Equal(@"C:\dir\pay$1\x", config.GetString("shop.path"));
			// This entry comes from the embedded string resource, the module's second provider.
			Assert.Equal("Title of shop", config.GetString("shop.title"));
		}

		[Fact]
		public void RefusesUnknownReferences()
		{
			string file = TestFiles.Write(TestFiles.NewFolder(), "entries.xml", "<e>" + TestFiles.Entries("k", "$$m.nosuch$$") + "</e>");
			SpcfConfigurationManagerImpl manager = TestFiles.Manager("<module id='m'><xml file='" + file + "'/></module>");
			// An unknown reference in a module entry shows up only when the module is loaded, as
			// SpcfConfigInvalidException.
			Assert.Throws<SpcfConfigInvalidException>(() => manager.GetConfiguration("m"));

			// Here the constants are an empty set rather than null, since with null constants
			// ExpandConstant leaves a reference unchanged.
			Assert.Throws<SpcfMetaConfigEntryInvalidException>(() => new SpcfConfigurationManagerImpl().Initialize(
				"<meta-config><module id='m'><xml file='$$m.nosuch$$'/></module></meta-config>", new SpcfInMemoryConfiguration()));
		}

		[Fact]
		public void ExpandConstantRules()
		{
			SpcfInMemoryConfiguration constants = new SpcfInMemoryConfiguration();
			constants.SetString("a", @"\$0$1\");
			constants.SetString("b", "B");

			Assert.Equal(@"[\$0$1\|B]", SpcfConfigUtils.ExpandConstant(constants, "[$$m.a$$|$$m.b$$]"));
			Assert.Equal("B B", SpcfConfigUtils.ExpandConstant(constants, "$$m.b$$ $$m.b$$"));
			// A single unknown reference makes the whole result null, even though b is known.
			Assert.Null(SpcfConfigUtils.ExpandConstant(constants, "$$m.b$$ $$m.c$$"));
			Assert.Equal("$$m.c$$", SpcfConfigUtils.ExpandConstant(null, "$$m.c$$"));
		}
	}
}
