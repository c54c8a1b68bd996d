using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SelectionInversionTests
	{
		// Translating selected Delphi lines to C# (035, its plug-in created as the loader creates it; its product has
		// no licence here): a var parameter stays by reference.
		[Fact]
		public void AVarParameterBecomesRef()
		{
			HostSession.Run("Delphi.cs", "class A\n{\nprocedure Inc(var a: Integer);\n}\n", Translate);
		}
		static void Translate()
		{
			string plugIns = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug/PlugIns/");
			using ((System.IDisposable)System.Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(plugIns + "CR_SelectionHandling.dll").GetType("CR_SelectionInversion.SelectionInversionPlugIn")))
			{
				HostSession.SelectAt("procedure Inc(var a: Integer);");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("TranslateSelectionFromDelphiToCS");
				Assert.Contains("void Inc(ref int a)", HostSession.Document.Buffer.Text);
			}
		}
	}
}
