/*
 * Turns one parsed provider entry from the meta configuration into a working
 * ISpcfConfigurationProvider. GetConfigurationProvider picks a nested factory by the entry's
 * runtime type. That factory builds a string-keyed map with GetPropertyMap and adds its own fixed
 * keys. It then passes the map and the entry's ProviderType name to
 * CreateAndInitializeConfigProvider. That method loads the type by name, runs its public
 * parameterless constructor and hands the map to an Init method. Nothing is cached between calls,
 * so each call creates a new provider.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;
using Intuit.Spc.Foundations.PortabilitySpecific.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config
{
	public class SpcfConfigurationProviderFactory
	{
		/// <summary>
		/// The type checks run in this order: XmlConfigProvider, StringResourceConfigProvider,
		/// CustomConfigProvider. Any other ConfigProvider subclass reaches the else branch and
		/// throws SpcfUnsupportedOperationException.
		/// </summary>
		public static ISpcfConfigurationProvider GetConfigurationProvider(ConfigProvider configProvider)
		{
			if (configProvider is XmlConfigProvider)
			{
				return SpcfConfigurationProviderFactory.SpcfXmlConfigurationProviderFactory.getProvider((XmlConfigProvider) configProvider);
			}
			else if (configProvider is StringResourceConfigProvider)
			{
				return SpcfConfigurationProviderFactory.SpcfStringResourceConfigurationProviderFactory.getProvider((StringResourceConfigProvider) configProvider);
			}
			else if (configProvider is CustomConfigProvider)
			{
				return SpcfConfigurationProviderFactory.SpcfCustomConfigurationProviderFactory.getProvider((CustomConfigProvider) configProvider);
			}
			else
			{
				throw new Intuit.Spc.Foundations.Portability.SpcfUnsupportedOperationException("The configuration provider '" + configProvider.GetType().FullName + "' is currently not supported");
			}
		}
		
		/// <summary>
		/// Builds the property map shared by the three nested factories. The "optional" flag goes
		/// in first, then one entry for each Property element, keyed by its name. The capacity of
		/// size + 1 leaves room for the optional entry. For example, two property elements give a
		/// map of three entries.
		/// </summary>
		private static SpcfMap<string, object> GetPropertyMap(ConfigProvider configProvider)
		{
			IList propList = configProvider.Properties;
			int size = propList.Count;
			SpcfMap<string, object> ret = new Intuit.Spc.Foundations.PortabilitySpecific.Collections.SpcfHashMapImpl<string, object>(size + 1);
			ret.Add("optional", configProvider.Optional);
			for (int i = 0; i < size; i++)
			{
				Property prop = (Property) propList[i];
				ret.Add(prop.Name, prop.Value);
			}
			return ret;
		}
		
		private static ISpcfConfigurationProvider CreateAndInitializeConfigProvider(string typeName, SpcfMap<string, object> properties)
		{
			Intuit.Spc.Foundations.Portability.SpcfParamValidator.CheckIsNotNullOrEmptyString(typeName, "typeName");
			Intuit.Spc.Foundations.Portability.SpcfParamValidator.CheckIsNotNull(properties, "properties");
			ISpcfConfigurationProvider impl = null;
			try
			{
				// Type.GetType finds a type named without its assembly only in the calling
				// assembly and the core library. Types in other assemblies need an
				// assembly-qualified name, or the call returns null and the error below is thrown.
				Type type = System.Type.GetType(typeName);
				if (type == null)
				{
					string message = string.Format("Unable to load configuration provider Type: {0}.  Please make sure that " + "the type name is either a full type name or assembly qualified name.", typeName);
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException(message);
				}
				
				ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
				if (ctor == null)
				{
					string message = string.Format("The type \"{0}\" does not have a public constructor with no arguments", typeName);
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException(message);
				}
				// The as cast returns null when the constructed object does not implement
				// ISpcfConfigurationProvider, and that null leads to the error below.
				impl = ctor.Invoke(null) as ISpcfConfigurationProvider;
				if (impl == null)
				{
					string message = string.Format("The type \"{0}\" does not implement {1}", typeName, typeof (ISpcfConfigurationProvider).FullName);
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException(message);
				}
				
				// The string-keyed Init is called directly when the runtime type has that exact
				// public signature. Otherwise the entries are copied into an object-keyed map and
				// passed by reflection to Init(SpcfMap<object, object>).
				if (impl.GetType().GetMethod("Init", new Type[]{typeof (SpcfMap<string, object>)}) != null)
				{
					impl.Init(properties);
				}
				else
				{
					// backwards compatibility
					Intuit.Spc.Foundations.Portability.Collections.SpcfMap<object, object> initParams = new Intuit.Spc.Foundations.PortabilitySpecific.Collections.SpcfHashMapImpl<object, object>(((SpcfMapIterable<string, object>) properties).Size + 1);
					// Each pair is copied with its key and value unchanged. For example,
					// {optional, file} becomes two object-keyed entries with the same values.
					ISpcfIterator<SpcfPair<string, object>> iter = ((SpcfMapIterable<string, object>) properties).Iterator;
					while (iter.HasNext())
					{
						SpcfPair<string, object> item = iter.Next();
						initParams.Add(item.KeyItem, item.ValueItem);
					}
					// Because MethodInfo.Invoke wraps any exception thrown inside Init in a
					// TargetInvocationException, failures on this path reach the general catch,
					// not the SpcfConfigProviderException catch.
					System.Reflection.MethodInfo initMethod = impl.GetType().GetMethod("Init", new Type[]{typeof (SpcfMap<object, object>)});
					// If the object-keyed Init is absent too, initMethod is null. The resulting
					// exception is wrapped by the general catch below.
					initMethod.Invoke(impl, new object[]{initParams});
				}
			}
			catch (Intuit.Spc.Foundations.Primary.Config.SpcfConfigProviderException e)
			{
				// A SpcfConfigProviderException raised during construction or direct Init is
				// wrapped in SpcfConfigInitException. The message names the type and the error,
				// and the original exception is kept as the inner exception.
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("Unable to initialize configuration provider. Type=");
				errorString.Append(typeName);
				errorString.Append(", error=");
				errorString.Append(e.Message);
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInitException(errorString.ToString(), e);
			}
			catch (Intuit.Spc.Foundations.Primary.Config.SpcfConfigModuleException e)
			{
				// Module exceptions pass through unwrapped.
				throw e;
			}
			catch (System.Exception e)
			{
				// Every other failure is also wrapped in SpcfConfigInitException, but with an
				// "Unable to instantiate" message.
				System.Text.StringBuilder errorString = new System.Text.StringBuilder("Unable to instantiate configuration provider. Type=");
				errorString.Append(typeName);
				errorString.Append(", error=");
				errorString.Append(e.Message);
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfConfigInitException(errorString.ToString(), e);
			}
			
			return impl;
		}
		
		private class SpcfXmlConfigurationProviderFactory
		{
			internal static ISpcfConfigurationProvider getProvider(Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData.XmlConfigProvider xmlMeta)
			{
				SpcfMap<string, object> propMap = SpcfConfigurationProviderFactory.GetPropertyMap(xmlMeta);
				propMap.Add("file", xmlMeta.File);
				propMap.Add("returnCopy", xmlMeta.ReturnCopy);
				propMap.Add("embedded", xmlMeta.Embedded);
				propMap.Add("embeddedAssembly", xmlMeta.EmbeddedAssembly);
				// The node key is added only when the value is not null, empty or whitespace, so a
				// blank node never appears in the map.
				if (!SpcfConfigUtils.IsStringBlank(xmlMeta.Node))
				{
					propMap.Add("node", xmlMeta.Node);
				}
				return SpcfConfigurationProviderFactory.CreateAndInitializeConfigProvider(xmlMeta.ProviderType, propMap);
			}
		}
		
		private class SpcfStringResourceConfigurationProviderFactory
		{
			internal static ISpcfConfigurationProvider getProvider(Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData.StringResourceConfigProvider xmlMeta)
			{
				SpcfMap<string, object> propMap = SpcfConfigurationProviderFactory.GetPropertyMap(xmlMeta);
				// Adds the string-resource keys on top of the generic properties; the values are
				// added even when null.
				propMap.Add("resourceName", xmlMeta.ResourceName);
				propMap.Add("resourceAssembly", xmlMeta.ResourceAssembly);
				propMap.Add("culture", xmlMeta.Culture);
				propMap.Add("returnCopy", xmlMeta.ReturnCopy);
				return SpcfConfigurationProviderFactory.CreateAndInitializeConfigProvider(xmlMeta.ProviderType, propMap);
			}
		}
		
		private class SpcfCustomConfigurationProviderFactory
		{
			internal static ISpcfConfigurationProvider getProvider(Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData.CustomConfigProvider meta)
			{
				SpcfMap<string, object> propMap = SpcfConfigurationProviderFactory.GetPropertyMap(meta);
				// Only returnCopy is fixed for custom providers; every other setting comes from
				// the entry's property elements.
				propMap.Add("returnCopy", meta.ReturnCopy);
				return SpcfConfigurationProviderFactory.CreateAndInitializeConfigProvider(meta.ProviderType, propMap);
			}
		}
	}
}
