using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the generators that write one kind of element (expressions, members,
	/// statements, XML doc comments) for a language; each writes through the language's CodeGen
	/// that it is made with. A language extension hands them out through its
	/// GetLanguageElementCodeGenerator, GetExpressionCodeGenerator and GetXmlCodeGenerator events.
	/// </summary>
	public abstract class LanguageElementCodeGenBase
	{
		readonly CodeGen _CodeGen;

		protected LanguageElementCodeGenBase(CodeGen codeGen)
		{
			_CodeGen = codeGen;
		}
		/// <summary>
		/// Writes the element when it is of this generator's kind; false when it is not.
		/// </summary>
		public abstract bool GenerateElement(LanguageElement element);
		/// <summary>
		/// The code of the element (of any kind) through this generator's CodeGen.
		/// </summary>
		public string GenerateCode(LanguageElement element)
		{
			return _CodeGen.GenerateCode(element);
		}
		/// <summary>
		/// Writes each element through the CodeGen, with the delimiter between two of them.
		/// </summary>
		protected void GenerateElementCollection(IEnumerable elements, string delimiter)
		{
			if (elements == null)
				return;
			bool first = true;
			foreach (object item in elements)
			{
				LanguageElement element = item as LanguageElement;
				if (element == null)
					continue;
				if (!first)
					Code.Write(delimiter);
				_CodeGen.GenerateElement(element);
				first = false;
			}
		}
		public CodeGen CodeGen
		{
			get { return _CodeGen; }
		}
		protected CodeWriter Code
		{
			get { return _CodeGen.Code; }
		}
	}
	public abstract class ExpressionCodeGenBase : LanguageElementCodeGenBase
	{
		protected ExpressionCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class MemberCodeGenBase : LanguageElementCodeGenBase
	{
		protected MemberCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class StatementCodeGenBase : LanguageElementCodeGenBase
	{
		protected StatementCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class SupportElementCodeGenBase : LanguageElementCodeGenBase
	{
		protected SupportElementCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class TypeDeclarationCodeGenBase : LanguageElementCodeGenBase
	{
		protected TypeDeclarationCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	/// <summary>
	/// Writes an XML doc comment line by line, each after the language's doc comment marker.
	/// </summary>
	public abstract class XmlCodeGenBase : LanguageElementCodeGenBase
	{
		protected XmlCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateXmlPrefix();
		public override bool GenerateElement(LanguageElement element)
		{
			XmlDocComment comment = element as XmlDocComment;
			if (comment == null)
				return false;
			string text = comment.Name == null ? string.Empty : comment.Name.Replace("\r\n", "\n");
			// A comment built of elements (no parsed text) is written as their markup, each
			// element of its top level on a line of its own.
			if (text.Length == 0)
				foreach (LanguageElement node in comment.Nodes)
					text += (text.Length == 0 ? "" : "\n") + CodeGen.GenerateCode(node).Replace("\r\n", "\n");
			foreach (string line in text.Split('\n'))
			{
				// A parsed comment holds its lines with their markers (/// or '''): the prefix
				// takes their place.
				string content = line.TrimStart();
				if (content.StartsWith("///") || content.StartsWith("'''"))
					content = content.Substring(3);
				else
					content = line;
				GenerateXmlPrefix();
				Code.WriteLine(content);
			}
			return true;
		}
	}
	public abstract class NamespaceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateNamespace(Namespace element);
		public override bool GenerateElement(LanguageElement element)
		{
			Namespace ns = element as Namespace;
			if (ns == null)
				return false;
			GenerateNamespace(ns);
			return true;
		}
	}
	public abstract class NamespaceReferenceGenBase : LanguageElementCodeGenBase
	{
		protected NamespaceReferenceGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		protected abstract void GenerateExternAlias(ExternAlias element);
		protected abstract void GenerateNamespaceReference(NamespaceReference element);
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ExternAlias)
				GenerateExternAlias((ExternAlias)element);
			else if (element is NamespaceReference)
				GenerateNamespaceReference((NamespaceReference)element);
			else
				return false;
			return true;
		}
	}
}
