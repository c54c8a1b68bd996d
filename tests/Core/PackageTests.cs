using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.TextMarkers;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	/// <summary>The IDE's packages, which the host loads and sites at its start, before the add-in connects.</summary>
	public class PackageTests
	{
		// SolriNex's package (055) proffers its marker service: the host registers the package's marker types, and the
		// core's text markers, which reach the host through the package's site, mark a range with them.
		[Fact]
		public void TheSolriNexPackageRegistersItsMarkerTypes()
		{
			HostSession.Run("PackageMarkers.cs", "class A\n{\n\tint x;\n}\n", MarkWithThePackagesTypes);
		}
		static void MarkWithThePackagesTypes()
		{
			string[] markers = { "44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC", "44B08A0F-A4C5-43ba-8F39-90474DE6EFA5", "44B08A0F-A4C5-43ba-B148-EAB4B36CBC42",
				"44B08A0F-A4C5-43ba-A84C-7CC8F597E15E", "44B08A0F-A4C5-43ba-B75B-378EAEA4AC52", "44B08A0F-A4C5-43ba-8288-98B6FEB52FC6", "44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247" };
			System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
			foreach (string marker in markers)
			{
				Guid guid = new Guid(marker);
				int id;
				Assert.Equal(0, VisualStudioServices.VsTextManager.GetRegisteredMarkerTypeID(ref guid, out id));
				Assert.DoesNotContain(id, ids);
				ids.Add(id);
			}
			SourceRange range = new SourceRange(3, 6, 3, 7);
			ITextMarker textMarker = TextMarkerFactory.CreateTextMarker(TextMarkerType.Error, DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument, range);
			Assert.False(textMarker.IsReleased);
			Assert.Equal(range, textMarker.Range);
			textMarker.Release();
			Assert.True(textMarker.IsReleased);
		}

		// The ZenmeRix package (077) follows the add-in's load with the IDE's UI contexts: loaded while it is connected.
		[Fact]
		public void TheZenmeRixPackageSetsTheLoadedContext()
		{
			HostSession.Run("PackageContexts.cs", "class A\n{\n}\n", CheckTheContexts);
		}
		static void CheckTheContexts()
		{
			Assert.Equal(1, ContextActive("62D848BD-D2B1-4dca-A92B-8E15762B6F02"));
			Assert.Equal(0, ContextActive("8BFCCBD5-4911-4ec2-A934-09628034F483"));
		}
		static int ContextActive(string context)
		{
			Guid guid = new Guid(context);
			uint cookie;
			int active;
			Assert.Equal(0, VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref guid, out cookie));
			Assert.Equal(0, VisualStudioServices.VsShellMonitorSelection.IsCmdUIContextActive(cookie, out active));
			return active;
		}

		// The user's auto-load list for the running host's version may hold the key's default value, which names no
		// context: the package skips it and still sites, so the host starts.
		[Fact]
		public void TheZenmeRixPackageSkipsAnAutoLoadValueThatIsNoContext()
		{
			System.Diagnostics.FileVersionInfo host = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo;
			string path = System.IO.Path.Combine(new ZenmeRixPaths().RegistryRoot, "AutoLoadContexts-" + host.ProductMajorPart + "." + host.ProductMinorPart);
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path))
			{
				key.SetValue("", "");
				key.Flush();
			}
			try
			{
				HostSession.Run("PackageAutoLoad.cs", "class A\n{\n}\n", CheckTheContexts);
			}
			finally
			{
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path);
			}
		}

		// SolriNex Xpress's package (054) hands its site's services to its own: the host's text manager.
		[Fact]
		public void TheXpressPackageReachesTheHostsServices()
		{
			HostSession.Run("PackageServices.cs", "class A\n{\n}\n", CheckTheServices);
		}
		static void CheckTheServices()
		{
			Assert.Same(VisualStudioServices.VsTextManager, DevExpress.SolriNex.Express.Services.GetService<SVsTextManager, IVsTextManager>());
		}
	}
}
