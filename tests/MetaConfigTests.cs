/*
 * Feeds broken meta-config bodies to the manager and checks that each is rejected during
 * Initialize, with an exact exception type and a distinctive message fragment.
 */
using System;
using Intuit.Spc.Foundations.Primary.Config;
using Xunit;

namespace Spcf.Config.Tests
{
	public class MetaConfigTests
	{
		/// <summary>
		/// A valid provider element that each case reuses, so that each case breaks only one rule.
		/// Its file does not need to exist, because these failures are expected while the meta
		/// configuration is parsed, before any configuration is requested.
		/// </summary>
		private const string Xml = "<xml file='a.xml'/>";

		[Theory]
		[InlineData("", typeof(SpcfMetaConfigEntryMissingException), "No modules found in meta configuration.")]
		[InlineData("<constants>" + Xml + "</constants><constants>" + Xml + "</constants><module id='m'>" + Xml + "</module>",
			typeof(SpcfMetaConfigEntryMissingException), "More than one constant tag")]
		[InlineData("<module id='m'>" + Xml + "</module><module id='m'>" + Xml + "</module>",
			typeof(SpcfMetaConfigEntryInvalidException), "Duplicate module id found in meta configuration: m")]
		[InlineData("<module>" + Xml + "</module>", typeof(SpcfMetaConfigEntryMissingException), "'id' is a required attribute for node <module>.")]
		[InlineData("<module id='m'/>", typeof(SpcfMetaConfigEntryMissingException), "At least one configuration provider is required")]
		[InlineData("<module id='m'><xml/></module>", typeof(SpcfMetaConfigEntryMissingException), "'file' is a required attribute for node <xml>.")]
		[InlineData("<module id='m'><custom/></module>", typeof(SpcfMetaConfigEntryMissingException), "'providerClass' is a required attribute for node <custom>.")]
		[InlineData("<module id='m'><xml file='a.xml'><property name='p'/></xml></module>",
			typeof(SpcfMetaConfigEntryMissingException), "'value' is a required attribute for node <property>.")]
		[InlineData("<module id='m'>" + Xml + "<file/></module>", typeof(SpcfMetaConfigEntryInvalidException), "Unrecognized element found: <file>")]
		[InlineData("<module id='m' name='n'>" + Xml + "</module>", typeof(SpcfMetaConfigEntryInvalidException), "Unrecognized attribute found: 'name'")]
		public void RefusesEachMistakeWithItsOwnMessage(string body, Type exceptionType, string words)
		{
			// ThrowsAny lets any subclass through, so that IsType can then demand the exact class.
			// The throw has to come from building the manager itself, since GetConfiguration is
			// never called.
			Exception e = Assert.ThrowsAny<SpcfConfigModuleException>(() => TestFiles.Manager(body));

			Assert.IsType(exceptionType, e);
			Assert.Contains(words, e.Message);
		}
	}
}
