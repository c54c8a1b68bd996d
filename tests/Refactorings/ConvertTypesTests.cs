using DevExpress.SolriNex.Core;
using Refactor_ConvertTypes;
using Refactor_ConvertNullableTypes;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class ConvertTypesTests
	{
		// The type conversions of the Pro product (its module is not licensed here, so the plug-ins are made by the
		// test): Convert to System Type and Convert to Built-in Type swap int and Int32, Use Short Notation writes
		// Nullable<long> as long? and Use Explicit Notation int? as Nullable<int>.
		[Fact]
		public void TypesConvertBothWays()
		{
			HostSession.Run("ConvertTypes.cs", "using System;\nclass A\n{\n\tint a;\n\tInt64 b;\n\tint? c;\n\tNullable<long> d;\n}\n", ConvertEach);
		}
		static void ConvertEach()
		{
			ConvertTypesPlugIn types = new ConvertTypesPlugIn();
			ConvertNullableTypesPlugIn nullable = new ConvertNullableTypesPlugIn();
			types.InitializePlugIn();
			nullable.InitializePlugIn();
			With(() =>
			{
				Run("Convert to System Type", "int a");
				Run("Convert to Built-in Type", "Int64 b");
				Run("Use Short Notation", "Nullable<long>");
				Assert.Contains("classA{Int32a;longb;int?c;long?d;}", Code);
				Run("Use Explicit Notation", "int? c");
				Assert.Contains("Nullable<int>c;", Code);
			}, types, nullable);
		}
		static void Run(string name, string at)
		{
			HostSession.CaretAt(at);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
