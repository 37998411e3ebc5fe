using System.Reflection;
using System.Text;
using System.Xml;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PortabilitySpecific.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.Xml
{
	/// <summary>
	/// 	<para> Responsible for loading and storing configuration from and to a
	/// NameValueXmlFileConfigurationFile.</para>
	/// </summary>
	/// <remarks>
	/// 	<para> This implementation does not do any caching and validate the file
	/// timestamp.  Therefore for high performance applications, the application
	/// programmer should not use this every time when wanting to retrieve a
	/// configuration value. Instead, the application programmer should store the
	/// loaded instance of the SpcfConfiguration in a class static member the first time
	/// and leave it there to be reused later. Most users should not need to use this
	/// class.  It is intended to be a helper to or an underlying implementation of
	/// the SpcfConfigurationProvider.</para>
	/// 	<para> An example Xml configuration file looks like the following:
	/// <code>
	/// 							&lt;?xml version="1.0" encoding="UTF-8"?&gt;
	/// 							&lt;application&gt;
	/// 								&lt;users&gt;
	/// 									&lt;entry key="app.user"&gt;A user login name&lt;/entry&gt;
	/// 									&lt;entry key="app.userPassword"&gt;The password for the user login name&lt;/entry&gt;
	/// 								&lt;/users&gt;
	/// 								&lt;urls&gt;
	/// 									&lt;entry key="app.url"&gt;A URL&lt;/entry&gt;
	/// 									&lt;entry key="app.core.urls.spc"&gt;Another URL&lt;/entry&gt;
	/// 								&lt;/urls&gt;
	/// 							&lt;/application&gt;
	/// </code>
	/// 	</para>
	/// </remarks>
	public class SpcfNameValueXmlConfigImpl
	{
		private readonly string ConfigurationFile;
		/// <summary>
		/// Instances are cached per file name, or per resource name plus assembly name, for the
		/// life of the process. This Hashtable is locked during lookup and insert.
		/// </summary>
		private static readonly System.Collections.Hashtable Instances = new System.Collections.Hashtable();
		private static readonly char[] XPathChars = new char[]{'/', '*', '[', ']', '@', '='};
		
		/// <summary>
		/// SpcfNameValueXmlConfigImpl constructor. This SpcfNameValueXmlConfigImpl works with the
		/// specified file.
		///
		/// </summary>
		/// <param name="configFile">The full path of the configuration file, the
		/// SpcfNameValueXmlConfigImpl actually works with</param>
		private SpcfNameValueXmlConfigImpl(string configFile)
		{
			this.ConfigurationFile = configFile;
		}
		
		/// <summary>
		/// Returns the cached instance for the exact fileName string. Names that differ only in
		/// case or form get separate instances.
		/// </summary>
		internal static Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl GetInstance(string fileName)
		{
			Intuit.Spc.Foundations.Portability.SpcfParamValidator.CheckIsNotNullOrEmptyString(fileName, "fileName");
			lock (SpcfNameValueXmlConfigImpl.Instances)
			{
				Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl result = SpcfNameValueXmlConfigImpl.Instances[fileName] as Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl;
				if (result == null)
				{
					result = new Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl(fileName);
					SpcfNameValueXmlConfigImpl.Instances.Add(fileName, result);
				}
				return result;
			}
		}
		
		/// <summary>
		/// Get an instance of SpcfNameValueXmlConfigImpl.
		///
		/// </summary>
		/// <param name="resourceFileName">The name of the embedded resource holding the configuration, the
		/// SpcfNameValueXmlConfigImpl actually works with</param>
		/// <param name="embeddedAssembly">The assembly that contains the embedded resource</param>
		/// <returns> an instance of SpcfNameValueXmlConfigImpl</returns>
		///
		/// <exception cref="SpcfParamException">If any parameter is invalid.</exception>
		internal static Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl GetInstance(string resourceFileName, string embeddedAssembly)
		{
			Intuit.Spc.Foundations.Portability.SpcfParamValidator.CheckIsNotNullOrEmptyString(resourceFileName, "resourceFileName");
			Intuit.Spc.Foundations.Portability.SpcfParamValidator.CheckIsNotNullOrEmptyString(embeddedAssembly, "embeddedAssembly");
			// The cache key joins the two names by a NUL character, which no resource, assembly or
			// file name holds, so each pair has an instance of its own.
			lock (SpcfNameValueXmlConfigImpl.Instances)
			{
				Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl result = SpcfNameValueXmlConfigImpl.Instances[resourceFileName + "\0" + embeddedAssembly] as Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl;
				if (result == null)
				{
					// For embedded use, ConfigurationFile holds the manifest resource name rather than
					// a disk path.
					result = new Intuit.Spc.Foundations.PrimarySpecific.Config.Xml.SpcfNameValueXmlConfigImpl(resourceFileName);
					SpcfNameValueXmlConfigImpl.Instances.Add(resourceFileName + "\0" + embeddedAssembly, result);
				}
				return result;
			}
		}
		
		/// <summary>
		/// Load a configuration from an Xml configuration file.  The specified Xml
		/// must conform to the following rule:
		/// 1) it must contain only key/value pairs
		/// 2) key must be under the specified node, and the key nodes must be all
		/// child nodes of the same parent node.
		/// It does not take into consideration of any parent configurations.
		///
		/// </summary>
		/// <param name="nodeName">the name of the node which is the parent of all of configuration
		/// entry nodes. If null or blank, the root will be assumed to be the parent node.</param>
		/// <param name="optional">whether the configuration file must exist. If it does not exist and
		/// optional is true, an empty SpcfConfiguration object will be returned; otherwise,
		/// SpcfConfigurationInvalidException will be thrown.</param>
		/// <param name="configConstants"> the config constants that are used during the loading of this configuration</param>
		/// <returns> an non-null SpcfConfiguration instance loaded from the Xml configuration file.</returns>
		/// <exception cref="SpcfConfigInvalidException">If the configuration can not be loaded
		/// because of file not exist or optional is false, a SpcfConfigurationInvalidException will be thrown.</exception>
		internal Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration Load(string nodeName, bool optional, Intuit.Spc.Foundations.Primary.Config.ISpcfImmutableConfiguration configConstants)
		{
			Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration result = null;
			// The file is only allowed to be missing when optional is true. Otherwise a missing
			// file surfaces as an error from the load.
			if (optional && !System.IO.File.Exists(this.ConfigurationFile))
			{
				result = new Intuit.Spc.Foundations.Primary.Config.SpcfInMemoryConfiguration();
			}
			else
			{
				XmlDocument xmlDoc = LoadXmlDocumentFromFile();
				XmlElement configRoot = GetConfigurationNodeByName(xmlDoc, nodeName);
				result = SpcfNameValueXmlConfigImpl.ConvertXmlElementToConfiguration(configRoot, this.ConfigurationFile, configConstants);
			}
			
			return result;
		}
		
		/// <summary>
		/// Load a configuration from an embedded Xml configuration file.  The specified Xml
		/// must conform to the following rule:
		/// 1) it must contain only key/value pairs
		/// 2) key must be under the specified node, and the key nodes must be all
		/// child nodes of the same parent node.
		/// It does not take into consideration of any parent configurations.
		///
		/// </summary>
		/// <param name="nodeName">the name of the node which is the parent of all of configuration
		/// entry nodes. If null or blank, the root will be assumed to be the parent node.</param>
		/// <param name="optional">whether the configuration file must exist. If it does not exist and
		/// optional is true, an empty SpcfConfiguration object will be returned; otherwise,
		/// SpcfConfigurationInvalidException will be thrown.</param>
		/// <param name="configConstants"> the config constants that are used during the loading of this configuration</param>
		/// <returns> an non-null SpcfConfiguration instance loaded from the Xml configuration file.</returns>
		/// <exception cref="SpcfConfigInvalidException">If the configuration can not be loaded
		/// because of file not exist or optional is false, a SpcfConfigurationInvalidException will be thrown.</exception>
		internal Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration LoadFromAssembly(string nodeName, bool optional, Intuit.Spc.Foundations.Primary.Config.ISpcfImmutableConfiguration configConstants, string embeddedAssembly)
		{
			Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration result = null;
			string sXml = null;
			Assembly resourceAssembly = SpcfClassImpl.GetAssembly(embeddedAssembly);
			
			// GetManifestResourceStream returns null for an unknown name, which is reported here
			// as a meta-config error.
			using (System.IO.Stream resourceAsStream = resourceAssembly.GetManifestResourceStream(this.ConfigurationFile))
			{
				if (resourceAsStream == null)
				{
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException("Unable to load configuration from the resource file \"" + this.ConfigurationFile + "\" in the assembly \"" + embeddedAssembly + "\".");
				}
				using (System.IO.StreamReader streamReader = new System.IO.StreamReader(resourceAsStream))
				{
					sXml = streamReader.ReadToEnd();
				}
			}
			
			System.Xml.XmlDocument xmlDoc = LoadXmlDocumentFromString(sXml);
			System.Xml.XmlElement configRoot = GetConfigurationNodeByName(xmlDoc, nodeName);
			result = SpcfNameValueXmlConfigImpl.ConvertXmlElementToConfiguration(configRoot, this.ConfigurationFile, configConstants);
			
			return result;
		}
		
		/// <summary>
		/// Store a SpcfConfiguration instance into the configuration file as it is done
		/// in the Load method.
		///
		/// </summary>
		/// <param name="config">The non-null configuration instance to be stored.</param>
		/// <param name="nodeName">the name of the node which is the parent of all of Name-Value nodes.
		/// If null or empty, the root will be assumed to be the parent node.</param>
		/// <param name="optional">whether the configuration file must exist. If it does not exist and
		/// optional is true, it will be created. Otherwise, SpcfConfigurationInvalidException
		/// will be thrown.</param>
		/// <exception cref="SpcfConfigInvalidException">If the configuration can not be stored
		/// because of file not exist or optional is false.</exception>
		/// <exception cref="SpcfMetaConfigEntryInvalidException">If the parent configuration
		/// directory or directories for the configuration file does not exist and the configuration
		/// file must not be optional.</exception>
		internal void Store(Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration config, string nodeName, bool optional)
		{
			XmlDocument xmlDoc = null;
			XmlElement configRoot = null;
			// Locks on the path string instance. Only callers holding that same string object are
			// excluded from each other, which is why cached instances share one per name.
			lock (ConfigurationFile)
			{
				// if (the genericConfigurationFile does not exist and optional is true),
				// we create it in memory here and will save it later toward the end of this method.
				if (optional && !System.IO.File.Exists(this.ConfigurationFile))
				{
					xmlDoc = new XmlDocument();
					string rootName = SpcfConfigUtils.IsStringBlank(nodeName) ? "configuration" : nodeName;
					configRoot = xmlDoc.CreateElement(rootName);
					xmlDoc.AppendChild(configRoot);
				}
				else
				{
					xmlDoc = LoadXmlDocumentFromFile(); // xmlDoc should be loaded otherwise we don't have to save
					configRoot = GetConfigurationNodeByName(xmlDoc, nodeName);
				}
				
				// Replaces every child of the parent node, so entries on disk that are absent from
				// config are dropped.
				ConvertConfigurationToXmlNodes(configRoot, config);
				StoreXmlDocumentToFile(xmlDoc);
			}
		}
		
		private void ConvertConfigurationToXmlNodes(XmlElement configRoot, Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration config)
		{
			string configXml = null;
			try
			{
				configXml = SpcfNameValueXmlConfigImpl.ConvertConfigurationToXmlString(config);
				// Setting InnerXml reparses the text. Entries that do not parse are caught below and
				// reported as an invalid configuration.
				configRoot.InnerXml = configXml;
			}
			catch (System.Exception e)
			{
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("Can not convert configuration to Xml due to inavlid configuration entries. configXml=");
				errorString.Append(configXml == null ? "<null>" : configXml);
				errorString.Append(", error=");
				errorString.Append(e.Message);
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString());
			}
		}
		
		private static string ConvertConfigurationToXmlString(Intuit.Spc.Foundations.Primary.Config.ISpcfImmutableConfiguration config)
		{
			System.IO.StringWriter stringWriter = new System.IO.StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			xmlWriter.Formatting = System.Xml.Formatting.Indented;
			Intuit.Spc.Foundations.Portability.Collections.ISpcfIterator<string> keys = config.Keys;
			while (keys.HasNext())
			{
				string key = keys.Next();
				// Values are trimmed before writing. A null value would throw here.
				string value = config.GetString(key).Trim();
				xmlWriter.WriteStartElement("entry");
				xmlWriter.WriteAttributeString("key", key);
				// A value starting with '<' that reads back unchanged as markup is written unescaped.
				// Any other value is escaped as text.
				if (value.StartsWith("<") && SpcfNameValueXmlConfigImpl.IsXmlMarkup(value)) //then containing Xml
				{
					xmlWriter.WriteRaw(value); // should not be used if the Xml contained in the value is unknown
				}
				else //treat it as a string value
				{
					xmlWriter.WriteString(value);
				}
				xmlWriter.WriteFullEndElement();
			}
			xmlWriter.Close();
			return stringWriter.ToString();
		}
		
		/// <summary>
		/// Whether value parses as XML markup that gives back the same text, as a load would.
		/// </summary>
		private static bool IsXmlMarkup(string value)
		{
			XmlDocumentFragment fragment = new XmlDocument().CreateDocumentFragment();
			try
			{
				fragment.InnerXml = value;
			}
			catch (XmlException)
			{
				return false;
			}
			return fragment.InnerXml == value;
		}
		
		/// <summary>
		/// Only element children are read, so comments and text directly under the parent are
		/// skipped.
		/// </summary>
		internal static Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration ConvertXmlElementToConfiguration(XmlElement configRoot, string configFileName, Intuit.Spc.Foundations.Primary.Config.ISpcfImmutableConfiguration constants)
		{
			Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration props = new Intuit.Spc.Foundations.Primary.Config.SpcfInMemoryConfiguration();
			XmlNodeList entryNodes = configRoot.ChildNodes;
			int count = entryNodes.Count;
			for (int i = 0; i < count; i++)
			{
				XmlElement entry = entryNodes.Item(i) as XmlElement;
				if (entry != null)
				{
					ProcessConfigEntry(props, entry, configRoot.Name, configFileName, constants);
				}
			}
			return props;
		}
		
		internal static void ProcessConfigEntry(Intuit.Spc.Foundations.Primary.Config.ISpcfConfiguration config, XmlElement entry, string parentNodeName, string configFileName, Intuit.Spc.Foundations.Primary.Config.ISpcfImmutableConfiguration constants)
		{
			if (!entry.Name.Equals("entry"))
			{
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("Invalid configuration entry: unrecognized node <");
				errorString.Append(entry.Name);
				errorString.Append("> under <");
				errorString.Append(parentNodeName);
				errorString.Append("> in configuration file '");
				errorString.Append(configFileName);
				errorString.Append("'");
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString());
			}
			
			string key = entry.GetAttribute("key");
			if (SpcfConfigUtils.IsStringBlank(key))
			{
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("Invalid configuration entry: missing required 'key' attribute in one of the <entry> nodes under <");
				errorString.Append(parentNodeName);
				errorString.Append("> in configuration file '");
				errorString.Append(configFileName);
				errorString.Append("'");
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString());
			}
			
			string value = "";
			// A single text child keeps its decoded text. Mixed or element content keeps its raw
			// markup. An entry with no content yields "".
			if (entry.ChildNodes.Count == 1 && entry.ChildNodes.Item(0) is System.Xml.XmlText)
			{
				value = entry.InnerText;
			}
			else if (entry.ChildNodes.Count > 0)
			{
				value = entry.InnerXml;
			}
			
			//expand the constant on the name and value
			if (constants != null)
			{
				string expandedName = SpcfConfigUtils.ExpandConstant(constants, key);
				string expandedValue = SpcfConfigUtils.ExpandConstant(constants, value);
				// The key is checked before expansion and the expanded result is stored. An
				// unknown constant in either the key or the value fails the whole load.
				if (expandedName == null || expandedValue == null)
				{
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(key, value, "The configuration key or value contains an invalid constant reference.");
				}
				key = expandedName;
				value = expandedValue;
			}
			
			//store the value
			config.SetString(key, value.Trim());
		}
		
		private XmlElement GetConfigurationNodeByName(XmlDocument doc, string nodeName)
		{
			XmlElement configRoot = doc.DocumentElement;
			
			if (configRoot == null)
			{
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException("Missing root element in Xml configuration file: " + this.ConfigurationFile);
			}
			
			if (!SpcfConfigUtils.IsStringBlank(nodeName))
			{
				//load the entry index from the Xml configuration file
				XmlNodeList entryParents = doc.SelectNodes(nodeName);
				int count = entryParents.Count;
				
				//For backward compatibility
				//Prior to .NET 2.0, the nodeName only allows the name of an element without any xpath characters.
				//The following if condition maintain that behavior for the when the root of the configuration file
				//has a non-null default xmlns.
				//
				//Another assumption is the application assum that the nodeName never contains any xpath characters
				//if the behavior is different from what is desribed above, than metaconfig.xml file needs to change
				//which should not be done without a good reason
				if (count == 0 && nodeName.IndexOfAny(SpcfNameValueXmlConfigImpl.XPathChars) == -1)
				{
					entryParents = doc.GetElementsByTagName(nodeName);
					count = entryParents.Count;
				}
				//End of backward compatibility enforcement
				
				if (count == 0)
				{
					System.Text.StringBuilder errorString = new System.Text.StringBuilder("Unable to find the specified configuration parent node <");
					errorString.Append(nodeName);
					errorString.Append("> in the configuration file '");
					errorString.Append(this.ConfigurationFile);
					errorString.Append("'");
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString());
				}
				else if (count > 1)
				{
					System.Text.StringBuilder errorString = new System.Text.StringBuilder("The specified configuration parent node <");
					errorString.Append(nodeName);
					errorString.Append("> appears more than once in the configuration file '");
					errorString.Append(this.ConfigurationFile);
					errorString.Append("'");
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString());
				}
				
				configRoot = (XmlElement) entryParents.Item(0);
			}
			
			return configRoot;
		}
		
		private XmlDocument LoadXmlDocumentFromFile()
		{
			XmlDocument doc = new XmlDocument();
			// With a null resolver, external DTDs and entities are not fetched while loading.
			doc.XmlResolver = null;
			try
			{
				// SPCF-0.3.0.0b, remove whitespace will cause the generic collection
				// Xml to mis read the value from the Xml.
				doc.PreserveWhitespace = false;
				lock (ConfigurationFile)
				{
					doc.Load(ConfigurationFile);
				}
			}
			catch (XmlException e)
			{
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("The configuration file contains malformed/invalid Xml.  fileName=");
				errorString.Append(this.ConfigurationFile);
				errorString.Append(", error=");
				errorString.Append(e.Message);
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString(), e);
			}
			return doc;
		}
		
		private XmlDocument LoadXmlDocumentFromString(string configString)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				// SPCF-0.3.0.0b, remove whitespace will cause the generic collection
				// Xml to mis read the value from the Xml.
				doc.PreserveWhitespace = false;
				// Locking on the XML string itself serialises only with callers that hold the same
				// string instance.
				lock (configString)
				{
					doc.LoadXml(configString);
				}
			}
			catch (XmlException e)
			{
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("The configuration file contains malformed/invalid Xml.  fileName=");
				errorString.Append(this.ConfigurationFile);
				errorString.Append(", error=");
				errorString.Append(e.Message);
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInvalidException(errorString.ToString(), e);
			}
			return doc;
		}
		
		private void StoreXmlDocumentToFile(XmlDocument xmlDoc)
		{
			string parent = System.IO.Path.GetDirectoryName(this.ConfigurationFile);
			// Only the immediate parent directory is checked. It is never created, so a missing
			// directory fails even when the file is optional.
			if (!System.IO.Directory.Exists(parent))
			{
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException("The parent directory/directories for the configuration file specified in the meta configuration does not exist.  configurationFile=" + this.ConfigurationFile);
			}
			xmlDoc.Save(this.ConfigurationFile);
		}
	}
}
