/*
 * Defines the XML-serializable meta configuration schema. A module element carries an id and a
 * list of provider elements, and each provider element is mapped by name to the custom, xml or
 * stringResource provider class, with nested property elements and attribute settings.
 * XmlSerializer fills these objects through the public setters and the existing list getters, so
 * every list must already exist when deserialization starts. Module.Validate checks the module's
 * id and provider count first, then calls Validate on each provider. Each provider checks
 * providerClass and its properties before its subclass checks its own required attributes, and a
 * blank required value raises SpcfMetaConfigEntryMissingException through CheckRequiredAttribute.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData
{
	/// <summary>
	/// The XmlInclude attributes let the serializer handle the three provider subclasses wherever a
	/// ConfigProvider is expected.
	/// </summary>
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(StringResourceConfigProvider))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomConfigProvider))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(XmlConfigProvider))]
	public abstract class ConfigProvider
	{

		/// <summary>
		/// Defaults to true, so a provider element without a returnCopy attribute keeps it set
		/// after deserialization.
		/// </summary>
		private bool returnCopy = true;
		/// <summary>
		/// Created here because Properties has no setter; XmlSerializer appends each property
		/// element to this existing list in document order.
		/// </summary>
		private System.Collections.IList properties = new ArrayList();

		[System.Xml.Serialization.XmlElementAttribute("property", typeof(Property))]
		public System.Collections.IList Properties
		{
			get
			{
				return this.properties;
			}
		}

		/// <summary>
		/// Protected so the xml and stringResource subclasses can put their default class name into
		/// it from their getters.
		/// </summary>
		protected System.String providerType;

		private System.Boolean optional;

		[System.Xml.Serialization.XmlAttributeAttribute("providerClass")]
		public virtual System.String ProviderType
		{
			get
			{
				return this.providerType;
			}
			set
			{
				this.providerType = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("optional")]
		public virtual System.Boolean Optional
		{
			get
			{
				return this.optional;
			}
			set
			{
				this.optional = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("returnCopy")]
		public System.Boolean ReturnCopy
		{
			get
			{
				return this.returnCopy;
			}
			set
			{
				this.returnCopy = value;
			}
		}

		/// <summary>
		/// Reads providerClass through the virtual getter, so subclasses that supply a default pass
		/// even without the attribute; each property is then validated in list order.
		/// </summary>
		public virtual void Validate()
		{
			SpcfMetaConfigUtils.CheckRequiredAttribute(this.ProviderType, "providerClass", "custom");
			for (int i = 0; i < this.properties.Count; i++)
			{
				Property property = (Property)this.properties[i];
				property.Validate();
			}
		}
	}

	/// <summary>
	/// Does not override ProviderType, so a custom element must name its providerClass or base
	/// Validate fails.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("custom")]
	public class CustomConfigProvider : ConfigProvider
	{
	}


	/// <summary>
	/// Serializable XML config provider
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("xml")]
	public class XmlConfigProvider : ConfigProvider
	{

		/// <summary>
		/// Starts as an empty string rather than null, so an absent embeddedAssembly attribute
		/// reads as empty.
		/// </summary>
		private string mEmbeddedAssembly = string.Empty;

		private string fileField;

		private string nodeField;

		private bool useClasspathField;

		private bool embeddedField;

		[System.Xml.Serialization.XmlAttributeAttribute("file")]
		public string File
		{
			get
			{
				return fileField;
			}
			set
			{
				fileField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("node")]
		public string Node
		{
			get
			{
				return nodeField;
			}
			set
			{
				nodeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("useClasspath")]
		public bool UseClasspath
		{
			get
			{
				return useClasspathField;
			}
			set
			{
				useClasspathField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("embedded")]
		public bool Embedded
		{
			get
			{
				return embeddedField;
			}
			set
			{
				embeddedField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("embeddedAssembly")]
		public string EmbeddedAssembly
		{
			get
			{
				return this.mEmbeddedAssembly;
			}
			set
			{
				this.mEmbeddedAssembly = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("providerClass")]
		public override System.String ProviderType
		{
			get
			{
				// A blank providerClass is replaced with the full name of
				// SpcfXmlConfigurationProvider and stored, so later reads and Validate see the
				// default.
				if (SpcfConfigUtils.IsStringBlank(this.providerType))
				{
					this.providerType = XmlConfigProvider.DefaultProviderType;
				}
				return this.providerType;
			}
			set
			{
				this.providerType = value;
			}
		}

		static readonly string DefaultProviderType = typeof(Xml.SpcfXmlConfigurationProvider).FullName;

		/// <summary>
		/// The base checks pass on providerClass because of the default, and then only the file
		/// attribute is required; node, embedded and embeddedAssembly are not checked here.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			SpcfMetaConfigUtils.CheckRequiredAttribute(File, "file", "xml");
		}

	}


	/// <summary>
	/// Serializable string resource config provider
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("stringResource")]
	public class StringResourceConfigProvider : ConfigProvider
	{

		private string resourceName;

		private string resourceAssembly;

		private string culture;

		[System.Xml.Serialization.XmlAttributeAttribute("resourceName")]
		public string ResourceName
		{
			get
			{
				return this.resourceName;
			}
			set
			{
				this.resourceName = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("resourceAssembly")]
		public string ResourceAssembly
		{
			get
			{
				return this.resourceAssembly;
			}
			set
			{
				this.resourceAssembly = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("culture")]
		public string Culture
		{
			get
			{
				return this.culture;
			}
			set
			{
				this.culture = value;
			}
		}

		static readonly string DefaultProviderType = typeof(StringResource.SpcfStringResourceConfigurationProvider).FullName;

		[System.Xml.Serialization.XmlAttributeAttribute("providerClass")]
		public override System.String ProviderType
		{
			get
			{
				// As with the xml provider, a blank value is replaced with the default class name
				// and stored in the field.
				if (SpcfConfigUtils.IsStringBlank(this.providerType))
				{
					this.providerType = StringResourceConfigProvider.DefaultProviderType;
				}
				return this.providerType;
			}
			set
			{
				this.providerType = value;
			}
		}

		/// <summary>
		/// Requires resourceName and resourceAssembly after the base checks; culture stays
		/// optional.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			SpcfMetaConfigUtils.CheckRequiredAttribute(ResourceName, "resourceName", "stringResource");
			SpcfMetaConfigUtils.CheckRequiredAttribute(resourceAssembly, "resourceAssembly", "stringResource");
		}
	}


	/// <summary>
	/// Serializable module holding the configuration providers of one configuration module
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("module")]
	public class Module
	{

		private string id;

		/// <summary>
		/// Created here since ConfigProviders has no setter; each xml, stringResource or custom
		/// child becomes its matching class and is appended in document order.
		/// </summary>
		private System.Collections.IList configProviders = new ArrayList();

		[System.Xml.Serialization.XmlElementAttribute("stringResource", typeof(StringResourceConfigProvider))]
		[System.Xml.Serialization.XmlElementAttribute("xml", typeof(XmlConfigProvider))]
		[System.Xml.Serialization.XmlElementAttribute("custom", typeof(CustomConfigProvider))]
		public System.Collections.IList ConfigProviders
		{
			get
			{
				return this.configProviders;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("id")]
		public string Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public void Validate()
		{
			SpcfMetaConfigUtils.CheckRequiredAttribute(this.id, "id", "module");
			// The id is checked first, so the exception raised for a module with no providers can
			// name the module; this check runs before any provider is validated.
			if (this.configProviders == null || this.configProviders.Count == 0)
			{
				throw new SpcfMetaConfigEntryMissingException(this.id, "At least one configuration provider is required for each module.");
			}
			for (int i = 0; i < this.configProviders.Count; i++)
			{
				ConfigProvider configProvider = (ConfigProvider)this.configProviders[i];
				configProvider.Validate();
			}
		}
	}


}
