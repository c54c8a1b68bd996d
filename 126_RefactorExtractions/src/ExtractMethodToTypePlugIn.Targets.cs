using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions {
	public partial class ExtractMethodToTypePlugIn {
		/// <summary>
		/// The types of the solution's source that the selected code reaches through a local,
		/// parameter or field, each with that variable, sorted; none the selection cannot go to.
		/// </summary>
		private ExtractMethodToTypeTargetElementCollection GetAvailableTargets(LanguageElement target, SourceRange selection, LanguageElement[] selectedNodes) {
			ITypeElement methodType = target.GetParentTypeDeclaration() as ITypeElement;
			ExtractMethodToTypeTargetElementCollection result = GetAllTargets(selectedNodes, target, methodType);
			RemoveInvalidTargets(result, target, selection);
			result.Sort();
			return result;
		}

		/// <summary>
		/// Adds a target for each variable that the node, or code in it, names and whose type is
		/// declared in source, other than the method's own type. A variable initialized with null
		/// gives no instance to call, so its type takes a static method.
		/// </summary>
		private void AddTargetIfNeeded(LanguageElement node, ITypeElement methodType, ExtractMethodToTypeTargetElementCollection result) {
			if (node == null)
				return;
			if (node is ElementReferenceExpression)
				AddTarget((ElementReferenceExpression)node, methodType, result);
			foreach (ElementReferenceExpression reference in new ElementEnumerable(node, typeof(ElementReferenceExpression), true))
				AddTarget(reference, methodType, result);
		}

		private void AddTarget(ElementReferenceExpression reference, ITypeElement methodType, ExtractMethodToTypeTargetElementCollection result) {
			if (reference.Qualifier != null)
				return;
			IElement declaration = GetDeclaration(reference);
			BaseVariable variable = declaration == null ? null : declaration.ToLanguageElement() as BaseVariable;
			if (variable == null || variable.MemberTypeReference == null)
				return;
			IElement typeElement = GetDeclaration(variable.MemberTypeReference);
			TypeDeclaration type = typeElement == null ? null : typeElement.ToLanguageElement() as TypeDeclaration;
			if (type == null || (methodType != null && type.FullName == methodType.FullName))
				return;
			result.Add(new ExtractMethodToTypeTargetElement(variable, type, IsNullInitialization(variable)));
		}

		/// <summary>
		/// Adds to the document a reference to each namespace that it does not reference yet, after
		/// the references it has (at its start where it has none).
		/// </summary>
		private void AddNamespaceReferences(string[] namespaces, TextDocument document) {
			SourceFile file = document == null ? null : document.FileNode;
			if (file == null || namespaces == null)
				return;
			SourcePoint insertionPoint = new SourcePoint(1, 1);
			System.Collections.ArrayList referenced = new System.Collections.ArrayList();
			foreach (NamespaceReference reference in new ElementEnumerable(file, typeof(NamespaceReference), false)) {
				referenced.Add(reference.Name);
				insertionPoint = new SourcePoint(reference.Range.End.Line + 1, 1);
			}
			string code = string.Empty;
			foreach (string name in namespaces)
				if (!referenced.Contains(name)) {
					referenced.Add(name);
					code += SolriNex.Language.GenerateElement(new NamespaceReference(name));
				}
			if (code.Length > 0)
				document.InsertText(insertionPoint, code);
		}
	}
}
