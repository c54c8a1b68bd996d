using System.IO;
using DevExpress.SolriNex.StructuralParser;
using FensaRia;
using RallaTo;
using Xunit;

namespace SolriNex.Tests.CodeIssues
{
  public class ContentAvailabilityTests
  {
    const string Source =
      "class Counter\n" +
      "{\n" +
      "  int _count;\n" +
      "  public int Get() { return _count; }\n" +
      "  public int Twice(int value) { return value * 2; }\n" +
      "}\n";

    // A refactoring asks SolriNex.Content by its own name from its availability check; FensaRia's
    // plug-in answers through the helper that stands for it: a method that reads an instance field
    // cannot be static, one that uses only its parameter can.
    [Fact]
    public void MakeMemberStaticIsAvailableOnlyWhereNoInstanceMemberIsReached()
    {
      DevExpress.SolriNex.Core.ServiceManager services = new DevExpress.SolriNex.Core.ServiceManager();
      DevExpress.SolriNex.Core.SolriNex.SetupServiceManager(services);
      services.InitializeAll(DevExpress.SolriNex.Core.InitializeCause.Startup);
      ContentAvailabilityPlugIn plugIn = new ContentAvailabilityPlugIn();
      plugIn.InitializePlugIn();
      try
      {
        string path = Path.Combine(Path.GetTempPath(), "ContentAvailabilityTests.cs");
        File.WriteAllText(path, Source);
        ParserBase parser = new CSharp30Parser();
        SourceFile file = parser.GetSourceFile(path);
        parser.ParseFile(file);
        Class counter = (Class)file.Nodes[0];
        Assert.False(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Make Member Static", (Method)counter.Nodes[1]));
        Assert.True(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Make Member Static", (Method)counter.Nodes[2]));
      }
      finally
      {
        plugIn.FinalizePlugIn();
      }
    }
  }
}
