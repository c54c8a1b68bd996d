/*
 * Writes C++ source text for namespaces, namespace references, attributes, templates, template
 * parameters and XML doc comment prefixes. Each class plugs into a base generator and writes
 * through the shared Code writer. Nested elements are passed back to CodeGen.GenerateElement, so
 * the indent and order of output follow the order of the calls here.
 */
using System;

using DevExpress.SolriNex.StructuralParser;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

using TelraTro;

namespace TelraTro {
    public class CppNamespaceGen : NamespaceGenBase {
		public CppNamespaceGen(CodeGen codeGen) : base(codeGen){
		}

        /// <summary>
        /// For a namespace named N, writes "namespace N" and a brace on its own line, the indented
        /// child nodes, and then a closing brace.
        /// </summary>
        protected override void GenerateNamespace(Namespace element) {
            Code.Write("namespace ");
            Code.WriteLine(element.Name);
            Code.WriteLine("{");
            Code.IncreaseIndent();
            GenerateElementCollection (element.Nodes, string.Empty);
            Code.DecreaseIndent();
            Code.WriteLine("}");
        }
    }

    public class CppNamespaceReferenceGen : NamespaceReferenceGenBase {
        public CppNamespaceReferenceGen(CodeGen codeGen) : base(codeGen){
		}

        /// <summary>
        /// Writes nothing for extern aliases.
        /// </summary>
        protected override void GenerateExternAlias(ExternAlias element) {
        }

        /// <summary>
        /// An alias A for N gives "namespace A = N;". Anything else gives "using namespace N;".
        /// </summary>
        protected override void GenerateNamespaceReference(NamespaceReference element) {
            if (element.IsAlias) {
                Code.Write("namespace ");
                Code.Write(element.AliasName);
                Code.Write(" = ");
            } else
                Code.Write("using namespace ");
            Code.Write(element.Name);
            Code.WriteLine(";");
        }
    }

    public class CppSupportElementCodeGen : CSupportElementCodeGen {
		public CppSupportElementCodeGen(CodeGen codeGen) : base(codeGen){
		}

		/// <summary>
		/// For an assembly-targeted attribute Foo, writes "[assembly:Foo]". A parameter attribute
		/// stays on the same line followed by a space. Any other target ends the line.
		/// </summary>
		protected override void GenerateCppAttribute(CppAttributeSection element) {
			if (element == null)
				return;
			Code.Write("[");
			GenerateAttributeTargetType(element);
			GenerateElementCollection(element.AttributeCollection, ", ");
			Code.Write("]");
			if (element.TargetNode is Param)
				Code.Write(" ");
			else
				Code.WriteLine();
		}

		/// <summary>
		/// Writes the qualifier followed by "::" ahead of the attribute name. It writes nothing
		/// when there is no qualifier.
		/// </summary>
		protected override void GenerateAttributeQualifier(Attribute attr, string delimiter) {
			if (attr.Qualifier == null)
				return;
			CodeGen.GenerateElement(attr.Qualifier);
			Code.Write("::");
		}

		private void GenerateAttributeTargetType(CppAttributeSection element) {
			if (element == null)
				return;
			// A NONE target writes nothing, not even the colon, so the section starts directly
			// with its attributes.
			if(element.TargetType == AttributeTargetType.NONE)
				return;
			switch (element.TargetType) {
				case AttributeTargetType.ASSEMBLY :
					Code.Write("assembly");
					break;
				case AttributeTargetType.FIELD :
					Code.Write("field");
					break;
				case AttributeTargetType.EVENT :
					Code.Write("event");
					break;
				case AttributeTargetType.METHOD :
					Code.Write("method");
					break;
				case AttributeTargetType.MODULE :
					Code.Write("module");
					break;
				case AttributeTargetType.PARAM :
					Code.Write("param");
					break;
				case AttributeTargetType.PROPERTY :
					Code.Write("property");
					break;
				case AttributeTargetType.RETURN :
					Code.Write("return");
					break;
				case AttributeTargetType.TYPE :
					Code.Write("type");
					break;
				case AttributeTargetType.CPPCLASS :
					Code.Write("class");
					break;
				case AttributeTargetType.CONSTRUCTOR :
					Code.Write("constructor");
					break;
				case AttributeTargetType.DELEGATE :
					Code.Write("delegate");
					break;
				case AttributeTargetType.ENUM :
					Code.Write("enum");
					break;
				case AttributeTargetType.INTERFACE :
					Code.Write("interface");
					break;
				case AttributeTargetType.STRUCT :
					Code.Write("struct");
					break;
			}
			Code.Write(":");
		}
	}

