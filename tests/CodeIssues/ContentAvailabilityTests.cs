using System;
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
      "  string Greet(string name) { return \"Hi \" + name + \"!\"; }\n" +
      "  string Format(string name) { return string.Format(\"{0}\", \"Hi \" + name + \"!\"); }\n" +
      "  string Pick(string s) { return null == s ? \"d\" : s; }\n" +
      "  string Mirror(string s) { return null == s ? s : \"d\"; }\n" +
      "}\n";

    // A refactoring asks SolriNex.Content by its own name from its availability check; FensaRia's
    // plug-in answers through the helper that stands for it: a method that reads an instance field
    // cannot be static, one that uses only its parameter can.
    [Fact]
    public void MakeMemberStaticIsAvailableOnlyWhereNoInstanceMemberIsReached()
    {
      WithContent(counter =>
      {
        Assert.False(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Make Member Static", (Method)counter.Nodes[1]));
        Assert.True(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Make Member Static", (Method)counter.Nodes[2]));
      });
    }

    // String.Format can be used for a chain that joins text and values, but not for one that is
    // already an argument of String.Format.
    [Fact]
    public void UseStringFormatIsNotOfferedInsideAStringFormatCall()
    {
      WithContent(counter =>
      {
        Expression joined = ((Return)((Method)counter.Nodes[3]).Nodes[0]).Expression;
        Expression formatted = ((MethodCallExpression)((Return)((Method)counter.Nodes[4]).Nodes[0]).Expression).Arguments[1];
        Assert.True(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Use String.Format", joined));
        Assert.False(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Use String.Format", formatted));
      });
    }

    // With null on the left of ==, the tested value must be in the false branch, as with "s == null".
    [Fact]
    public void NullCoalescingIsOfferedForNullOnTheLeft()
    {
      WithContent(counter =>
      {
        Expression pick = ((Return)((Method)counter.Nodes[5]).Nodes[0]).Expression;
        Expression mirror = ((Return)((Method)counter.Nodes[6]).Nodes[0]).Expression;
        Assert.True(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Compress to Null Coalescing Operation", pick));
        Assert.False(DevExpress.SolriNex.Core.SolriNex.Content.IsAvailable("Compress to Null Coalescing Operation", mirror));
      });
    }

    static void WithContent(Action<Class> check)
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
        check((Class)file.Nodes[0]);
      }
      finally
      {
        plugIn.FinalizePlugIn();
      }
    }
  }
}
