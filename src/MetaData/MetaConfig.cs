using System.Collections;
using System.Text;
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
	[XmlRoot("meta-config")]
	public class MetaConfig
	{
		private IList modules = new ArrayList();
		
		private IList constants = new ArrayList();
		
		[XmlElement("module", typeof (Module), IsNullable=false)]
		public IList Modules
		{
			get
			{
				return modules;
			}
		}
		
		[XmlElement("constants", typeof (Constant), IsNullable=false)]
		public IList Constants
		{
			get
			{
				return constants;
			}
		}
		
		/// <summary>
		/// Requires at least one module and at most one constants block. A present constants block
		/// must list at least one provider.
		/// </summary>
		public void Validate()
		{
			//need at least one module
			if (this.modules == null || this.modules.Count == 0)
			{
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryMissingException("Modules", "No modules found in meta configuration.");
			}
			
			//need only 1 or 0 constant
			if (this.constants != null && this.constants.Count > 1)
			{
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryMissingException("Constants", "More than one constant tag found in meta configuration.");
			}
			if (this.constants != null && this.constants.Count == 1 && ((Constant)this.constants[0]).ConfigProviders.Count == 0)
			{
				throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryMissingException("Constants", "Need at least one configuration provider in the constants tag.");
			}
			
			//need no duplicated module id
			System.Collections.Hashtable idMap = new System.Collections.Hashtable(this.modules.Count);
			for (int i = 0; i < this.modules.Count; i++)
			{
				Module module = (Module) this.modules[i];
				module.Validate();
				if (idMap.Contains(module.Id))
				{
					throw new Intuit.Spc.Foundations.Primary.Config.SpcfMetaConfigEntryInvalidException("Duplicate module id found in meta configuration: " + module.Id);
				}
				
				idMap.Add(module.Id, "");
			}
		}
		
		public override string ToString()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder("meta-config modules:\n");
			foreach (Module module in this.modules)
			{
				result.Append("id=");
				result.Append(module.Id);
				result.Append("; ");
			}
			return result.ToString();
		}
	}
}
