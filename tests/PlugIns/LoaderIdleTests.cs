using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Loader;
using SolriNex.Tests.Core;
using Xunit;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class LoaderIdleTests
	{
		// A plug-in the user set to load on idle (ElmeLix, in the loader's plug-in user data) waits at the second start
		// (the first profiles the plug-ins) and loads once the editor idles.
		[Fact]
		public void APlugInSetToLoadOnIdleLoadsWhenTheEditorIdles()
		{
			// The user's folder (settings and logs), as the user may set it, is the test's own.
			string user = Path.Combine(Path.GetTempPath(), "idle-load-" + Guid.NewGuid().ToString("N"));
			string data = Path.Combine(user, "Settings/Loader/PlugIn User Data.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(data));
			File.WriteAllText(data, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Settings>\n <Category Name=\"Loader\">\n  <Page Name=\"PlugIn User Data\">\n   <Language Name=\"*Neutral*\">\n"
				+ "    <Section Name=\"ElmeLix\">\n     <Option Name=\"LoadType\" Value=\"OnIdle\" />\n    </Section>\n   </Language>\n  </Page>\n </Category>\n</Settings>\n");
			ZenmeRixPaths paths = new ZenmeRixPaths();
			string saved = paths.UserOverridePath;
			paths.UpdateUserPath(user);
			try
			{
				HostSession.Run("Idle.cs", "class A\n{\n}\n", delegate { });
				HostSession.Run("Idle.cs", "class A\n{\n}\n", WaitForIdleLoad);
			}
			finally
			{
				paths.UpdateUserPath(saved);
			}
			Assert.Contains("Loading ElmeLix on idle.", File.ReadAllText(Path.Combine(user, "Log/ShutDown.xml")));
		}
		static void WaitForIdleLoad()
		{
			PlugInAssembly elmeLix = null;
			foreach (IPlugInAssemblyCollection collection in Nex.LoaderEngine.GetPlugInsCollections())
				foreach (PlugInAssembly assembly in collection)
					if (Path.GetFileName(assembly.FileName) == "ElmeLix.dll")
						elmeLix = assembly;
			HostSession.WaitFor(() => elmeLix.Loaded, 10);
		}
	}
}
