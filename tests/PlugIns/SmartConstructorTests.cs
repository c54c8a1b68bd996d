using CR_SmartConstructor;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartConstructorTests
	{
		// A template at class level that runs the SmartConstructor text command writes a constructor that takes
		// and assigns each field (the user's options ask for no pick of the fields).
		[Fact]
		public void TheConstructorAssignsEachField()
		{
			HostSession.Run("SmartConstructor.cs", "class A\n{\n\tint _a;\n\tstring _b;\n\tcc\n}\n", Expand);
		}
		static void Expand()
		{
			Expand(false);
			Assert.Contains("\tpublic A(int _a, string _b)\n\t{\n\t\tthis._a = _a;\n\t\tthis._b = _b;\n\t}\n}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		static void Expand(bool useSerialization)
		{
			using (DecoupledStorage storage = OptSmartConstructor.Storage)
			{
				SmartConstructorOptions options = SmartConstructorOptions.Load(storage);
				options.NeverSelect = true;
				options.UseSerialization = useSerialization;
				options.Save(storage);
			}
			using (new SmartConstructorPlugIn())
				TemplateEngineTests.Expand("cc", "\u00abSmartConstructor\u00bb");
		}

		// In a serializable class (and with the option for it) a serialization constructor comes too: it restores
		// each field and each public auto-implemented property from the SerializationInfo.
		[Fact]
		public void TheSerializationConstructorRestoresEachFieldAndProperty()
		{
			HostSession.Run("SmartConstructorSerializable.cs", "using System;\n[Serializable]\nclass A\n{\n\tcc\n\tint _a;\n\tpublic int P { get; set; }\n}\n", ExpandSerializable);
		}
		static void ExpandSerializable()
		{
			Expand(true);
			Assert.Contains("\t\t_a = info.GetInt32(\"_a\");\n\t\tP = info.GetInt32(\"P\");\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
	}
}
