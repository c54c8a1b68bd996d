using Code_Creation;
using SolriNex.Tests.Core;
using Xunit;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CodeCreationTests
	{
		// The code providers of Code_Creation, each where the caret stands: Add Setter mirrors a getter that returns
		// a field, Add Getter a setter that assigns one, Add Initialization assigns the field its type's default in
		// the constructor, Add Else Statement gives the if an else, Add XML Comments documents the method.
		[Fact]
		public void EachProviderAddsItsCode()
		{
			HostSession.Run("CodeCreation.cs", "class A\n{\n\tint f;\n\tint h;\n\tA()\n\t{\n\t}\n\tint Getter\n\t{\n\t\tget { return f; }\n\t}\n\tint Setter\n\t{\n\t\tset { f = value; }\n\t}\n\tint G(int x)\n\t{\n\t\tif (x > 0)\n\t\t\treturn 1;\n\t\treturn 0;\n\t}\n}\n", AddEach);
		}
		static void AddEach()
		{
			With(delegate
			{
				Apply("Add Setter", "Getter", 1, "intGetter{get{returnf;}set{f=value;}}");
				Apply("Add Getter", "Setter", 1, "intSetter{get{returnf;}set{f=value;}}");
				Apply("Add Initialization", "int h", 5, "A(){h=0;}");
				Apply("Add Else Statement", "if (x", 1, "if(x>0){return1;}else{}return0;");
				Apply("Add XML Comments", "int G(", 5, "///<summary>//////</summary>///<paramname=\"x\"/>///<returns/>intG(intx)");
			}, new AddSetterPlugIn(), new AddGetterPlugIn(), new AddFieldInitializationPlugIn(), new AddElseStatementPlugIn(), new AddXmlCommentsPlugIn());
		}
	}
}
