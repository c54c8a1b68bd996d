/*
 * Turns statement nodes into C++ text: throw, for each, delete, bare statements, constructor
 * initializer lists, property get/set accessors and event add/remove/raise accessors. Output goes
 * into the shared Code writer, and nested expressions are handed back to CodeGen.GenerateCode or
 * GenerateElement. Property accessors share the helpers below: a virtual prefix, the accessor or
 * property type, the parameter list and override/abstract suffixes. They then end with either ";"
 * for interface or prototype accessors or a node-list body. Checked, unchecked, fixed, lock, with,
 * raise event and yield statements produce no text.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppStatementCodeGen : CStatementCodeGenBase
	{
		public CppStatementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Writes only the first child node, and only when it is an Expression; the caller appends
		/// the argument list after it.
		/// </summary>
		private void GenerateInitializerExpression(ConstructorInitializer conInit)
		{
			if (conInit == null || conInit.NodeCount == 0) return;
			Expression expression = conInit.Nodes[0] as Expression;
			if (expression == null) return;
			this.CodeGen.GenerateElement(expression);
		}
		/// <summary>
		/// Starts the initializer list on a new line after ": " and separates the parts with ", ";
		/// for example, two parts give ": Base(a), m(b)".
		/// </summary>
		private void GenerateComplexConstructorInitializer(ComplexConstructorInitializer complexInitializer)
		{
			if (complexInitializer == null) return;
			this.Code.WriteLine();
			this.Code.Write(": ");
			for (int index = 0; index < complexInitializer.DetailNodeCount; index++)
			{
				if (index > 0) this.Code.Write(", ");
				ConstructorInitializer initialiter = complexInitializer.DetailNodes[index] as ConstructorInitializer;
				if (initialiter != null)
					this.CodeGen.GenerateElement(initialiter);
			}
		}
		/// <summary>
		/// Assumes the caller has already checked that the first detail node is a
		/// ComplexExpression. Its expressions are joined with ", ", so a, b, c becomes "a, b, c"
		/// with no trailing comma.
		/// </summary>
		private void GenerateComplexExpression(Statement statement)
		{
		
			int expressionsCount = ((ComplexExpression)statement.DetailNodes[0]).Expressions.Count;
			for(int index = 0;index<expressionsCount;index++)
			{
				this.CodeGen.GenerateCode(Code,((ComplexExpression)statement.DetailNodes[0]).Expressions[index]);
				//generate a comma only when the index is not last
				if(index != ((ComplexExpression)statement.DetailNodes[0]).Expressions.Count-1)
					this.Code.Write(", ");
			
			}
		}

		/// <summary>
		/// Writes the accessor's own declared type, plus a trailing space when addSpace is set; it
		/// writes nothing when no type is declared.
		/// </summary>
		private void GenerateAccessorType(PropertyAccessor accessor, bool addSpace)
		{
			if (accessor == null) 
				return;

			if (accessor.AcessorType == null)
				return;

			CppHelperCodeGen.GetSourceType(CodeGen, accessor);

			string type = CppHelperCodeGen.GetSimpleTypeWithoutPriority(CodeGen, accessor.AcessorType);
			this.Code.Write(type);
			if (addSpace)
				this.Code.Write(" ");
		}
		/// <summary>
		/// True only when the accessor belongs to a Property whose parent is an Interface; such
		/// accessors are written as declarations ending in ";".
		/// </summary>
		private bool IsIntefaceParent(PropertyAccessor accessor)
		{
			if (accessor == null || accessor.Parent == null) 
				return false;

			Property parent = accessor.Parent as Property;
			if (parent == null || parent.Parent == null) 
				return false;

			Interface intFace = parent.Parent as Interface;
			if (intFace != null) 
				return true;

			return false;

		}
		private bool IsIndexer(PropertyAccessor accessor)
		{
			if (accessor == null || accessor.Parent == null) 
				return false;

			Property parent = accessor.Parent as Property;
			if (parent == null) 
				return false;

			return (parent.IsIndexed);

		}
		/// <summary>
		/// Prefers the accessor's explicit type and otherwise falls back to the owning property's
		/// member type, so the type comes from the property when the accessor declares none.
		/// </summary>
		private void GenerateAccessorType(PropertyAccessor accessor)
		{
			if (accessor == null) 
				return;
			if (accessor.AcessorType != null)
			{
				GenerateAccessorType(accessor, true);
			}
			else if (accessor != null && accessor.Parent != null && accessor.Parent is Property)
			{
				Property parent = accessor.Parent as Property;
				CppHelperCodeGen.GenerateMemberType(CodeGen, parent, true);
			}
		}
		private void WriteAccessorPrefix(Accessor accessor)
		{
			if (accessor.IsVirtual)
				this.Code.Write("virtual ");
		}
		private void WriteAccessorModifier(Accessor accessor)
		{
			if (accessor.IsOverride)
				this.Code.Write(" override");
			if (accessor.IsAbstract)
				this.Code.Write(" abstract");
		}

		/// <summary>
		/// The first detail node picks the form: a complex expression list, a delete expression or
		/// a delete[] expression. Otherwise the statement's Name is written verbatim. All of these
		/// paths finish through WriteLineEndStatement with ";".
		/// </summary>
		protected override void GenerateStatementStatement(Statement statement)
		{
			bool isComplexExpr = (statement.DetailNodes != null) && (statement.DetailNodes.Count > 0);
			if (isComplexExpr && statement.DetailNodes[0] is ComplexExpression)
			{
				GenerateComplexExpression(statement);
			}
			else if (isComplexExpr && statement.DetailNodes[0] is DeleteExpression)
			{
				this.CodeGen.GenerateCode(Code,(DeleteExpression)statement.DetailNodes[0]);
			}
			else if (isComplexExpr && statement.DetailNodes[0] is DeleteArrayExpression)
			{
				this.CodeGen.GenerateCode(Code,(DeleteArrayExpression)statement.DetailNodes[0]);
			}
			else
			{
				string statementText;
				statementText = statement.Name;
				this.Code.Write(statementText);
			}
			WriteLineEndStatement(statement, ";");
		}

		protected override void GenerateThrowStatement(Throw statement)
		{
			this.Code.Write("throw ");
			this.CodeGen.GenerateCode(Code,statement.Expression);
			WriteLineEndStatement(statement, ";");
		}

		/// <summary>
		/// The first detail node is the loop element and the second is the collection, giving "for
		/// each (x in items)" followed by the block.
		/// </summary>
		protected override void GenerateForEachStatement(ForEach statement)
		{
			this.Code.Write("for each (");
			this.CodeGen.GenerateCode(Code,(LanguageElement)statement.DetailNodes[0]);
			this.Code.Write(" in ");
			this.CodeGen.GenerateCode(Code,(LanguageElement)statement.DetailNodes[1]);
			this.Code.Write(")");
			GenerateBlockStatementContents(statement);
		}

		protected override void GeneratePropertyAccessorGetStatement(Get getter)
		{
			if (getter == null) 
				return;
			
			WriteAccessorPrefix(getter);
			GenerateAccessorType(getter);
			this.Code.Write("get(");
			// Parameters appear only for indexers, so a plain getter is written as "get()".
			if (IsIndexer(getter))
			{
				LanguageElementCollection parameters = CppHelperCodeGen.GetParameters(getter);
				base.GenerateParameters(parameters, ", ");
			}
			this.Code.Write(")");
			WriteAccessorModifier(getter);
			if (IsIntefaceParent(getter) || getter.IsPrototype) 
			{
				this.WriteLineEndStatement(getter, ";");
				return;
			}
			CppHelperCodeGen.GenerateNodeList(this, getter.Nodes);
		}
		protected override void GeneratePropertyAccessorSetStatement(Set setter)
		{
			if (setter == null) 
				return;
			
			WriteAccessorPrefix(setter);
			this.Code.Write("void set(");
			LanguageElementCollection parameters = CppHelperCodeGen.GetParameters(setter);
			base.GenerateParameters(parameters, ", ");

			// With no explicit parameters an implicit value parameter of the accessor or property
			// type is added, e.g. "void set(int value)".
			if (parameters.Count == 0)
			{
				GenerateAccessorType(setter);
				this.Code.Write("value");
			}
			this.Code.Write(")");
			WriteAccessorModifier(setter);
			if (IsIntefaceParent(setter) || setter.IsPrototype) 
			{
				this.WriteLineEndStatement(setter, ";");
				return;
			}
			CppHelperCodeGen.GenerateNodeList(this, setter.Nodes);
		}

		/// <summary>
		/// These statement kinds produce no output.
		/// </summary>
		protected override void GenerateCheckedStatement(Checked statement)
		{
		}

		protected override void GenerateUncheckedStatement(Unchecked statement)
		{
		}

		protected override void GenerateFixedStatement(Fixed statement)
		{
		}

		protected override void GenerateLockStatement(Lock statement)
		{
		}

		protected override void GenerateWithStatement(With statement)
		{
		}

		protected override void GenerateRaiseEventStatement(RaiseEvent statement)
		{
		}

		protected override void GenerateYieldBreakStatement(YieldBreak statement)
		{
		}

		protected override void GenerateYieldReturnStatement(YieldReturn statement)
		{
		}

		/// <summary>
		/// A simple initializer is written as its target expression followed by its arguments in
		/// parentheses, e.g. "Base(x, y)"; a complex one is expanded into the whole list.
		/// </summary>
		protected override void GenerateConstructorInitializer(ConstructorInitializer initializer) 
		{
			if (initializer == null) return;
			if (initializer is ComplexConstructorInitializer)
			{
				GenerateComplexConstructorInitializer(initializer as ComplexConstructorInitializer);
			}
			else
			{
				GenerateInitializerExpression(initializer);
				this.Code.Write("(");
				base.GenerateParameters(initializer.Arguments, ", ");
				this.Code.Write(")");
			}
		}

		/// <summary>
		/// Writes the given prefix such as "void add", then the accessor's parameters and its body;
		/// the add, remove and raise overrides differ only in that prefix.
		/// </summary>
		protected void GenerateEventStatement(EventAccessor eventAccessor, string name)
		{
			if (eventAccessor == null)
				return;
			this.Code.Write(name);
			CppHelperCodeGen.GenerateParameters(this, eventAccessor.Parameters);
			CppHelperCodeGen.GenerateNodeList(this, eventAccessor.Nodes);
		}
		protected override void GenerateEventAddStatement(EventAdd statement)
		{
			if (statement==null)
				return;
			GenerateEventStatement(statement, "void add");
		}

		protected override void GenerateEventRemoveStatement(EventRemove statement)
		{
			if (statement==null)
				return;
			GenerateEventStatement(statement, "void remove");
		}

		protected override void GenerateEventRaiseStatement(EventRaise statement)
		{
			if (statement==null)
				return;
			GenerateEventStatement(statement, "void raise");
		}
	}
}
