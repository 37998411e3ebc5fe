using System;
using System.Reflection;

namespace Intuit.Spc.Foundations.PortabilitySpecific.Reflect
{
	/// <summary>
	/// Reflection helpers of the platform.
	/// </summary>
	public class SpcfClassImpl
	{
		/// <summary>
		/// Finds an assembly by its simple or full name among those already loaded, else loads it.
		/// </summary>
		/// <exception cref="System.IO.FileNotFoundException">when no such assembly can be loaded</exception>
		public static Assembly GetAssembly(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name == name || assembly.FullName == name)
				{
					return assembly;
				}
			}
			return Assembly.Load(name);
		}
	}
}