    public class CppTemplateCodeGen : TemplateCodeGenBase {
		public CppTemplateCodeGen(CodeGen codeGen) :base(codeGen){
		}

		/// <summary>
		/// For parameters T and U, writes "template &lt;T, U&gt; " and then generates each
		/// templated node in order. It always returns true.
		/// </summary>
		public override bool GenerateTemplate(TemplateModifier modifier) {
			Code.Write("template <");
			GenerateParametersTemplateModifier(modifier);
			int count = modifier.Nodes.Count;
			Code.Write("> ");
			for(int i = 0; i < count; i++) {
				CodeGen.GenerateElement(modifier.Nodes[i] as LanguageElement);
			}
			return true;
		}

		/// <summary>
		/// The first flag puts ", " between parameters but never before the first one.
		/// </summary>
		public void GenerateParametersTemplateModifier(TemplateModifier modifier) {
			int detailNodesCount = modifier.DetailNodes.Count;
			
			bool first = true;
			for (int i = 0; i < detailNodesCount; i++) {
				if(first) {
					first = false;
				}
				else {
					Code.Write(", ");
				}
				CodeGen.GenerateElement(modifier.DetailNodes[i] as LanguageElement);
			}
		}
	}

    public class CppTemplateParametersCodeGen : TemplateParameterCodeGenBase {
		public CppTemplateParametersCodeGen(CodeGen codeGen) :base (codeGen){
		}

		/// <summary>
		/// Writes "class T" and, when a default value exists, " = " followed by the generated
		/// default.
		/// </summary>
		protected override void GenerateClassTemplateParameter(ClassTemplateParameter parameter) {
            Code.Write("class ");
            Code.Write(parameter.Name);
			LanguageElement element = parameter.DefaultValue;
            GenerateParameterDefaultValue(element);
		}

		protected override void GenerateNamedTemplateParameter(NamedTemplateParameter parameter) {
			Code.Write("typename ");
			Code.Write(parameter.Name);
			LanguageElement element = parameter.DefaultValue;
			GenerateParameterDefaultValue(element);
		}

		/// <summary>
		/// Writes "template&lt;...&gt; class Name" with its parameter list. No default value is
		/// written for this kind.
		/// </summary>
		protected override void GenerateNestedTemplateParameter(NestedTemplateParameter parameter) {
			Code.Write("template<");
			NodeList detailNodes = parameter.DetailNodes;
			CppHelperCodeGen.GenerateParameterList(detailNodes, Code, base.CodeGen);
			Code.Write("> class ");
			Code.Write(parameter.Name);
		}

		private void GenerateParameterDefaultValue(LanguageElement element) {
			if (element == null)
				return;
			Code.Write(" = ");
			CodeGen.GenerateElement(element);
		}
	}

	public class CppXmlCodeGen : XmlCodeGenBase {
		/// <summary>
		/// This prefix starts every XML doc comment line written by this generator.
		/// </summary>
		private const string STR_Prefix = "///";
		public CppXmlCodeGen(CodeGen codeGen) : base(codeGen){
		}

		protected override void GenerateXmlPrefix() {
			Code.Write(STR_Prefix);
		}

		/// <summary>
		/// Writes nothing at the start of a comment line beyond what the base generator does.
		/// </summary>
		protected override void StartXmlCommentLine(XmlDocComment xmlComment) {
			if (xmlComment == null)
				return;
		}
	}
}
