/*
 * Loads and stores one module's configuration from an XML file on disk or from an XML resource in
 * an assembly. The abstract base reads the provider settings from the property map in Init, checks
 * either the resource and assembly names or the file path, and keeps them for subclasses.
 * SpcfXmlConfigurationProvider then obtains a SpcfNameValueXmlConfigImpl for that file, or for
 * that resource and assembly, and marks itself initialized. Load and Store both require a
 * completed Init. Load picks the disk or assembly path by the embedded flag, and both methods wrap
 * unexpected failures with the file path and node in the message.
 */
using System;
using System.IO;
using System.Text;

using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.Xml
{
	/// <summary>
    /// <para>
    /// Base class of the providers that load the configuration of a module from an XML file, or from an XML
    /// resource embedded in an assembly, as given by the 'file', 'node', 'optional', 'returnCopy', 
    /// 'embedded' and 'embeddedAssembly' properties.
    /// </para>
	/// </summary>
    public abstract class SpcfAbstractXmlConfigurationProvider : ISpcfConfigurationProvider
    {
        /// <summary>
        /// Left false by the base; a subclass sets it at the end of a successful Init, and
        /// CheckState tests it.
        /// </summary>
        protected bool mInitialized = false;

        private string mFileName;
        private string mNodeName;
        private bool mOptional;
        private bool mEmbedded;
        private string mEmbeddedAssembly;


        /// <summary>
        /// Defaults to true; only an explicit returnCopy entry in the map turns it off.
        /// </summary>
        private bool mReturnCopy = true;

        public SpcfAbstractXmlConfigurationProvider() : base() { }

        /// <summary> Indicates whether the configuration file is optional </summary>
		protected bool Optional
		{
			get { return mOptional; }
		}

		/// <summary>
        /// Indicates whether this provider is read-only, which is the case for embedded configuration.
		/// </summary>
		public bool Readonly
		{
			get { return mEmbedded; }
		}

		/// <summary>
		/// Returns true if the configuration XML is embedded into an assembly
		/// </summary>
		public bool Embedded
		{
			get { return mEmbedded; }
		}
	
		/// <summary>
		/// Gets the assembly name in which the XML resource is embedded.
		/// Check the 'Embedded' property to see if the XML resource is embedded or not. 
		/// </summary>
		public string EmbeddedAssembly
		{
			get { return mEmbeddedAssembly; }
		}

		/// <exception cref="Intuit.Spc.Foundations.Primary.Config.SpcfConfigModuleException"> </exception>
		/// <exception cref="Intuit.Spc.Foundations.Portability.SpcfArgumentNullException"> when properties is null </exception>
		public virtual void Init(SpcfMap<string, object> properties)
		{
			// file and node are read with 'as string', so a missing or non-string entry becomes
			// null; optional, returnCopy and embedded are cast directly and throw when present
			// with another type.
			SpcfParamValidator.CheckIsNotNull(properties, "properties");

			String configurationName = properties.GetItem("file") as string;

			mNodeName = properties.GetItem("node") as string;

			if (properties.ContainsKey("optional"))
				mOptional = (Boolean) properties.GetItem("optional");

			if (properties.ContainsKey("returnCopy"))
				mReturnCopy = (Boolean)properties.GetItem("returnCopy");

			// Read embedded attributes
			if (properties.ContainsKey("embedded"))
				mEmbedded = (Boolean)properties.GetItem("embedded");
			if (properties.ContainsKey("embeddedAssembly"))
				mEmbeddedAssembly = (String)properties.GetItem("embeddedAssembly");

			// check embedded config
			if(this.mEmbedded)
			{
				// check embedded resource
				ValidateResource(configurationName, this.mEmbeddedAssembly);
				// For embedded XML the name is kept as given, because it names a resource rather
				// than a path and is neither resolved nor looked up on disk.
				this.mFileName = configurationName;
			}
			else
			{
				 // check configuration file
				mFileName = GetValidatedFileName(configurationName, mOptional);
			}
		}

		/// <summary>
		/// Both checks raise the same exception type but are keyed as xml.file or
		/// xml.embeddedAssembly, so the key shows which attribute is missing.
		/// </summary>
		private static void ValidateResource(string resourceName, string assemblyName)
		{
			if (SpcfConfigUtils.IsStringBlank(resourceName))
			{
                throw new SpcfMetaConfigEntryMissingException("xml.file",
                    "Missing required 'file' attribute for <xml> element.");
			}

			if (SpcfConfigUtils.IsStringBlank(assemblyName))
			{
                throw new SpcfMetaConfigEntryMissingException("xml.embeddedAssembly",
                    "'embeddedAssembly' attribute is required if 'embedded' attribute is true");
			}
		}

        private static string GetValidatedFileName(string fileName, bool optional)
        {
            if (SpcfConfigUtils.IsStringBlank(fileName))
            {
				throw new SpcfMetaConfigEntryMissingException("xml.file",
					"Missing required 'file' attribute for <xml> element.");
            }
            try
            {
                // Path-format errors from resolving the name are rethrown as invalid meta
                // configuration entries that carry the name.
                fileName = SpcfConfigUtils.GetConfigurationFilePath(fileName);
            }
            catch (ArgumentException e)
            {
                ThrowInvalidFileNameException(e, fileName);
            }
            catch (NotSupportedException e)
            {
                ThrowInvalidFileNameException(e, fileName);
            }
            catch (PathTooLongException e)
            {
                ThrowInvalidFileNameException(e, fileName);
            }
            // An optional file may be missing, and its resolved path is still returned so a later
            // load can handle its absence.
            if (!optional)
            {
                if (!(File.Exists(fileName)))
                {
                    throw new SpcfMetaConfigEntryInvalidException("The configuration file does not exist or can not be read: " + fileName);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Always throws, so control never returns to the catch block that called it.
        /// </summary>
        private static string ThrowInvalidFileNameException(Exception e, string fileName)
        {
            StringBuilder msg = new StringBuilder("The configuration file name '");
            msg.Append(fileName);
            msg.Append("' is not valid: ");
            msg.Append(e.Message);
            throw new SpcfMetaConfigEntryInvalidException(msg.ToString(), e);
        }

        protected string FullConfigurationFilePath
        {
            get { return mFileName; }
        }

        protected string NodeName
        {
            get { return mNodeName; }
        }

        protected void CheckState()
		{
			if (!mInitialized)
			{
				throw new SpcfIllegalStateException("Instance has not been properly initialized.");
			}
		}

        protected string ConstructErrorMessage(string message)
        {
            return ConstructErrorMessage(message, null);
        }

        /// <summary>
        /// For example, message Unable to load, file /app/a.xml, no node and a cause with message x
        /// give: Unable to load. configurationFile='/app/a.xml'
        /// configurationParentNode='&lt;root&gt;', error=x. A null path shows &lt;Unknown&gt;, and
        /// a blank cause message is left out.
        /// </summary>
        protected string ConstructErrorMessage(string message, Exception cause)
        {
            StringBuilder errorMsg = new StringBuilder(message);
            errorMsg.Append(". configurationFile='");
            errorMsg.Append((FullConfigurationFilePath == null) ? "<Unknown>" : FullConfigurationFilePath);
            errorMsg.Append("' configurationParentNode='");
            errorMsg.Append((NodeName == null) ? "<root>" : NodeName);
            errorMsg.Append("'");
            string errorDetail = (cause == null) ? null : cause.Message;
            if (!SpcfConfigUtils.IsStringBlank(errorDetail))
            {
                errorMsg.Append(", error=");
                errorMsg.Append(errorDetail);
            }
            return errorMsg.ToString();
        }

		/// <summary>
        /// Indicates whether the configuration properties returned should be flagged with
        /// ReturnCopyRequired if the provider supports this feature.  By default, this provider 
        /// requires copies be returned.
		/// </summary>
		public bool ReturnCopyRequired
		{
			get { return mReturnCopy; }
		}
		
		public abstract void Store(ISpcfConfiguration config);

		public abstract ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants);
	    
    }
    
    /// <summary>
    /// XML configuration provider that delegates loading and storing of the configuration to 
    /// SpcfNameValueXmlConfigImpl.
    /// </summary>
    public class SpcfXmlConfigurationProvider : SpcfAbstractXmlConfigurationProvider
    {
        // We delegate the class jobs to a proxy implementation class
		private SpcfNameValueXmlConfigImpl mProxy;

		public SpcfXmlConfigurationProvider() : base() {}
        
		#region specific code
        public override void Init(SpcfMap<string, object> properties)
        {
            try
            {
                // Base Init runs first, so Embedded, FullConfigurationFilePath and
                // EmbeddedAssembly are set before the proxy is chosen.
                base.Init(properties);
                if (!Embedded)
                {
                    mProxy = SpcfNameValueXmlConfigImpl.GetInstance(FullConfigurationFilePath);
                }
                else
                {
                    mProxy = SpcfNameValueXmlConfigImpl.GetInstance(FullConfigurationFilePath, this.EmbeddedAssembly);
                }
                // Set only after the proxy is obtained, so after a failed Init, Load and Store are
                // still rejected by CheckState.
                mInitialized = true;
            }
            catch (SpcfArgumentNullException e)
            {
                throw e;
            }
            catch (SpcfConfigModuleException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                // Argument and module exceptions have passed through above; any other failure is
                // wrapped with the file and node in its message.
                string errorMsg = this.ConstructErrorMessage("Unable to initialize SpcfXmlConfigurationProvider", e);
                throw new SpcfProviderInitException(errorMsg, e);
            }
        }

        public override ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants)
        {
            // Runs outside the try, so the illegal-state exception reaches the caller unwrapped.
            base.CheckState();

            ISpcfConfiguration config = null;
            try
            {
                if (!this.Embedded)
                {
                    config = mProxy.Load(this.NodeName, this.Optional, configConstants);
                }
                else
                {
                    config = this.mProxy.LoadFromAssembly(this.NodeName, this.Optional, configConstants, this.EmbeddedAssembly);
                }
            }
            catch (SpcfConfigModuleException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                string errorMsg = this.ConstructErrorMessage("Unable to load configuration from XML file", e);
                throw new SpcfProviderLoadException(errorMsg, e);
            }
            return config;

        }

        public override void Store(ISpcfConfiguration config)
        {
            // The null check runs before the state check, so a null config is reported even on a
            // provider that is not yet initialized.
            SpcfParamValidator.CheckIsNotNull(config, "config");
            this.CheckState();

            try
            {
                this.mProxy.Store(config, this.NodeName, this.Optional);
            }
            catch (SpcfConfigModuleException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                string errorMsg = this.ConstructErrorMessage("Unable to store configuration to XML file", e);
                throw new SpcfProviderUpdateException(errorMsg, e);
            }
        }

        #endregion specific code
    }
}
