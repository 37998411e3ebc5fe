/*
 * Serves configuration read from a named string resource in a named assembly, as a read-only
 * provider. Init must succeed before Load. Init reads the resource and assembly names and an
 * optional copy flag from the property map, checks that both names are non-blank, and gets the
 * proxy from SpcfNameValueStringResourceConfigImpl.GetInstance. Load passes the constants to that
 * proxy, and Store is rejected.
 */
using System;

using System.Configuration;

using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Primary.Config;



namespace Intuit.Spc.Foundations.PrimarySpecific.Config.StringResource {
    /// <summary>
    /// Defines a configuration provider that reads its settings from a string resource
    /// </summary>
    public class SpcfStringResourceConfigurationProvider : ISpcfConfigurationProvider {
        private string resourceName;
        private string resourceAssembly;
        private SpcfNameValueStringResourceConfigImpl proxy;

        /// <summary>
        /// Set to true only as the last step of Init. If Init fails partway, it stays false and
        /// CheckState keeps blocking Load.
        /// </summary>
        protected bool initialized = false;
        /// <summary>
        /// Defaults to true and changes only when the map has a returnCopy key. ReturnCopyRequired
        /// exposes it.
        /// </summary>
        private bool returnCopy = true;

        public SpcfStringResourceConfigurationProvider() {
        }

        #region ISpcfConfigurationProvider Members

        public bool Readonly {
            get { return true; }
        }

        /// <see cref="Intuit.Spc.Foundations.Primary.Config.ISpcfConfigurationProvider.Init(SpcfMap)"/>
        virtual public void Init(SpcfMap<string, Object> properties) {

            try {
                // Assertion
                SpcfParamValidator.CheckIsNotNull(properties, "properties");

                // Get all required and optional vals
                resourceName = properties.GetItem("resourceName") as string;
                // A value that is not a string becomes null through the as cast, and
                // ValidateProperties then reports it as missing.
                resourceAssembly = properties.GetItem("resourceAssembly") as string;
                if (properties.ContainsKey("returnCopy")) {
                    // This is a direct cast, so a non-bool value throws InvalidCastException,
                    // which the general catch below turns into SpcfProviderInitException.
                    returnCopy = (bool)properties.GetItem("returnCopy");
                }

                ValidateProperties(resourceName, resourceAssembly);

                // The proxy is requested only after both names pass validation.
                proxy = SpcfNameValueStringResourceConfigImpl.GetInstance(resourceName, resourceAssembly);

                initialized = true;


            } catch (SpcfArgumentNullException e) {
                // Argument-null and config-module exceptions propagate with their own type. Any
                // other exception is wrapped below, and only its message is kept.
                throw e;
            } catch (SpcfConfigModuleException e) {
                throw e;
            } catch (Exception e) {
                throw new SpcfProviderInitException(e.Message);
            }
        }

        /// <summary>
        /// Blank-checks the resource name first, so when both names are missing, only the
        /// resourceName error is thrown.
        /// </summary>
        private void ValidateProperties(string resourceName, string resourceAssembly) {

            if (SpcfConfigUtils.IsStringBlank(resourceName)) {
                throw new SpcfMetaConfigEntryMissingException(
                    "stringResource.resourceName",
                    "Missing required 'resourceName' attribute for <stringResource> element.");
            }

            if (SpcfConfigUtils.IsStringBlank(resourceAssembly)) {
                throw new SpcfMetaConfigEntryMissingException(
                    "stringResource.resourceAssembly",
                    "Missing required 'resourceAssembly' attribute for <stringResource> element.");
            }
        }

        /// <summary>
        /// Method called to determine if this instance has been initialized.
        /// </summary>
        protected void CheckState() {
            if (!initialized) {
                throw new SpcfIllegalStateException(
                    "Instance has not been properly initialized.");
            }
        }

        /// <see cref="Intuit.Spc.Foundations.Primary.Config.ISpcfConfigurationProvider.Load(ISpcfImmutableConfiguration)"/>
        virtual public ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants) {

            // Throws SpcfIllegalStateException unless Init has completed.
            CheckState();

            ISpcfConfiguration config = null;

            try {

                config = proxy.Load(configConstants);

            } catch (SpcfConfigModuleException e) {
                throw e;
            } catch (Exception e) {
                // As in Init, only the message of an unexpected exception survives the wrapping.
                throw new SpcfProviderLoadException(e.Message);
            }

            return config;
        }
        /// <see cref="Intuit.Spc.Foundations.Primary.Config.ISpcfConfigurationProvider.Store(ISpcfConfiguration)"/>
        virtual public void Store(ISpcfConfiguration config) {
            // Always throws, which matches Readonly returning true.
            throw new SpcfProviderUpdateUnsupportedException(
                "Storing Configuration is not supported with String Resource Configuration Provider");
        }

        public bool ReturnCopyRequired {
            get { return this.returnCopy; }
        }
        #endregion //ISpcfConfigurationProvider Members
    }
}
