using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Writes Visual Basic members: a Sub or Function with its parameters and statements (one of an
	/// interface has no body), and parameters ("ByVal name As Type").
	/// </summary>
	public class VBMemberCodeGen : MemberCodeGenBase
	{
		public VBMemberCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// The keyword of the element's visibility followed by a space; empty for a visibility Visual Basic does not write.
		/// </summary>
		internal static string GetVisibility(AccessSpecifiedElement element)
		{
			switch (element.Visibility)
			{
				case MemberVisibility.Public:
					return "Public ";
				case MemberVisibility.Protected:
					return "Protected ";
				case MemberVisibility.Internal:
					return "Friend ";
				case MemberVisibility.ProtectedInternal:
					return "Protected Friend ";
				case MemberVisibility.Private:
					return "Private ";
			}
			return string.Empty;
		}
		void GenerateMethod(Method method)
		{
			bool inInterface = method.Parent is Interface;
			bool isFunction = !method.IsConstructor && !string.IsNullOrEmpty(method.MemberType) && method.MemberType != "void" && method.MemberType != "Void";
			string keyword = isFunction ? "Function" : "Sub";
			if (!inInterface)
				Code.Write(GetVisibility(method));
			if (method.IsStatic)
				Code.Write("Shared ");
			Code.Write(keyword + " " + (method.IsConstructor ? "New" : method.Name) + "(");
			GenerateElementCollection(method.Parameters, ", ");
			Code.Write(")");
			if (isFunction)
				Code.Write(" As " + method.MemberType);
			Code.WriteLine();
			if (inInterface)
				return;
			Code.IncreaseIndent();
			foreach (LanguageElement node in method.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			Code.WriteLine("End " + keyword);
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is Method)
				GenerateMethod((Method)element);
			else if (element is Param)
			{
				Param param = (Param)element;
				Code.Write(param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref ? "ByRef " : "ByVal ");
				if (param.Direction == ArgumentDirection.ParamArray)
					Code.Write("ParamArray ");
				Code.Write(param.Name + " As " + param.MemberType);
			}
			else
				return false;
			return true;
		}
	}

	/// <summary>
	/// Writes a Visual Basic interface: its head, the interfaces it inherits, its members one level in and
	/// "End Interface".
	/// </summary>
	public class VBTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public VBTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			Interface type = element as Interface;
			if (type == null)
				return false;
			Code.WriteLine(VBMemberCodeGen.GetVisibility(type) + "Interface " + type.Name);
			Code.IncreaseIndent();
			if (type.PrimaryAncestorType != null)
				GenerateInherits(type.PrimaryAncestorType);
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
				GenerateInherits(ancestor);
			foreach (LanguageElement node in type.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			Code.WriteLine("End Interface");
			return true;
		}
		void GenerateInherits(TypeReferenceExpression ancestor)
		{
			Code.Write("Inherits ");
			CodeGen.GenerateElement(ancestor);
			Code.WriteLine();
		}
	}
}
