namespace Intuit.Spc.Foundations.PrimarySpecific.Config
{
	/// <summary> Provides the standard config system specifications on the C#.NET platform.</summary>
	/// <remarks>
	/// <para>
	/// The implementation details found in this namespace are part of the public API.  They can and should be
	/// used, instenad of the implememtation details found in the non-Specific Config namespace.
	/// </para>
	/// <para>
	/// This namespace provides several additional utility and factory classes that help in instantiating
	/// the core components in the config library. Classes are mainly based on the formats.
	/// </para>
	///<para><img src="doc-files/config_arch.jpg" /><img src="doc-files/PrimaryToPrimarySpecific.gif" /></para>
	/// </remarks>
	class NamespaceDoc
	{
	}
}
