/*
 * Writes a Basic Namespace block: the header line, the indented child elements, then End
 * Namespace.
 */
using EnvDTE;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	public class VBNamespaceGen : NamespaceGenBase
	{
		public VBNamespaceGen(CodeGen codeGen) : base(codeGen) { }
		protected override void GenerateNamespace(Namespace element)
		{
			Code.Write("Namespace ");
			Code.WriteLine(element.Name);
			// Indentation is raised only around the children, so the header and footer stay at the
			// outer level.
			Code.IncreaseIndent();
			GenerateElementCollection(element.Nodes, string.Empty);
			Code.DecreaseIndent();
			Code.WriteLine("End Namespace");
		}
	}
}
