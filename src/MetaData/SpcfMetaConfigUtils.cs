/*
 * Provides helpers for the meta configuration. Required-attribute checks build a message and
 * throw. Handlers turn any element or attribute that XmlSerializer does not recognize into an
 * SpcfMetaConfigEntryInvalidException that carries its position. A fallback builds a meta
 * configuration straight from the application configuration file: it scans the sections declared
 * under the SpcfConfig section group and creates one module per section, each holding a single xml
 * provider that points at that section's node in the same file.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using Intuit.Spc.Foundations.Primary.Config;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData
{
	/// <summary>
	/// Helper methods for reading and validating the meta configuration
	/// </summary>
	internal class SpcfMetaConfigUtils
	{
		/// <summary>
		/// Selects each child of the sectionGroup whose name, with surrounding whitespace ignored,
		/// is SpcfConfig; each match is one section declaration.
		/// </summary>
		private static readonly string SpcfCmsSectionGroupXPath = string.Format("/configuration/configSections/sectionGroup[normalize-space(@name)='{0}']/*", Xml.SpcfConfigSectionHandler.SectionGroupName);

		/// <summary>
		/// Prefix of the path to a section's content; for example, a section named Logging gives
		/// /configuration/SpcfConfig/Logging.
		/// </summary>
		private static readonly string SpcfConfigXpathPrefix = string.Format("/configuration/{0}/", Xml.SpcfConfigSectionHandler.SectionGroupName);

		public SpcfMetaConfigUtils()
		{
		}

		/// <summary>
		/// Blank values count as missing, and the exception is keyed by the attribute name rather
		/// than the node name.
		/// </summary>
		internal static void CheckRequiredAttribute(string attrValue, string attrName, string nodeName)
		{
			if (SpcfConfigUtils.IsStringBlank(attrValue))
			{
				string message = ConstructMissingRequiredAttributeMessage(attrName, nodeName);
				throw new SpcfMetaConfigEntryMissingException(attrName, message);
			}
		}

		internal static string ConstructMissingRequiredAttributeMessage(string attrName, string nodeName)
		{
			// The 39 reserved characters are the fixed text: the opening quote, the 36-character
			// middle piece and the closing '>.'; for example, id and module give 'id' is a
			// required attribute for node <module>.
			StringBuilder buf = new StringBuilder(attrName.Length + nodeName.Length + 39);
			buf.Append("'");
			buf.Append(attrName == null ? "" : attrName);
			buf.Append("' is a required attribute for node <");
			buf.Append(nodeName == null ? "" : nodeName);
			buf.Append(">.");
			return buf.ToString();
		}

		/// <summary>
		/// Throwing from the event stops deserialization at the first unknown element;
		/// DeserializeMetaConfig looks for this exception as the inner exception of what the
		/// serializer throws and reports its message.
		/// </summary>
		internal static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
		{
			string parentName = "";
			if (e.Element.ParentNode != null)
			{
				parentName = e.Element.ParentNode.Name;
			}
			StringBuilder buf = new StringBuilder("Unrecognized element found: <");
			buf.Append(e.Element.Name);
			buf.Append("> is not a valid child of <");
			buf.Append(parentName);
			buf.Append(">.  LineNumber: ");
			buf.Append(e.LineNumber);
			buf.Append(", LinePosition: ");
			buf.Append(e.LinePosition);
			throw new SpcfMetaConfigEntryInvalidException(buf.ToString());
		}

		internal static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
			string parentName = "";
			if (e.Attr.OwnerElement != null)
			{
				parentName = e.Attr.OwnerElement.Name;
			}
			StringBuilder buf = new StringBuilder("Unrecognized attribute found: '");
			buf.Append(e.Attr.Name);
			buf.Append("' is not a valid attribute of <");
			buf.Append(parentName);
			buf.Append(">.  LineNumber: ");
			buf.Append(e.LineNumber);
			buf.Append(", LinePosition: ");
			buf.Append(e.LinePosition);
			throw new SpcfMetaConfigEntryInvalidException(buf.ToString());
		}

		/// <summary>
		/// Builds a meta configuration with one XML module per section of the SpcfConfig
		/// section group declared in the application configuration file.
		/// </summary>
		protected internal static MetaConfig GetMetaConfigFromAppConfigFile(string appConfigFile)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTD declarations are skipped rather than processed, so a DOCTYPE in the file does
			// not stop the read.
			settings.DtdProcessing = DtdProcessing.Ignore;
			XPathDocument document;
			// The reader is closed once the XPathDocument holds the whole file in memory, so later
			// navigation needs no open file.
			using (XmlReader reader = XmlReader.Create(appConfigFile, settings))
			{
				document = new XPathDocument(reader);
			}
			XPathNavigator navigator = document.CreateNavigator();
			XPathNodeIterator sections = navigator.Select(SpcfCmsSectionGroupXPath);
			// Having no declared sections is fatal, because the manager reaches this method only
			// after both other sources yielded nothing.
			if (sections.Count == 0)
			{
				string msg = string.Format("No default meta configuration found (neither '{0}' nor '{1}' is present) in the application configuration file: {2}",
					SpcfMetaConfigSectionHandler.SectionName, Xml.SpcfConfigSectionHandler.SectionGroupName, appConfigFile);
				throw new SpcfCannotLoadMetaConfigException(msg);
			}
			MetaConfig metaConfig = new MetaConfig();
			while (sections.MoveNext())
			{
				// The declared name becomes both the module id and the last step of the provider's
				// node path.
				string sectionName = sections.Current.GetAttribute("name", "");
				Module module = new Module();
				module.Id = sectionName;
				XmlConfigProvider configProvider = CreateXmlConfigProvider(appConfigFile, sectionName);
				module.ConfigProviders.Add(configProvider);
				metaConfig.Modules.Add(module);
			}
			return metaConfig;
		}

		/// <summary>
		/// Only file and node are set, so the provider keeps its default class name and leaves
		/// embedded false.
		/// </summary>
		private static XmlConfigProvider CreateXmlConfigProvider(string configFile, string nodeName)
		{
			XmlConfigProvider configProvider = new XmlConfigProvider();
			configProvider.Node = SpcfConfigXpathPrefix + nodeName;
			configProvider.File = configFile;
			return configProvider;
		}
	}
}
