/*
 * Tests how the properties of a custom element reach a provider class named in the meta
 * configuration. It covers both the string-keyed Init and an older Init that takes an object-keyed
 * map, and it checks the errors for a type that cannot serve as a provider. Each provider's Load
 * returns what its Init recorded, so GetConfiguration shows what the provider was given.
 */
using System;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Xunit;

namespace Spcf.Config.Tests
{
	/// <summary>What the providers below share: Load gives back the properties that Init received.</summary>
	public abstract class ReceivingProvider
	{
		/// <summary>
		/// Init fills this and Load returns it, so what a module answers is exactly what its
		/// provider received.
		/// </summary>
		protected readonly SpcfInMemoryConfiguration mReceived = new SpcfInMemoryConfiguration();

		public ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants)
		{
			return mReceived;
		}

		public void Store(ISpcfConfiguration config)
		{
		}

		public bool Readonly
		{
			get { return true; }
		}

		public bool ReturnCopyRequired
		{
			get { return true; }
		}
	}

	/// <summary>A provider with the public string-keyed Init.</summary>
	public class PropertiesProvider : ReceivingProvider, ISpcfConfigurationProvider
	{
		public void Init(SpcfMap<string, object> properties)
		{
			// The cast assumes the map handed over also implements SpcfMapIterable, as
			// SpcfHashMapImpl does; any other map fails here with an InvalidCastException.
			ISpcfIterator<SpcfPair<string, object>> items = ((SpcfMapIterable<string, object>) properties).Iterator;
			while (items.HasNext())
			{
				SpcfPair<string, object> item = items.Next();
				// The values are not all strings: the test expects "True" and "False", which is
				// how a bool formats, so ToString is needed to store them.
				mReceived.SetString(item.KeyItem, item.ValueItem.ToString());
			}
		}
	}

	/// <summary>An older provider: its only public Init takes an object-keyed map.</summary>
	public class ObjectKeyedPropertiesProvider : ReceivingProvider, ISpcfConfigurationProvider
	{
		/// <summary>
		/// Reaching the explicit interface method throws, so the old module loads only if the
		/// manager calls the public object-keyed Init instead.
		/// </summary>
		void ISpcfConfigurationProvider.Init(SpcfMap<string, object> properties)
		{
			throw new InvalidOperationException("The string-keyed Init is not for this provider.");
		}

		public void Init(SpcfMap<object, object> properties)
		{
			mReceived.SetString("greeting", (string) properties.GetItem("greeting"));
			// Reads a bool here as well, so it stores "True". The returnCopy value is left out,
			// and the test does not expect it for this module.
			mReceived.SetString("optional", properties.GetItem("optional").ToString());
		}
	}

	public class CustomProviderTests
	{
		[Fact]
		public void HandsThePropertiesToEitherInit()
		{
			// The shared fragment closes both the custom and the module element, so the two
			// modules differ only in providerClass.
			string properties = " optional='true' returnCopy='false'><property name='greeting' value='hi'/></custom></module>";
			var manager = TestFiles.Manager("<module id='new'><custom providerClass='Spcf.Config.Tests.PropertiesProvider, Spcf.Config.Tests'" + properties
				+ "<module id='old'><custom providerClass='Spcf.Config.Tests.ObjectKeyedPropertiesProvider, Spcf.Config.Tests'" + properties);

			ISpcfImmutableConfiguration received = manager.GetConfiguration("new");
			// The attributes optional and returnCopy arrive alongside the property element
			// greeting, as booleans.
			Assert.Equal(new[] { "hi", "True", "False" }, new[] { received.GetString("greeting"), received.GetString("optional"), received.GetString("returnCopy") });
			received = manager.GetConfiguration("old");
			Assert.Equal(new[] { "hi", "True" }, new[] { received.GetString("greeting"), received.GetString("optional") });
		}

		[Theory]
		[InlineData("No.Such.Provider, NoSuchAssembly", "Unable to load configuration provider Type: No.Such.Provider, NoSuchAssembly")]
		[InlineData("System.String", "The type \"System.String\" does not have a public constructor with no arguments")]
		[InlineData("System.Object", "The type \"System.Object\" does not implement Intuit.Spc.Foundations.Primary.Config.ISpcfConfigurationProvider")]
		public void RefusesATypeThatIsNoUsableProvider(string typeName, string words)
		{
			// All three failures are raised while the manager is being built, before any module is
			// loaded.
			Exception e = Assert.Throws<SpcfMetaConfigEntryInvalidException>(() => TestFiles.Manager("<module id='m'><custom providerClass='" + typeName + "'/></module>"));

			// Contains is used because the message may carry more text around these words.
			Assert.Contains(words, e.Message);
		}
	}
}
