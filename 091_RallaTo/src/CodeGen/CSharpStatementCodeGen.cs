using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Writes C# statements, each on its own lines, the nested ones in braces one level in.
	/// </summary>
	public class CSharpStatementCodeGen : StatementCodeGenBase
	{
		public CSharpStatementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		void GenerateBlock(LanguageElement element)
		{
			((CSharpCodeGen)CodeGen).GenerateBlock(element);
		}
		void GenerateHeader(string keyword, LanguageElement condition)
		{
			Code.Write(keyword + " (");
			CodeGen.GenerateElement(condition);
			Code.WriteLine(")");
		}
		void GenerateSimple(string keyword, Expression expression)
		{
			Code.Write(keyword);
			if (expression != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(expression);
			}
			Code.WriteLine(";");
		}
		/// <summary>
		/// A variable declared in a loop's header: "type name" and its initial value.
		/// </summary>
		void GenerateLoopVariable(LanguageElement element)
		{
			Variable variable = element as Variable;
			if (variable == null)
			{
				CodeGen.GenerateElement(element);
				return;
			}
			Code.Write((variable is ImplicitVariable ? "var" : variable.MemberType) + " " + variable.Name);
			InitializedVariable initialized = variable as InitializedVariable;
			if (initialized != null && initialized.Expression != null)
			{
				Code.Write(" = ");
				CodeGen.GenerateElement(initialized.Expression);
			}
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is If)
			{
				GenerateHeader("if", ((If)element).Expression);
				GenerateBlock(element);
			}
			else if (element is Else)
			{
				Code.WriteLine("else");
				GenerateBlock(element);
			}
			else if (element is While)
			{
				GenerateHeader("while", ((While)element).Condition);
				GenerateBlock(element);
			}
			else if (element is ForEach)
			{
				ForEach loop = (ForEach)element;
				Code.Write("foreach (");
				GenerateLoopVariable(loop.LoopVariable);
				Code.Write(" in ");
				CodeGen.GenerateElement(loop.Expression);
				Code.WriteLine(")");
				GenerateBlock(element);
			}
			else if (element is For)
			{
				For loop = (For)element;
				Code.Write("for (");
				for (int i = 0; i < loop.Initializers.Count; i++)
				{
					if (i > 0)
						Code.Write(", ");
					GenerateLoopVariable(loop.Initializers[i]);
				}
				Code.Write("; ");
				CodeGen.GenerateElement(loop.Condition);
				Code.Write("; ");
				GenerateElementCollection(loop.Incrementors, ", ");
				Code.WriteLine(")");
				GenerateBlock(element);
			}
			else if (element is UsingStatement)
			{
				UsingStatement statement = (UsingStatement)element;
				Code.Write("using (");
				for (int i = 0; i < statement.Initializers.Count; i++)
				{
					// The variables of one declaration share the type written with the first.
					InitializedVariable variable = statement.Initializers[i] as InitializedVariable;
					if (i == 0 || variable == null)
						GenerateLoopVariable(statement.Initializers[i]);
					else
					{
						Code.Write(", " + variable.Name + " = ");
						CodeGen.GenerateElement(variable.Expression);
					}
				}
				Code.WriteLine(")");
				GenerateBlock(element);
			}
			else if (element is Try || element is Finally || element is Catch)
			{
				Catch handler = element as Catch;
				if (handler == null)
					Code.WriteLine(element is Try ? "try" : "finally");
				else if (handler.ExceptionVariable == null)
					Code.WriteLine("catch");
				else
				{
					Code.Write("catch (");
					GenerateLoopVariable(handler.ExceptionVariable);
					Code.WriteLine(")");
				}
				GenerateBlock(element);
			}
			else if (element is Switch)
			{
				GenerateHeader("switch", ((Switch)element).Expression);
				GenerateBlock(element);
			}
			else if (element is Case)
			{
				Case statement = (Case)element;
				if (statement.IsDefault)
					Code.WriteLine("default:");
				else
				{
					Code.Write("case ");
					CodeGen.GenerateElement(statement.Expression);
					Code.WriteLine(":");
				}
				Code.IncreaseIndent();
				foreach (LanguageElement node in statement.Nodes)
					CodeGen.GenerateElement(node);
				Code.DecreaseIndent();
			}
			else if (element is Block)
				GenerateBlock(element);
			else if (element is Return)
				GenerateSimple("return", ((Return)element).Expression);
			else if (element is Throw)
				GenerateSimple("throw", ((Throw)element).Expression);
			else if (element is Continue)
				GenerateSimple("continue", null);
			else if (element is Break)
				GenerateSimple("break", null);
			else if (element is Assignment)
			{
				Assignment assignment = (Assignment)element;
				CodeGen.GenerateElement(assignment.LeftSide);
				Code.Write(" " + AssignmentExpression.GetOperatorText(assignment.AssignmentOperator) + " ");
				CodeGen.GenerateElement(assignment.Expression);
				Code.WriteLine(";");
			}
			else if (element.GetType() == typeof(Statement) && ((Statement)element).SourceExpression != null)
			{
				CodeGen.GenerateElement(((Statement)element).SourceExpression);
				Code.WriteLine(";");
			}
			else if (element is MethodCall)
			{
				MethodCall call = (MethodCall)element;
				CodeGen.GenerateElement(call.Qualifier);
				Code.Write("(");
				GenerateElementCollection(call.Arguments, ", ");
				Code.WriteLine(");");
			}
			else
				return false;
			return true;
		}
	}
}
