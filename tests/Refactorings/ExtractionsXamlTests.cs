/*
 * Tests three providers of the XAML extraction plug-ins. Each test method runs a host session on a
 * XAML document, and inside it creates the plug-in, calls InitializePlugIn before using its
 * providers and FinalizePlugIn at the end. The caret is placed, the provider is required to be
 * available, and then it is run directly or through a submenu item. Before a buffer is compared,
 * carriage returns and any «…» spans are stripped out of it.
 */
using System.IO;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using IdeStandIn;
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
				// The provider is looked up by name after initialization, and is required to be
				// available at the caret.
				plugIn.InitializePlugIn();
				// Offset 2 puts the caret inside the "Button.Template" tag name.
				HostSession.CaretAt("<Button.Template", 2);
				ContentProvider provider = Nex.Content.Get("Extract to XAML Template");
				Assert.Contains(provider, Nex.Content.AvailableProviders);
				provider.Execute();
				// A Window.Resources block is inserted right after the Window start tag, the
				// template's key is the control's element name plus "Template", and the Button
				// becomes an empty element whose Template attribute points at that key.
				Assert.Equal("<Window x:Class=\"App.Window1\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Window.Resources>\n\t<ResourceDictionary>\n\t\t<ControlTemplate x:Key=\"ButtonTemplate\">\n\t\t\t<Border />\n\t\t</ControlTemplate>\n\t</ResourceDictionary>\n</Window.Resources>\n<Grid>\n<Button Template=\"{StaticResource ButtonTemplate}\" />\n</Grid>\n</Window>\n", Regex.Replace(HostSession.Document.Buffer.Text, @"\r|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}

		// Extract to XAML Resource, with a new file picked from its menu, moves the attribute's value into a new
		// resource dictionary that the window merges, and has the attribute use it as a static resource; the replace
		// all provider does so for each copy of the value.
		[Fact]
		public void TheValueGoesToANewResourceFile()
		{
			// Deletes the Words.xaml file that the provider creates beside the session's document,
			// so this test begins without it.
			File.Delete(Path.Combine(Path.GetTempPath(), "HostSession", "Words.xaml"));
			HostSession.Run("Window2.xaml", "<Window x:Class=\"App.Window2\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:c=\"clr-namespace:System.Collections;assembly=mscorlib\">\n<Grid>\n<c:DictionaryEntry Value=\"example.org\" />\n<c:DictionaryEntry Value=\"home\" />\n<c:DictionaryEntry Value=\"home\" />\n</Grid>\n</Window>\n", ExtractResource);
		}
		static void ExtractResource()
		{
			using (ExtractToXAMLResourcePlugIn plugIn = new ExtractToXAMLResourcePlugIn())
			{
				plugIn.InitializePlugIn();
				// The submenu item is identified by the full path of the file to create, beside
				// the window's document.
				string words = Path.Combine(Path.GetDirectoryName(HostSession.Document.FullName), "Words.xaml");
				HostSession.CaretAt("example", 2);
				ContentProvider provider = Nex.Content.Get("Extract to XAML Resource");
				Assert.Contains(provider, Nex.Content.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem(words)).Execute();
				// The second extraction runs in the window's document, so that document is made
				// active again before the caret is placed.
				HostSession.Document.Activate();
				HostSession.CaretAt("home", 2);
				// The replace all provider handles both copies of "home" in one run and reuses the
				// same resource file.
				provider = Nex.Content.Get("Extract to XAML Resource (replace all)");
				Assert.Contains(provider, Nex.Content.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem(words)).Execute();
				// The keys come out as "Resourceexample" for "example.org" and "Resourcehome" for
				// "home". The window merges Words.xaml through its resources instead of holding
				// the values itself.
				Assert.Equal("<Window x:Class=\"App.Window2\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:c=\"clr-namespace:System.Collections;assembly=mscorlib\"><Window.Resources>\n\t<ResourceDictionary>\n\t\t<ResourceDictionary.MergedDictionaries>\n\t\t\t<ResourceDictionary Source=\"Words.xaml\" />\n\t\t</ResourceDictionary.MergedDictionaries>\n\t</ResourceDictionary>\n</Window.Resources>\n<Grid>\n<c:DictionaryEntry Value=\"{StaticResource Resourceexample}\" />\n<c:DictionaryEntry Value=\"{StaticResource Resourcehome}\" />\n<c:DictionaryEntry Value=\"{StaticResource Resourcehome}\" />\n</Grid>\n</Window>\n", Regex.Replace(HostSession.Document.Buffer.Text, @"\r|«[^»]*»", ""));
				// All whitespace is removed before the check, which is why attribute names run
				// together, as in "System:Stringx:Uid".
				Assert.Contains("<System:Stringx:Uid=\"Resourceexample\"x:Key=\"Resourceexample\">example.org</System:String><System:Stringx:Uid=\"Resourcehome\"x:Key=\"Resourcehome\">home</System:String></ResourceDictionary>",
					Regex.Replace(((DocumentObject)Nex.ApplicationObject.Documents.Item("Words.xaml")).Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}

		// Replace with XAML Resource puts a static resource of the dictionary's entry of the same value and type in
		// place of the attribute's value.
		[Fact]
		public void TheValueIsReplacedWithTheResource()
		{
			// The dictionary holds a String named Site and a DictionaryEntry whose Value attribute
			// repeats the string's text.
			HostSession.Run("Dictionary1.xaml", "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:s=\"clr-namespace:System;assembly=mscorlib\" xmlns:c=\"clr-namespace:System.Collections;assembly=mscorlib\">\n<s:String x:Key=\"Site\">example.org</s:String>\n<c:DictionaryEntry x:Key=\"Address\" Value=\"example.org\" />\n</ResourceDictionary>\n", ReplaceWithResource);
		}
		static void ReplaceWithResource()
		{
			using (ExtractToXAMLResourcePlugIn plugIn = new ExtractToXAMLResourcePlugIn())
			{
				plugIn.InitializePlugIn();
				// "Value=\"" is 7 characters long, so offset 9 puts the caret inside the
				// attribute's value.
				HostSession.CaretAt("Value=\"example", 9);
				ContentProvider provider = Nex.Content.Get("Replace with XAML Resource");
				Assert.Contains(provider, Nex.Content.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem("Site?" + HostSession.Document.FullName)).Execute();
				Assert.Contains("<c:DictionaryEntry x:Key=\"Address\" Value=\"{StaticResource Site}\" />", Regex.Replace(HostSession.Document.Buffer.Text, @"«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
