using System;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using SolriNex.Tests.Core;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	/// <summary>
	/// Runs the code providers of plug-ins whose product module has no licence here (the loader leaves them
	/// out): the check makes the plug-ins as the loader does (each initializes at the end of its designer's code), then runs each provider by name.
	/// </summary>
	static class CodeProviderJobs
	{
		public static void With(System.Action jobs, params StandardPlugIn[] plugIns)
		{
			try
			{
				jobs();
			}
			finally
			{
				foreach (StandardPlugIn plugIn in plugIns)
				{
					plugIn.FinalizePlugIn();
					plugIn.Dispose();
				}
			}
		}

		/// <summary>The document's text without white space and the text commands' marks.</summary>
		public static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""); }
		}

		/// <summary>Places the caret at the text (and offset into it), runs the provider there and checks the code it leaves.</summary>
		public static void Apply(string name, string at, int offset, string expected)
		{
			HostSession.CaretAt(at, offset);
			ContentProvider provider = Nex.CodeMod.Get(name);
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
			Assert.Contains(expected, Code);
		}
	}
}
