using System.Collections;
using System.Xml.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Config.MetaData
{
	/// <remarks>
	/// 	<para>
	/// The meta configration structure should be defined in an .xsd file and C# classes can be generated
	/// using the Microsoft .NET xsd utility.  For now, Intuit.CORE.Config assumes the good structure and valid markups
	/// according the .xsd specifies.
	/// </para>
	/// 	<para>
	/// Note there are no setters/accessor(s) for this type.  The way that the config system
	/// works is that since the meta configuration XML file is expected to only contain key/value pairs,
	/// any custom stuctural and/or Java bean type of XML markups will be converted top key/value pairs by the
	/// MetaConfig loader.  Please keep in mind that key/values need to be stored into a configuration container (like an object
	/// created based on this type) in a meta configuraiton loader.  That's the way that the underlying
	/// specification logic works.
	/// </para>
	/// </remarks>
	[XmlRoot("constants")]
	public class Constant
	{
		private IList configProviders = new ArrayList();
		
		/// <summary>
		/// Each child element name selects the provider type deserialised into this list: xml,
		/// stringResource or custom.
		/// </summary>
		[XmlElement(Type=typeof (XmlConfigProvider), ElementName="xml"), 
		XmlElement(Type=typeof (StringResourceConfigProvider), ElementName="stringResource"), 
		XmlElement(Type=typeof (CustomConfigProvider), ElementName="custom")]
		public IList ConfigProviders
		{
			get
			{
				return configProviders;
			}
		}
	}
}
