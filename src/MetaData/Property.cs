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
	[XmlRoot("property")]
	public class Property
	{
		private string name;
		private string propertyValue;
		
		/// <value> the string value of the name property</value>
		[XmlAttribute("name")]
		public string Name
		{
			get
			{
				return name;
			}
			
			set
			{
				this.name = value;
			}
		}
		
		/// <value> the string value of the value property</value>
		[XmlAttribute("value")]
		public string Value
		{
			get
			{
				return propertyValue;
			}
			
			set
			{
				this.propertyValue = value;
			}
		}
		
		/// <summary>
		/// Name is checked through the shared required-attribute helper. Value is only checked for
		/// null, so an empty value is accepted.
		/// </summary>
		public void Validate()
		{
			SpcfMetaConfigUtils.CheckRequiredAttribute(name, "name", "property");
			if (this.propertyValue == null)
			{
				string message = SpcfMetaConfigUtils.ConstructMissingRequiredAttributeMessage("value", "property");
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryMissingException("value", message);
			}
		}
	}
}
