namespace Intuit.Spc.Foundations.Portability
{
	/// <summary>
	/// Creates the portable helper objects of the platform.
	/// </summary>
	public class SpcfFactory
	{
		public static readonly SpcfFactory Instance = new SpcfFactory();

		public SpcfStringBuilder CreateStringBuilder(string value)
		{
			return new SpcfStringBuilder(value);
		}
	}
}
