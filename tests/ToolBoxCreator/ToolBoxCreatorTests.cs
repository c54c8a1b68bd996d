using System;
using System.IO;
using Xunit;

namespace SolriNex.Tests.ToolBoxCreator
{
    public class ToolBoxCreatorTests
    {
        // The tool as the setup starts it: it parses its switches and logs the products that the
        // platform switch selects, before it looks for an IDE to register the toolbox items with.
        [Fact]
        public void PlatformSwitchSelectsThatPlatformsProductsOnly() {
            string exe = typeof(global::ToolBoxCreator.Platform).Assembly.Location;
            string log = Path.GetTempFileName();
            AppDomain domain = AppDomain.CreateDomain("ToolBoxCreator");
            try {
                domain.ExecuteAssembly(exe, new string[] { "/LOG:" + log, "/PLATFORM:Web", "/Q" });
            } finally {
                AppDomain.Unload(domain);
            }
            string text = File.ReadAllText(log);
            Assert.Contains("\tASPxGridView", text);
            Assert.Contains("\tASPxTreeList", text);
            // "WEB;" must not match inside "WEB.GRIDVIEW;" or "WEB.SCHEDULER;".
            Assert.DoesNotContain("\tASPxEditors", text);
            Assert.DoesNotContain("\tASPxScheduler", text);
        }
    }
}
