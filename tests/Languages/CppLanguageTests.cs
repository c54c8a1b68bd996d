using System;
using System.Globalization;
using System.IO;
using System.Threading;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.StructuralParser;
using Refactor_DefineDirectives;
using SolriNex.Tests.Core;
using TelraTro;
using TelraTro.CppParser;
using TelraTro.ParsedFileCache;
using Xunit;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Languages
{
  public class CppLanguageTests
  {
    static string Tree(LanguageElement element, string indent)
    {
      string result = indent + element.GetType().Name + " " + element.Name + " " + element.Range + "\n";
      foreach (LanguageElement child in element.Nodes)
        result += Tree(child, indent + "  ");
      return result;
    }

    // A .cpp file parses into its class, the methods in and outside it and their statements
    // (a switch with its case and default), each at its range; the preprocessor reads the
    // #define and passes over the branch of the #ifdef that is not taken.
    [Fact]
    public void ParsesClassesMethodsAndStatementsAtTheirRanges()
    {
      string code =
        "class Counter\r\n" +
        "{\r\n" +
        "public:\r\n" +
        "\tint Add(int value)\r\n" +
        "\t{\r\n" +
        "\t\tif (value > 0)\r\n" +
        "\t\t\tcount = value;\r\n" +
        "\t\treturn count;\r\n" +
        "\t}\r\n" +
        "private:\r\n" +
        "\tint count;\r\n" +
        "};\r\n" +
        "#define LIMIT 10\r\n" +
        "#ifdef NOTHING\r\n" +
        "int hidden;\r\n" +
        "#else\r\n" +
        "int Counter::Reset(const char* name, Counter& other)\r\n" +
        "{\r\n" +
        "\tfor (int i = 0; i < LIMIT; i++)\r\n" +
        "\t\tcount += other.Add(i) * 2;\r\n" +
        "\twhile (count > 100) { count--; }\r\n" +
        "\tswitch (count)\r\n" +
        "\t{\r\n" +
        "\tcase 1:\r\n" +
        "\t\tbreak;\r\n" +
        "\tdefault:\r\n" +
        "\t\tcount = 0;\r\n" +
        "\t}\r\n" +
        "\treturn Add(-1);\r\n" +
        "}\r\n" +
        "#endif\r\n";
      LanguageElement file = new ParserCpp().ParseString(code);
      Assert.Equal(
        "SourceFile  (0, 0)-(32, 1)\n" +
        "  Class Counter (1, 1)-(12, 3)\n" +
        "    MemberVisibilitySpecifier public (3, 1)-(3, 8)\n" +
        "    Method Add (4, 2)-(9, 3)\n" +
        "      If  (6, 3)-(7, 18)\n" +
        "        Assignment  (7, 4)-(7, 18)\n" +
        "      Return  (8, 3)-(8, 16)\n" +
        "    MemberVisibilitySpecifier private (10, 1)-(10, 9)\n" +
        "    Variable count (11, 2)-(11, 12)\n" +
        "  Method Reset (17, 1)-(30, 2)\n" +
        "    For  (19, 2)-(20, 29)\n" +
        "      Assignment  (20, 3)-(20, 29)\n" +
        "    While  (21, 2)-(21, 34)\n" +
        "      Statement count-- (21, 24)-(21, 32)\n" +
        "    Switch  (22, 2)-(28, 3)\n" +
        "      Case  (24, 2)-(26, 2)\n" +
        "        Break  (25, 3)-(25, 9)\n" +
        "      Case  (26, 2)-(28, 2)\n" +
        "        Assignment  (27, 3)-(27, 13)\n" +
        "    Return  (29, 2)-(29, 17)\n",
        Tree(file, ""));
      Method reset = (Method)file.Nodes[1];
      Assert.Equal("Counter", reset.NameQualifier.Name);
      Assert.Equal(2, reset.ParameterCount);
      Assert.Equal("Counter", ((Param)reset.Parameters[1]).MemberTypeReference.Name);
      Assert.Equal("int", reset.MemberTypeReference.Name);
    }

    // A comment that ends in "**/" after a #define ends there: the declarations after it are read.
    [Fact]
    public void DirectiveCommentEndingInTwoStarsEnds()
    {
      LanguageElement file = new ParserCpp().ParseString("#define LIMIT 10 /* limit **/\r\nint a;\r\n");
      Assert.Equal("SourceFile  (0, 0)-(3, 1)\n  Variable a (2, 1)-(2, 7)\n", Tree(file, ""));
    }

    // The parse cache keeps a header's last write time: saved under one culture, it reads back the same under another.
    [Fact]
    public void TheCacheReadsTheLastWriteTimeBackUnderAnotherCulture()
    {
      string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(folder);
      CacheFileSystem files = new CacheFileSystem(Path.Combine(folder, "Storage.dat"), Path.Combine(folder, "Index.dat"));
      FilesCache saved = new FilesCache(null), loaded = new FilesCache(null);
      ParsedFile file = new ParsedFile("a.h");
      file.LastWriteTime = new DateTime(2020, 1, 2, 15, 4, 5);
      saved.AddParsedFile(file);
      CultureInfo culture = Thread.CurrentThread.CurrentCulture;
      try
      {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        CacheSerializingHelper.SerializeFilesCache(files, saved);
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
        CacheSerializingHelper.DeserializeFilesCache(files, loaded);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
        Directory.Delete(folder, true);
      }
      Assert.Equal(file.LastWriteTime, loaded.Cache[0].LastWriteTime);
    }

    // A template argument list inside another one does not end the outer list: the member is read.
    [Fact]
    public void NestedTemplateArgumentsKeepTheMember()
    {
      LanguageElement type = (LanguageElement)new ParserCpp().ParseString("class A\r\n{\r\n\tMap<Vec<int>, Foo> m;\r\n\tint z;\r\n};\r\n").Nodes[0];
      Assert.Equal("Class A\n  Variable m\n  Variable z\n", System.Text.RegularExpressions.Regex.Replace(Tree(type, ""), " \\(.*", ""));
    }

    // "struct S" and "enum E" before a variable read as a struct and an enum reference.
    [Fact]
    public void ElaboratedStructAndEnumKeepTheirKind()
    {
      LanguageElement file = new ParserCpp().ParseString("struct S s;\r\nenum E e;\r\n");
      Assert.Equal(ElaboratedKind.Struct, ((ElaboratedTypeReference)((Variable)file.Nodes[0]).MemberTypeReference).ElaboratedKind);
      Assert.Equal(ElaboratedKind.Enum, ((ElaboratedTypeReference)((Variable)file.Nodes[1]).MemberTypeReference).ElaboratedKind);
    }

    // A string holding a quote and a backslash is written with them escaped, as it was read.
    [Fact]
    public void GeneratorEscapesQuotesAndBackslashesInStrings()
    {
      string code = "void Run()\r\n{\r\n\tSay(\"a \\\"b\\\" \\\\c\");\r\n}\r\n";
      Assert.Equal(code, new CppCodeGen().GenerateCode(new ParserCpp().ParseString(code)));
    }

    // C++/CLI: a public ref class reads as one; a property block reads as a Property with its get and set, an
    // event and a delegate (in the class and outside it, with an attribute) as theirs; a
    // local of a (qualified or generic) handle or pointer type that no declaration in the file names, with or
    // without a value (gcnew or new of that type), reads as a declaration, not as an expression; a class declared
    // ahead (class Later;) is a reference to it and takes nothing after it.
    [Fact]
    public void ParsesCppCliMembersAndHandleLocals()
    {
      string code = "public ref class Holder\r\n{\r\npublic:\r\n\tproperty int P\r\n\t{\r\n\t\tint get() { return p; }\r\n"
        + "\t\tvoid set(int value) { p = value; }\r\n\t}\r\n\tevent System::EventHandler^ Changed;\r\n"
        + "\tdelegate void Handler(int value);\r\n\tvoid Run()\r\n\t{\r\n"
        + "\t\tSystem::Text::StringBuilder^ s = gcnew System::Text::StringBuilder();\r\n"
        + "\t\tBuilder^ b = gcnew Builder();\r\n\t\tFoo* f = new Foo(1);\r\n\t\tList<int>^ l = gcnew List<int>();\r\n\t\tString^ t;\r\n\t}\r\n};\r\nclass Later;\r\n[Obsolete]\r\ndelegate void Notify(int value);\r\n";
      Assert.Equal(
        "SourceFile  (0, 0)-(23, 1)\n" +
        "  ManagedClass Holder (1, 1)-(19, 3)\n" +
        "    MemberVisibilitySpecifier public (3, 1)-(3, 8)\n" +
        "    Property P (4, 2)-(8, 3)\n" +
        "      Get get (6, 3)-(6, 26)\n" +
        "        Return  (6, 15)-(6, 24)\n" +
        "      Set set (7, 3)-(7, 37)\n" +
        "        Assignment  (7, 25)-(7, 35)\n" +
        "    Event Changed (9, 2)-(9, 38)\n" +
        "    DelegateDefinition Handler (10, 2)-(10, 35)\n" +
        "    Method Run (11, 2)-(18, 3)\n" +
        "      InitializedVariable s (13, 3)-(13, 72)\n" +
        "      InitializedVariable b (14, 3)-(14, 32)\n" +
        "      InitializedVariable f (15, 3)-(15, 23)\n" +
        "      InitializedVariable l (16, 3)-(16, 36)\n" +
        "      Variable t (17, 3)-(17, 13)\n" +
        "  ElaboratedTypeReference Later (20, 1)-(20, 13)\n" +
        "  DelegateDefinition Notify (22, 1)-(22, 33)\n",
        Tree(new ParserCpp().ParseString(code), ""));
    }

    // A class declared __sealed or __abstract in a function's body reads as a sealed or abstract class of the method,
    // with its member, and the if after it as the method's: the keyword began a declaration whose type took none of
    // its branches, so the declaration read nothing and StatementSeq called Statement on the keyword for ever.
    [Fact]
    public void ParsesSealedAndAbstractLocalClasses()
    {
      foreach (string head in new[] { "__sealed class Local\r\n    {\r\n    public:\r\n        int n;\r\n    };", "__abstract class Shape { public: int n; };" })
      {
        LanguageElement main = (LanguageElement)new ParserCpp().ParseString("#include <stdio.h>\r\n\r\nint main()\r\n{\r\n    " + head
          + "\r\n    Local l;\r\n    l.n = 5;\r\n    if (l.n > 3)\r\n        printf(\"big\\n\");\r\n    return 0;\r\n}\r\n").Nodes[0];
        Assert.Equal("Method main\n  Class " + head.Split(' ', '\r')[2] + "\n    MemberVisibilitySpecifier public\n    Variable n\n  Variable l\n  Assignment \n  If \n"
          + "    MethodCall printf\n      MethodReferenceExpression printf\n  Return \n", System.Text.RegularExpressions.Regex.Replace(Tree(main, ""), " \\(.*", ""));
        Assert.True(head.StartsWith("__sealed") ? ((TypeDeclaration)main.Nodes[0]).IsSealed : ((TypeDeclaration)main.Nodes[0]).IsAbstract);
      }
    }

    // The C++ generator writes what the C++ parser reads: a namespace, a class with its public base, access labels, a
    // constructor with its initializer, a pure virtual method, a parameter pointing to const, fields (two in one
    // declaration, an array), a method defined outside its class, its statements and expressions (a nested
    // name, sizeof, new and delete, a cast); a property built as the refactorings build one gets its get and set,
    // a member of this its "->"; a try and a catch of any exception keep their braces, the catch its "(...)".
    [Fact]
    public void GeneratorWritesWhatTheParserReads()
    {
      string code = "namespace Shapes\r\n{\r\n\tclass Counter : public Base\r\n\t{\r\n\tpublic:\r\n"
        + "\t\tCounter()\r\n\t\t: count(0)\r\n\t\t{\r\n\t\t}\r\n"
        + "\t\tvirtual int Add(int value, const char *name) = 0;\r\n\tprivate:\r\n"
        + "\t\tint count, other;\r\n\t\tstatic int total[10];\r\n\t};\r\n}\r\n"
        + "int Counter::Reset(Counter &other)\r\n{\r\n\tfor (int i = 0; i < 10; i++)\r\n\t{\r\n"
        + "\t\tcount += other.Add(i, \"a\") * 2;\r\n\t}\r\n\tint *p = new int(5);\r\n"
        + "\tdelete p;\r\n\tthis->count = (int)3.5 + sizeof(int);\r\n\ttry\r\n\t{\r\n"
        + "\t\tRun();\r\n\t}\r\n\tcatch (...)\r\n\t{\r\n\t\tthrow ;\r\n\t}\r\n"
        + "\tdo\r\n\t{\r\n\t\tcount++;\r\n\t}\r\n"
        + "\twhile (!(count == 2) && p != nullptr);\r\n\treturn Shapes::Add(-1);\r\n}\r\n"
        + "public ref class Box\r\n{\r\npublic:\r\n\tproperty String^ Name\r\n\t{\r\n\t\tString^ get()\r\n\t\t{\r\n\t\t\treturn name;\r\n\t\t}\r\n"
        + "\t\tvoid set(String ^value)\r\n\t\t{\r\n\t\t\tname = value;\r\n\t\t}\r\n\t}\r\n\tproperty int P\r\n\t{\r\n\t\tint get()\r\n\t\t{\r\n\t\t\treturn 1;\r\n\t\t}\r\n\t}\r\n};\r\n";
      Assert.Equal(code, new CppCodeGen().GenerateCode(new ParserCpp().ParseString(code)));
      ElementBuilder builder = new ElementBuilder();
      Get getter = builder.BuildGetter();
      builder.AddReturn(getter, builder.BuildElementReference("size"));
      Set setter = builder.BuildSetter();
      builder.AddAssignment(setter, new QualifiedElementReference(new ThisReferenceExpression(), "size", SourceRange.Empty), builder.BuildElementReference("value"));
      Assert.Equal("property int Size\r\n{\r\n\tint get()\r\n\t{\r\n\t\treturn size;\r\n\t}\r\n"
        + "\tvoid set(int value)\r\n\t{\r\n\t\tthis->size = value;\r\n\t}\r\n}\r\n",
        new CppCodeGen().GenerateCode(builder.BuildProperty("int", "Size", getter, setter)));
      Method run = builder.BuildMethod("void", "Run");
      builder.AddMethodCall(builder.AddTry(run), "Step");
      run.AddNode(new Catch());
      Assert.Equal("void Run()\r\n{\r\n\ttry\r\n\t{\r\n\t\tStep();\r\n\t}\r\n\tcatch (...)\r\n\t{\r\n\t}\r\n}\r\n",
        new CppCodeGen().GenerateCode(run));
    }

    // The C++ language registers at the start and parses the .cpp the IDE opens; the refactorings write C++:
    // Reverse Conditional inverts the if's condition and swaps its branches, Introduce Constant declares a const
    // above the if for the literal its branch assigns (the else, alone while the declaration is typed, reads as a
    // statement), Use Const (149, created as the loader creates it) makes the #define a
    // const, Introduce Local declares the selected expression's local by the C++ name of its type (int); Use typedef
    // makes a #define of a type of two words a typedef, Add Contract's Assertion checks the pointer against nullptr
    // through Debug::Assert, Extract Method moves statements that end in a return to a method that adds no return;
    // Inline Constant puts the value of the constant the assignment reads in its place and removes it, Move Method to
    // Source File leaves the method's prototype on its line and defines Counter::Size after the other definition;
    // Safe Rename marks the method it keeps with the attributes (their qualifiers ::) that tell to call the new one.
    [Fact]
    public void RefactoringsWriteCpp()
    {
      HostSession.Run("Refactorings.h", "#define LIMIT 10\r\n#define WORD unsigned int\r\nclass Counter\r\n{\r\npublic:\r\n\tint Add(int value)\r\n\t{\r\n\t\tif (value > LIMIT)\r\n"
        + "\t\t\tcount = value;\r\n\t\telse\r\n\t\t\tcount = 0;\r\n\t\treturn count * 100;\r\n\t}\r\n\tint Check(char* name, int step)\r\n\t{\r\n\t\t\r\n"
        + "\t\tstep += 2;\r\n\t\treturn step;\r\n\t}\r\n\tint Size()\r\n\t{\r\n\t\treturn count;\r\n\t}\r\nprivate:\r\n\tint count;\r\n};\r\n", Refactor,
        "Refactorings.cpp", "#include \"Refactorings.h\"\r\nint Counter::Reset()\r\n{\r\n\treturn 0;\r\n}\r\n");
    }
    static void Refactor()
    {
      Assert.Equal("C/C++", Nex.Language.Active);
      UseConstPlugIn useConst = new UseConstPlugIn();
      UseTypedefPlugIn useTypedef = new UseTypedefPlugIn();
      foreach (string[] job in new[] { new[] { "if (", "Reverse Conditional" }, new[] { " 0;", "Introduce Constant" }, new[] { "LIMIT 10", "Use Const" }, new[] { "WORD unsigned", "Use typedef" },
        new[] { "INT_count;", "Inline Constant" }, new[] { "Size()", "Move Method to Source File" } })
      {
        if (job[0] == "Size()")
        {
          // The user has looked at the source file (its tab, then the header's again): the add-in has read it.
          string header = Nex.Documents.ActiveTextDocument.FullName;
          foreach (string file in new[] { System.IO.Path.ChangeExtension(header, "cpp"), header })
          {
            Nex.ApplicationObject.ItemOperations.OpenFile(file);
            for (int waited = 0; waited < 500 || ParseWorkerThread.Instance.IsParsing || ParseWorkerThread.Instance.HasFilesToParse; waited += 10)
            {
              System.Windows.Forms.Application.DoEvents();
              System.Threading.Thread.Sleep(10);
            }
          }
        }
        HostSession.CaretAt(job[0], 1);
        DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get(job[1]);
        Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
        provider.Execute();
      }
      useConst.FinalizePlugIn();
      useTypedef.FinalizePlugIn();
      HostSession.CaretAt("int step)", 17);
      DevExpress.SolriNex.Core.ContentProvider addContract = Nex.CodeMod.Get("Add Contract");
      Assert.Contains(addContract, Nex.CodeMod.AvailableProviders);
      ((DevExpress.SolriNex.Core.ISmartTagItem)addContract.GetSubMenuItem("Assertion")).Execute();
      HostSession.SelectAt("step += 2;\r\n\t\treturn step;");
      DevExpress.SolriNex.Core.RefactoringProviderBase extractMethod = Nex.Refactoring.Get("Extract Method");
      Assert.Contains(extractMethod, Nex.Refactoring.AvailableRefactorings);
      extractMethod.Execute();
      Nex.Actions.Get("Target Picker Accept").DoExecute();
      HostSession.SelectAt("count * 100");
      DevExpress.SolriNex.Core.RefactoringProviderBase introduceLocal = Nex.Refactoring.Get("Introduce Local");
      Assert.Contains(introduceLocal, Nex.Refactoring.AvailableRefactorings);
      introduceLocal.Execute();
      HostSession.CaretAt("Add(int", 1);
      DevExpress.SolriNex.Core.RefactoringProviderBase safeRename = Nex.Refactoring.Get("Safe Rename");
      Assert.Contains(safeRename, Nex.Refactoring.AvailableRefactorings);
      safeRename.Execute();
      Assert.Equal("#include \"Refactorings.h\"\r\nint Counter::Reset()\r\n{\r\n\treturn 0;\r\n}\r\nint Counter::Size()\r\n{\r\n\treturn count;\r\n}\r\n",
        Nex.Documents.GetTextDocument(System.IO.Path.ChangeExtension(Nex.Documents.ActiveTextDocument.FullName, "cpp")).Text);
      Assert.Equal("const int LIMIT = 10;\nusing namespace System::Diagnostics;\nusing namespace System::ComponentModel;\ntypedef unsigned int WORD;\nclass Counter\n{\npublic:\n"
        + "\t[System::Obsolete(\"Use NewAdd instead.\")]\n\t[EditorBrowsable(EditorBrowsableState::Never)]\n\tint Add(int value)\n\t{\n\t\treturn NewAdd(value);\n\t}\n"
        + "\tint NewAdd(int value)\n\t{\n\t\tif (value <= LIMIT)\n"
        + "\t\t\tcount = 0;\n\t\telse\n\t\t\tcount = value;\n\t\tint newVariable = count * 100;\n\t\treturn newVariable;\n\t}\n"
        + "\tint CheckExtracted(int step)\n\t{\n\t\tstep += 2;\n\t\treturn step;\n\t}\n\n\tint Check(char* name, int step)\n\t{\n"
        + "\t\tDebug::Assert(name != nullptr, \"name is nullptr.\");\n\t\treturn CheckExtracted(step);\n\t}\n\tint Size();\nprivate:\n\tint count;\n};\n",
        System.Text.RegularExpressions.Regex.Replace(HostSession.Document.Buffer.Text, "«[^»]*»|\r", ""));
    }
  }
}
