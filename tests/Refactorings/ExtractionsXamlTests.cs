using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_ExtractionsXAML;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractionsXamlTests
	{
		// Extract to XAML Template moves a control's template into the resources of the window's class, keyed after the
		// control, and has the control use it as a static resource.
		[Fact]
		public void TheTemplateGoesToTheResources()
		{
			HostSession.Run("Window1.xaml", "<Window x:Class=\"App.Window1\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n<Grid>\n<Button>\n<Button.Template>\n<ControlTemplate>\n<Border />\n</ControlTemplate>\n</Button.Template>\n</Button>\n</Grid>\n</Window>\n", Extract);
		}
		static void Extract()
		{
			using (ExtractToXAMLTemplatePlugIn plugIn = new ExtractToXAMLTemplatePlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("<Button.Template", 2);
				ContentProvider provider = Nex.Content.Get("Extract to XAML Template");
				Assert.Contains(provider, Nex.Content.AvailableProviders);
				provider.Execute();
				Assert.Equal("<Window x:Class=\"App.Window1\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Window.Resources>\n\t<ResourceDictionary>\n\t\t<ControlTemplate x:Key=\"ButtonTemplate\">\n\t\t\t<Border />\n\t\t</ControlTemplate>\n\t</ResourceDictionary>\n</Window.Resources>\n<Grid>\n<Button Template=\"{StaticResource ButtonTemplate}\" />\n</Grid>\n</Window>\n", Regex.Replace(HostSession.Document.Buffer.Text, @"\r|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
