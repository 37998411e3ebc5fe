/*
 * Loads a name-value configuration from a string resource in a named assembly, with one cached
 * instance per pair of resource name and assembly. GetInstance checks both names and then looks up
 * or creates the instance under a lock. Load reads every key through SpcfResourceManager, expands
 * constants in both key and value, and writes each pair into a new in-memory configuration on each
 * call. Store always throws.
 */
using System;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData;
using Intuit.Spc.Foundations.Portability.Resources;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.StringResource
{

	/// <summary>
	/// Loads configuration entries from a string resource embedded in an assembly.
	/// Storing configuration is not supported.
	/// </summary>
	public class SpcfNameValueStringResourceConfigImpl
	{
		
		/// <summary> Stores instances hashed by the codes of resource and resource bundle name </summary>
		private static readonly System.Collections.Hashtable Instances = new System.Collections.Hashtable();

		private string mResourceName;
		private string mResourceAssembly;

		private SpcfNameValueStringResourceConfigImpl(string resourceName, string resourceAssembly)
		{
			this.mResourceName = resourceName;
			this.mResourceAssembly = resourceAssembly;
		}

		/// <summary>
		/// Instances are cached by resource name and assembly joined by a NUL character, which
		/// neither name holds. The Hashtable is locked during lookup and insert.
		/// </summary>
		internal static SpcfNameValueStringResourceConfigImpl GetInstance(string resourceName, string resourceAssembly)
		{
			SpcfParamValidator.CheckIsNotNullOrEmptyString(resourceName, "resourceName");
			SpcfParamValidator.CheckIsNotNullOrEmptyString(resourceAssembly, "resourceAssembly");

			// For example, resource Settings and assembly App give the key Settings, a NUL
			// character, then App.
			SpcfStringBuilder buf = SpcfFactory.Instance.CreateStringBuilder(resourceName);
			buf.Append("\0");
			buf.Append(resourceAssembly);

			lock (Instances)
			{
				SpcfNameValueStringResourceConfigImpl result = 
					Instances[buf.ToString()] as SpcfNameValueStringResourceConfigImpl;
				// Under the lock the lookup and the add act as one step, so two threads asking for
				// the same pair get the same instance and Add never meets an existing key.
				if (result == null)
				{
					result = new SpcfNameValueStringResourceConfigImpl(resourceName, resourceAssembly);
					Instances.Add(buf.ToString(), result);
				}

				return result;
			}
		}
		
		/// <summary>
		/// Convert string result to ISpcfConfiguration.
		/// </summary>
		internal ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants)
		{
			// A new configuration on each call, so nothing from an earlier load is kept.
			ISpcfConfiguration result = new SpcfInMemoryConfiguration();
			try
			{
				// A new resource manager is created on every load rather than kept on the
				// instance.
				SpcfResourceManager resourceMgr = SpcfResourceManager.CreateInstance(this.mResourceName, this.mResourceAssembly);
				SpcfIterator<string> keys = resourceMgr.Keys;
				// HasNext is tested before MoveNext, and Current is read only after the move.
				while (keys.HasNext())
				{
					keys.MoveNext();
					
					string unexpandedKey = keys.Current;
					string unexpandedValue = resourceMgr.GetString(unexpandedKey);
					
					// Keys are expanded as well as values, so a constant reference in a resource
					// key changes the name of the stored entry.
					string expandedKey = SpcfConfigUtils.ExpandConstant(configConstants, unexpandedKey);
					string expandedValue = SpcfConfigUtils.ExpandConstant(configConstants, unexpandedValue);
					
					result.SetEntry(expandedKey, expandedValue);
				}
			}
			catch(SpcfMissingResourceException e)
			{
				// A missing resource gets a message that names both values and points at the
				// embedding; any other failure gets a shorter message with the same names.
				throw new SpcfProviderLoadException(
					"Error loading configuration from the resouce file. " +
					"Make sure the resource name and resource assembly are correct and the resource " +
					"is properly embedded in the assembly. Resource: " + this.mResourceName + 
					", ResourceAssembly: " + this.mResourceAssembly + ". Exception: " + e.Message);
			}
			catch (Exception e)
			{
				throw new SpcfProviderLoadException(
					"Error loading configuration from the resouce file. Resource: " + this.mResourceName + 
					", ResourceAssembly: " + this.mResourceAssembly + ". Exception: " + e.Message);
			}
			return result;
		}

		internal void Store(ISpcfConfiguration config) 
		{ 
			throw new SpcfProviderUpdateUnsupportedException("Storing Configuration is not supported with String Resource Configuration Provider");
		}
	}

}
