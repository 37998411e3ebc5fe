/*
 * Builds an in-memory meta configuration from an application config file, and supplies the error
 * reporting used while reading it. GetMetaConfigFromAppConfigFile loads the file, finds the
 * section declarations under the SpcfConfig section group, and turns each declared name into a
 * Module. Each Module gets one XmlConfigProvider that points back at the same file under
 * /configuration/SpcfConfig/<name>. The unknown-element and unknown-attribute handlers throw
 * SpcfMetaConfigEntryInvalidException naming the offending item, its parent and its line position.
 * CheckRequiredAttribute throws when a value is null, empty or whitespace.
 */
namespace Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData {
  using System;
  using System.IO;
  using System.Text;
  using System.Xml.XPath;
  using System.Xml.Serialization;

  using Intuit.Spc.Foundations.Primary.Config;

  public class MetaConfigUtils {
    static readonly string SpcfCmsSectionGroupXPath = String.Format("/configuration/configSections/sectionGroup[normalize-space(@name)='{0}']/*", "SpcfConfig");
    /// <summary>
    /// The prefix ends with a slash so appending a module id yields a full path, e.g. "abc" gives
    /// "/configuration/SpcfConfig/abc".
    /// </summary>
    static readonly string SpcfConfigXpathPrefix = String.Format("/configuration/{0}/", "SpcfConfig");

    internal static void CheckRequiredAttribute(string attrValue, string attrName, string nodeName) {
      if (ConfigUtils.IsStringBlank(attrValue)) {
        String msg = ConstructMissingRequiredAttributeMessage(attrName, nodeName);
        throw new SpcfMetaConfigEntryMissingException(attrName, msg);
      }
    }

    internal static string ConstructMissingRequiredAttributeMessage(String attrName, String nodeName) {
      // The constant 39 covers the fixed text appended below; null names count as zero length and
      // are written as empty text.
      StringBuilder buf = new StringBuilder((attrName == null ? 0 : attrName.Length) + (nodeName == null ? 0 : nodeName.Length) + 39);
      buf.Append("'");
      buf.Append(attrName == null ? "" : attrName);
      buf.Append("' is a required attribute for node <");
      buf.Append(nodeName == null ? "" : nodeName );
      buf.Append(">.");
      return buf.ToString();
    }

    /// <summary>
    /// Has the XmlSerializer UnknownElement event signature; throwing stops deserialization at the
    /// first unexpected element instead of letting it be skipped.
    /// </summary>
    internal static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
    {
      string parentNodeName = "";
      if (e.Element.ParentNode != null) {
        parentNodeName = e.Element.ParentNode.Name;
      }

      StringBuilder buf = new StringBuilder("Unrecognized element found: <");
      buf.Append(e.Element.Name);
      buf.Append("> is not a valid child of <");
      buf.Append(parentNodeName);
      buf.Append(">.");
      buf.Append("  LineNumber: ");
      buf.Append(e.LineNumber);
      buf.Append(", LinePosition: ");
      buf.Append(e.LinePosition);
  
      throw new SpcfMetaConfigEntryInvalidException(buf.ToString());
    }
    internal static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
    {
      string parentNodeName = "";
      if (e.Attr.OwnerElement != null) {
        parentNodeName = e.Attr.OwnerElement.Name;
      }

      StringBuilder buf = new StringBuilder("Unrecognized attribute found: '");
      buf.Append(e.Attr.Name);
      buf.Append("' is not a valid attribute of <");
      buf.Append(parentNodeName);
      buf.Append(">.");
      buf.Append("  LineNumber: ");
      buf.Append(e.LineNumber);
      buf.Append(", LinePosition: ");
      buf.Append(e.LinePosition);
  
      throw new SpcfMetaConfigEntryInvalidException(buf.ToString());

    }

    protected internal static MetaConfig GetMetaConfigFromAppConfigFile(string appConfigFile)
    {
      XPathDocument doc = new XPathDocument(appConfigFile);
      XPathNavigator nav = doc.CreateNavigator();

      XPathNodeIterator nodeIter = nav.Select(SpcfCmsSectionGroupXPath);
      // Zero means either no SpcfConfig section group exists or the group declares no sections.
      if (nodeIter.Count == 0) {
        string errMsg = String.Format("No default meta configuration found (neither '{0}' nor '{1}' is present) in the application configuration file: {2}", "SpcfMetaConfig", "SpcfConfig", appConfigFile);
        throw new SpcfCannotLoadMetaConfigException(errMsg);
      }

      MetaConfig metaConfig = new MetaConfig();
      
      while (nodeIter.MoveNext()) {
        // GetAttribute returns an empty string when name is missing, so such a module still gets
        // added with an empty id and a node path ending in the slash.
        String moduleId = nodeIter.Current.GetAttribute("name", "");
        
        Module module = new Module();
        module.Id = moduleId;

        XmlConfigProvider configProvider = CreateXmlConfigProvider(appConfigFile, moduleId);
        module.ConfigProviders.Add(configProvider);

        metaConfig.Modules.Add(module);
      }

      return metaConfig;

    }

    // ----------------------------------------------------------------------------
    // Private members
    // ----------------------------------------------------------------------------
    private static XmlConfigProvider CreateXmlConfigProvider(string configFile, string nodeName)
    {
      XmlConfigProvider provider = new XmlConfigProvider();

      provider.Node = SpcfConfigXpathPrefix + nodeName;
      provider.File = configFile;
      return provider;
    }



  }

}
