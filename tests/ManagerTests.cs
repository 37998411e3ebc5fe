/*
 * Checks that a manager built from meta-config text returns, for each module id, a configuration
 * drawn from that module's providers, and rejects ids it was not given. Input files go into a
 * fresh temporary folder, so each test reads only its own data.
 */
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.PrimarySpecific.Config;
using Xunit;

namespace Spcf.Config.Tests
{
	public class ManagerTests
	{
		[Fact]
		public void GivesTheEntriesOfEachModuleFromAllItsProviders()
		{
			string folder = TestFiles.NewFolder();
			// One file feeds both modules through different nodes, so module A must see only the
			// entries under db.
			string first = TestFiles.Write(folder, "first.xml", "<app><db>" + TestFiles.Entries("db.host", "localhost") + "</db>"
				+ "<shared>" + TestFiles.Entries("color", "red", "size", "L") + "</shared></app>");
			string second = TestFiles.Write(folder, "second.xml", "<root>" + TestFiles.Entries("color", "blue", "shape", "round") + "</root>");

			SpcfConfigurationManagerImpl manager = TestFiles.Manager(
				"<module id='A'><xml file='" + first + "' node='db'/></module>"
				+ "<module id='B'><xml file='" + first + "' node='shared'/><xml file='" + second + "'/></module>");

			ISpcfImmutableConfiguration a = manager.GetConfiguration("A");
			Assert.Equal("localhost", a.GetString("db.host"));
			Assert.False(a.ContainsKey("color"));
			ISpcfImmutableConfiguration b = manager.GetConfiguration("B");
			// Module B lists the shared node before the second file, and color comes back red
			// rather than blue: for a key that both providers supply, the earlier provider wins.
			Assert.Equal(new[] { "red", "L", "round" }, new[] { b.GetString("color"), b.GetString("size"), b.GetString("shape") });
		}

		[Fact]
		public void RefusesAnUnknownModuleId()
		{
			string file = TestFiles.Write(TestFiles.NewFolder(), "a.xml", "<a/>");
			SpcfConfigurationManagerImpl manager = TestFiles.Manager("<module id='A'><xml file='" + file + "'/></module>");

			// ThrowsAny also accepts subclasses, and the message must name the requested id.
			SpcfConfigModuleException e = Assert.ThrowsAny<SpcfConfigModuleException>(() => manager.GetConfiguration("nosuch"));
			Assert.Contains("nosuch", e.Message);
		}
	}
}
