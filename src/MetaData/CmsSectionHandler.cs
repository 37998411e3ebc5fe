/*
 * Holds two handlers for sections of the application configuration file. The SpcfMetaConfig
 * handler returns the section's inner XML as a raw string, which is deserialized later. The
 * SpcfConfig group handler turns each section element into a configuration tied to the default
 * application configuration file.
 */
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config.Xml;
using Intuit.Spc.Foundations.Primary.Config.Util;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData
{
	/// <summary>
	/// <para>
	/// See SpcfConfigurationManagerImpl class
	/// </para>
	/// </summary>
	public class SpcfMetaConfigSectionHandler : IConfigurationSectionHandler
	{
		public const string SectionName = "SpcfMetaConfig";

		public SpcfMetaConfigSectionHandler()
		{
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			// A null section yields null, the value the manager tests before it falls back to the
			// SpcfConfig section group.
			if (section == null)
			{
				return null;
			}
			return section.InnerXml;
		}

	}
}

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.Xml
{
	/// <summary>
	/// Converts a section of the SpcfConfig section group into a configuration
	/// </summary>
	public class SpcfConfigSectionHandler : IConfigurationSectionHandler
	{
		public const string SectionGroupName = "SpcfConfig";

		public SpcfConfigSectionHandler()
		{
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			ISpcfConfiguration configuration = null;
			// A section node that is not an element yields a null configuration rather than an
			// error.
			XmlElement element = section as XmlElement;
			if (element != null)
			{
				configuration = SpcfNameValueXmlConfigImpl.ConvertXmlElementToConfiguration(element, SpcfConfigUtils.GetDefaultApplicationConfigurationFile(), null);
			}
			return configuration;
		}
	}
}
