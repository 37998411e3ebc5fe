/*
 * Exercises the XML file provider through manager modules and directly through the factory. It
 * covers loading the root, a named child node, an absolute node path or an optional missing file,
 * reading an embedded resource, and storing entries back under a node. It also covers resolving
 * relative file names and the exception and message for each kind of bad file. Each test writes
 * its inputs into a fresh temporary folder.
 */
using System;
using System.IO;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;
using Xunit;

namespace Spcf.Config.Tests
{
	public class XmlProviderTests
	{
		/// <summary>
		/// Builds a provider from hand-set metadata without a manager, for tests that need Store or
		/// a direct Load(null).
		/// </summary>
		private static ISpcfConfigurationProvider Provider(string file, string node, bool optional)
		{
			XmlConfigProvider meta = new XmlConfigProvider();
			meta.File = file;
			meta.Node = node;
			meta.Optional = optional;
			return SpcfConfigurationProviderFactory.GetConfigurationProvider(meta);
		}

		[Fact]
		public void LoadsTheRootANamedNodeAndAnOptionalMissingFile()
		{
			string folder = TestFiles.NewFolder();
			string root = TestFiles.Write(folder, "root.xml", "<app>" + TestFiles.Entries("top", "1") + "</app>");
			// The html entry holds markup, and the test expects its inner XML back as text, not
			// just the word bold.
			string file = TestFiles.Write(folder, "a.xml", "<app><group><entry key='html'><b>bold</b></entry></group><other>"
				+ TestFiles.Entries("k", "other") + "</other></app>");

			SpcfConfigurationManagerImpl manager = TestFiles.Manager("<module id='root'><xml file='" + root + "'/></module>"
				+ "<module id='named'><xml file='" + file + "' node='group'/></module>"
				+ "<module id='xpath'><xml file='" + file + "' node='/app/other'/></module>"
				+ "<module id='missing'><xml file='" + folder + "/none.xml' optional='true'/></module>");

			Assert.Equal("1", manager.GetConfiguration("root").GetString("top"));
			Assert.Equal("<b>bold</b>", manager.GetConfiguration("named").GetString("html"));
			Assert.Equal("other", manager.GetConfiguration("xpath").GetString("k"));
			Assert.False(manager.GetConfiguration("missing").Keys.HasNext());
		}

		[Fact]
		public void LoadsAnEmbeddedResource()
		{
			ISpcfImmutableConfiguration config = TestFiles.Manager("<module id='e'><xml file='Spcf.Config.Tests.Embedded.xml' node='colors'"
				+ " embedded='true' embeddedAssembly='Spcf.Config.Tests'/></module>").GetConfiguration("e");

			Assert.Equal("blue", config.GetString("sky"));
			Assert.Equal("green", config.GetString("grass"));
		}

		[Fact]
		public void StoresUnderTheNodeAndCreatesAnOptionalMissingFile()
		{
			string folder = TestFiles.NewFolder();
			string file = TestFiles.Write(folder, "a.xml", "<app><keep>" + TestFiles.Entries("k", "kept") + "</keep><set>" + TestFiles.Entries("old", "1") + "</set></app>");
			SpcfInMemoryConfiguration config = new SpcfInMemoryConfiguration();
			config.SetString("new", "2");

			// Storing replaces the entries under set: old is gone afterward, while the sibling
			// keep node is left as it was.
			Provider(file, "set", false).Store(config);
			// created.xml does not exist yet; because this provider is optional, Store creates it
			// with a settings node. It is reloaded below as non-optional, which succeeds only if
			// the file now exists.
			Provider(folder + "/created.xml", "settings", true).Store(config);

			ISpcfConfiguration stored = Provider(file, "set", false).Load(null);
			Assert.Equal("2", stored.GetString("new"));
			Assert.False(stored.ContainsKey("old"));
			Assert.Equal("kept", Provider(file, "keep", false).Load(null).GetString("k"));
			Assert.Equal("2", Provider(folder + "/created.xml", "settings", false).Load(null).GetString("new"));
		}

		[Fact]
		public void ResolvesRelativeFileNamesAgainstTheApplicationBaseAndRefusesTilde()
		{
			// Relative names resolve against the application base directory, and the padded input
			// shows that surrounding spaces are trimmed.
			string expected = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf/a.xml"));

			Assert.Equal(expected, SpcfConfigUtils.GetConfigurationFilePath(" conf/a.xml "));
			Assert.Equal(expected, ConfigUtils.GetConfigurationFilePath("conf/a.xml"));
			// A leading ~ is refused by both utility classes, and building a provider reports it
			// as an invalid meta-config entry instead.
			Assert.Throws<NotSupportedException>(() => SpcfConfigUtils.GetConfigurationFilePath("~/a.xml"));
			Assert.Throws<NotSupportedException>(() => ConfigUtils.GetConfigurationFilePath("~/a.xml"));
			Assert.Throws<SpcfMetaConfigEntryInvalidException>(() => Provider("~/a.xml", null, true));
		}

		[Theory]
		[InlineData(null, null, "does not exist or can not be read")]
		[InlineData("<app><entry key='a'>1</entry>", null, "malformed/invalid Xml")]
		[InlineData("<app><item key='a'>1</item></app>", null, "unrecognized node <item> under <app>")]
		[InlineData("<app><entry>1</entry></app>", null, "missing required 'key' attribute")]
		[InlineData("<app/>", "group", "Unable to find the specified configuration parent node <group>")]
		[InlineData("<app><group/><group/></app>", "group", "appears more than once")]
		public void RefusesABadFile(string content, string node, string words)
		{
			string folder = TestFiles.NewFolder();
			// Null content means no file is written, giving the missing-file case.
			string file = content == null ? Path.Combine(folder, "none.xml") : TestFiles.Write(folder, "a.xml", content);
			string nodeAttribute = node == null ? "" : " node='" + node + "'";

			Exception e = Assert.ThrowsAny<SpcfConfigModuleException>(
				() => TestFiles.Manager("<module id='m'><xml file='" + file + "'" + nodeAttribute + "/></module>").GetConfiguration("m"));

			// Only the missing file counts as a meta-config error; every fault inside an existing
			// file is a configuration error. The malformed case lacks the closing root tag.
			Assert.IsType(content == null ? typeof(SpcfMetaConfigEntryInvalidException) : typeof(SpcfConfigInvalidException), e);
			Assert.Contains(words, e.Message);
		}
	}
}
