/*
 * Resolves the meta configuration once in Init and turns it into providers and constants on
 * demand. Init takes the XML passed in, else the SpcfMetaConfig section string, else builds
 * modules from the SpcfConfig section group, and then validates the result. The Providers and
 * ConfigurationConstants getters both read the stored mMetaConfig, so Init must run before either
 * of them, and each call builds a new map or aggregate through SpcfConfigurationProviderFactory.
 * SpcfConfigModuleException instances pass through these methods unchanged; other failures are
 * wrapped with a message built from the original and keep it as the cause.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Configuration;
using System.Xml.XPath;
using System.Xml.Serialization;

using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;

using Intuit.Spc.Foundations.Primary.Config.Util;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config
{
    /// <summary>
	/// <para>
	/// Configuration manager that reads the meta configuration, either supplied as XML, taken from the 
	/// SpcfMetaConfig section or built from the SpcfConfig section group of the application configuration file, 
	/// and creates the configuration providers of its modules and constants.
	/// </para>
	/// <para>
	/// Constants are loaded through their providers without constants of their own and can not be loaded lazily.
	/// </para>
	/// </summary>
	public class SpcfConfigurationManagerImpl : SpcfConfigurationManager
	{
        /// <summary>
        /// Set by Init and read by Providers and ConfigurationConstants.
        /// </summary>
        private MetaConfig mMetaConfig = null;

        public SpcfConfigurationManagerImpl()
            : base()
        {
        }

        protected override void Init(String metaConfigXml, ISpcfImmutableConfiguration metaConfigConstants)
        {
            try
            {
                // XML passed in takes precedence; the section lookup runs only when none was
                // given, and it yields null when the section is absent.
                if (metaConfigXml == null)
                {
                    metaConfigXml = System.Configuration.ConfigurationManager.GetSection(SpcfMetaConfigSectionHandler.SectionName) as string;
                }
                if (metaConfigXml == null)
                {
                    // Last resort, read meta configuration from app config file
                    string appConfigFile = SpcfConfigUtils.GetDefaultApplicationConfigurationFile();
                    // Constants are not applied on this path; only XML that was passed in or read
                    // from the section goes through constant expansion.
                    this.mMetaConfig = SpcfMetaConfigUtils.GetMetaConfigFromAppConfigFile(appConfigFile);
                }
                else
                {
                    // Trimmed so leading whitespace cannot precede the XML declaration and break
                    // parsing.
                    this.mMetaConfig = DeserializeMetaConfig(metaConfigXml.Trim(), metaConfigConstants);
                }
                // Validation runs on the result of whichever path produced it.
                mMetaConfig.Validate();
            }
            catch (SpcfConfigModuleException e)
            {
                // Module exceptions already describe the problem and pass through unwrapped.
                throw e;
            }
            catch (Exception cause)
            {
                // When no XML was available, the message points to the app config file instead of
                // printing the text.
                StringBuilder buf = new StringBuilder("Unable to parse meta configuration xml: metaConfigXml=")
                    .Append(metaConfigXml == null ? "<check the app config file>" : metaConfigXml);
                buf.Append(cause.Message);
                if (cause.InnerException != null)
                {
                    buf.Append("; ");
                    buf.Append(cause.InnerException.Message);
                }
                throw new SpcfConfigInitException(buf.ToString(), cause);
            }
        }

        /// <summary>
        /// Providers from all modules go into one map keyed by module id, in module order and,
        /// within a module, in provider order.
        /// </summary>
        protected override SpcfProviderMap Providers
        {
            get
            {
                SpcfProviderMap providerMap = null;
                try
                {
                    providerMap = new SpcfProviderMap();
                    foreach(Module module in this.mMetaConfig.Modules)
                    {
                        ParseModule(module, providerMap);
                    }
                }
                catch (SpcfConfigModuleException e)
                {
                    throw e;
                }
                catch (Exception cause)
                {
                    StringBuilder buf = new StringBuilder("Unable to parse one or more modules in the meta configuration: ");
                    buf.Append(cause.Message);
                    if (cause.InnerException != null)
                    {
                        buf.Append("; ");
                        buf.Append(cause.InnerException.Message);
                    }
                    throw new SpcfMetaConfigEntryInvalidException(buf.ToString(), cause);
                }

                return providerMap;
            }
        }

        protected override ISpcfImmutableConfiguration ConfigurationConstants
        {
            get 
            {
                // Each constant's providers are loaded right away and all results are merged into
                // one aggregate; for example, two constants with one provider each give a count of
                // 2 and an immutable view of both loaded configurations.
                System.Collections.IList constants = mMetaConfig.Constants;
                if (constants == null || constants.Count == 0)
                {
                    return SpcfImmutableConfiguration.Empty;
                }
                int propCount = 0;
                SpcfAggregateConfiguration properties = new SpcfAggregateConfiguration();
                foreach (Constant constant in constants)
                {
                    for (int i = 0, count = constant.ConfigProviders.Count; i < count; i++)
                    {
                        ConfigProvider metaConfigProvider = (ConfigProvider) constant.ConfigProviders[i];
                        ISpcfConfigurationProvider provider = SpcfConfigurationProviderFactory.GetConfigurationProvider(metaConfigProvider);
                        ISpcfConfiguration props = provider.Load(null);
						
						// check for lazy loading. Constants can not be loaded lazily. So need to check
						// and prevent from invalid operations
						CheckForLazyLoad(provider, props, "Constants");
						
                        properties.AddConfiguration(props);
                        propCount++;
                    }
                }
                // Reached when every constant has an empty provider list, so the shared empty
                // configuration is returned instead of an empty aggregate.
                if (propCount == 0)
                {
                    return SpcfImmutableConfiguration.Empty;
                }
                return properties.ToImmutable();
            }
		}

        /// <summary>
        /// Every provider of the module is registered under the same id, so one module can
        /// contribute several providers.
        /// </summary>
        private static void ParseModule(Module module, SpcfProviderMap providerMap)
        {
            for (int i = 0, count = module.ConfigProviders.Count; i < count; i++)
            {
                ConfigProvider metaConfigProvider = (ConfigProvider) module.ConfigProviders[i];
                ISpcfConfigurationProvider configProvider = SpcfConfigurationProviderFactory.GetConfigurationProvider(metaConfigProvider);
                providerMap.AddProvider(module.Id, configProvider);
            }
        }
 
        /// <summary>
        /// Constant references are expanded in the raw text before parsing, so they may appear
        /// anywhere in it, including attribute values; a null expansion result is reported as an
        /// invalid constant reference.
        /// </summary>
        internal static MetaConfig DeserializeMetaConfig(String metaConfigXml, ISpcfImmutableConfiguration metaConfigConstants)
        {
            MetaConfig metaConfig = null;
            if (metaConfigConstants != null)
            {
                        string expandedMetaConfigXml = SpcfConfigUtils.ExpandConstant(metaConfigConstants, metaConfigXml);
                        if (expandedMetaConfigXml == null)
                        {
                            throw new SpcfMetaConfigEntryInvalidException("Meta Configuration is having invalid constant reference(s)");
                        }
                        metaConfigXml = expandedMetaConfigXml;
            }
            try 
            {
                XmlSerializer serializer = new XmlSerializer(typeof(MetaConfig));
                // XmlSerializer otherwise skips unknown elements and attributes without notice;
                // these handlers turn them into errors.
                serializer.UnknownElement += new XmlElementEventHandler(SpcfMetaConfigUtils.serializer_UnknownElement);
                serializer.UnknownAttribute += new XmlAttributeEventHandler(SpcfMetaConfigUtils.serializer_UnknownAttribute);
                using (TextReader reader = new StringReader(metaConfigXml))
                {
                    metaConfig = (MetaConfig)serializer.Deserialize(reader);
                }
            }
            catch (SpcfConfigModuleException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                // The serializer wraps exceptions thrown from its event handlers, so the handler's
                // own message is taken from the inner exception when there is one.
                if (e.InnerException is SpcfMetaConfigEntryInvalidException)
                {
                    msg = e.InnerException.Message;
                }
                throw new SpcfMetaConfigEntryInvalidException("Unable to deserialize meta configuration: " + msg, e);
            }
            return metaConfig;
        }


	}
}
