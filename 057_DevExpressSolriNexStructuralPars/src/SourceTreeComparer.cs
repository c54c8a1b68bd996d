/*
 * Computes structural differences between two parsed code trees. FindCodeDifferences first
 * compares two root elements. A signature, visibility or element-type change becomes a
 * delete-plus-insert pair, and a changed method body becomes a single MemberContent entry. For
 * source files, namespaces and types, it then pairs their children through CompareNodes and
 * recurses into each pair. Children left without a partner are reported as DeletedElement entries
 * from the first tree or NewElement entries from the second. The class has no fields, so each call
 * is independent.
 */
using System;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser {
	public class SourceTreeComparer {
		/// <summary>
		/// Visibility, type, parameters and type parameters are compared only when both sides are
		/// member elements.
		/// </summary>
		bool ShouldCheckForSignatureOrVisibilityChanges(IElement firstElement, IElement secondElement) {
			return firstElement is IMemberElement && secondElement is IMemberElement;
		}
		bool VisibilityHasChanged(IElement firstElement, IElement secondElement) {
			IMemberElement firstMemberElement = firstElement as IMemberElement;
			IMemberElement secondMemberElement = secondElement as IMemberElement;
			if (firstMemberElement == null || secondMemberElement == null || firstMemberElement.Visibility == secondMemberElement.Visibility)
				return false;
			return true;
		}
		/// <summary>
		/// Only the names of the declared types are compared. When both sides lack a type, nothing
		/// has changed; when exactly one lacks it, the type has changed; elements without IHasType
		/// never count as changed.
		/// </summary>
		bool TypeHasChanged(IElement firstElement, IElement secondElement) {
			IHasType firstHasType = firstElement as IHasType;
			IHasType secondHasType = secondElement as IHasType;
			if (firstHasType == null || secondHasType == null)
				return false;
			if (firstHasType.Type == null && secondHasType.Type == null)
				return false;
			if (firstHasType.Type == null || secondHasType.Type == null)
				return true;
			return firstHasType.Type.Name != secondHasType.Type.Name;
		}
		/// <summary>
		/// A missing constraint on either side counts as a change; otherwise only the constraints'
		/// element types are compared.
		/// </summary>
		bool ConstraintHasChanged(ITypeParameterConstraint oldElement, ITypeParameterConstraint newElement) {
			if (oldElement == null || newElement == null)
				return true;
			return oldElement.ElementType != newElement.ElementType;
		}
		/// <summary>
		/// Constraints are compared by presence, then by count, then pairwise by position, so
		/// reordering constraints of different element types counts as a change.
		/// </summary>
		bool TypeParameterHasChanged(IElement firstElement, IElement secondElement) {
			ITypeParameter firstTypeParameter = firstElement as ITypeParameter;
			ITypeParameter secondTypeParameter = secondElement as ITypeParameter;
			if (firstTypeParameter == null && secondTypeParameter == null)
				return false;
			bool firstConstraintExists = firstTypeParameter.Constraints != null && firstTypeParameter.Constraints.Count > 0;
			bool secondConstraintExists = secondTypeParameter.Constraints != null && secondTypeParameter.Constraints.Count > 0;
			if (firstConstraintExists != secondConstraintExists)
				return true;
			if (!firstConstraintExists && !secondConstraintExists)
				return false;
			if (firstTypeParameter.Constraints.Count != secondTypeParameter.Constraints.Count)
				return true;
			int count = firstTypeParameter.Constraints.Count;
			for (int i = 0; i < count; i++) {
				if (ConstraintHasChanged(firstTypeParameter.Constraints[i], secondTypeParameter.Constraints[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Parameters are matched by position and compared only by type name, so renaming a
		/// parameter is not reported, while adding or removing one is caught by the count check.
		/// </summary>
		bool ParametersHasChanged(IElement firstElement, IElement secondElement) {
			IWithParameters firstWithParameters = firstElement as IWithParameters;
			IWithParameters secondWithParameters = secondElement as IWithParameters;
			if (firstWithParameters == null || secondWithParameters == null)
				return false;
			if (firstWithParameters.Parameters == null && secondWithParameters.Parameters == null)
				return false;
			if (firstWithParameters.Parameters == null || secondWithParameters.Parameters == null)
				return true;
			if (firstWithParameters.Parameters.Count != secondWithParameters.Parameters.Count)
				return true;
			for (int i = 0; i < firstWithParameters.Parameters.Count; i++) {
				if (TypeHasChanged(firstWithParameters.Parameters[i], secondWithParameters.Parameters[i]))
					return true;
			}
			return false;
		}
		bool TypeParametersHasChanged(IElement firstElement, IElement secondElement) {
			IGenericElement firstGenericElement = firstElement as IGenericElement;
			IGenericElement secondGenericElement = secondElement as IGenericElement;
			if (firstGenericElement == null || secondGenericElement == null)
				return false;
			if (firstGenericElement.TypeParameters == null && secondGenericElement.TypeParameters == null)
				return false;
			if (firstGenericElement.TypeParameters == null || secondGenericElement.TypeParameters == null)
				return true;
			if (firstGenericElement.TypeParameters.Count != secondGenericElement.TypeParameters.Count)
				return true;
			for (int i = 0; i < firstGenericElement.TypeParameters.Count; i++) {
				if (TypeParameterHasChanged(firstGenericElement.TypeParameters[i], secondGenericElement.TypeParameters[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Any of the four checks yields one SignatureChanged entry; the || chain stops at the
		/// first check that finds a change.
		/// </summary>
		CodeDifferenceCollection GetSignatureOrVisibilityDifferences(IElement firstElement, IElement secondElement) {
			CodeDifferenceCollection list = new CodeDifferenceCollection();
			if (VisibilityHasChanged(firstElement, secondElement) || TypeHasChanged(firstElement, secondElement) ||
				ParametersHasChanged(firstElement, secondElement) || TypeParametersHasChanged(firstElement, secondElement))
				list.Add(new CodeDifference(CodeDifferenceType.SignatureChanged));
			return list;
		}
		/// <summary>
		/// Only method bodies are compared; other element types, or differing element types, skip
		/// the content check.
		/// </summary>
		bool ShouldCheckMemberContent(IElement firstElement, IElement secondElement) {
			if (firstElement.ElementType != secondElement.ElementType)
				return false;
			if (firstElement.ElementType == LanguageElementType.Method)
				return true;
			return false;
		}
		/// <summary>
		/// Both lists must have the same count, which ContentDiffers checks before calling.
		/// Children are matched by position and compared by element type, by name and, recursively,
		/// by their own children.
		/// </summary>
		bool NodesDiffers(NodeList firstNodes, NodeList secondNodes) {
			for (int i = 0; i < firstNodes.Count; i++) {
				IElement firstElement = firstNodes[i] as IElement;
				IElement secondElement = secondNodes[i] as IElement;
				if (firstElement.ElementType != secondElement.ElementType ||
					firstElement.Name != secondElement.Name ||
					ContentDiffers(firstElement, secondElement)) 
					return true;
			}
			return false;
		}
		bool ContentDiffers(IElement firstElement, IElement secondElement) {
			IElementCollection firstChildren = firstElement.Children;
			IElementCollection secondChildren = secondElement.Children;
			if (firstChildren == null && secondChildren == null)
				return false;
			if (firstChildren == null || secondChildren == null)
				return true;
			if (firstChildren.Count != secondChildren.Count)
				return true;
			if (NodesDiffers(firstChildren, secondChildren))
				return true;
			return false;
		}
		/// <summary>
		/// MemberContent is checked only when nothing else differs, so it never appears together
		/// with ElementType, SignatureChanged or Name. Example: two methods named Save with equal
		/// signatures but different child statements yield only MemberContent.
		/// </summary>
		CodeDifferenceCollection CompareElements(IElement firstElement, IElement secondElement) {
			CodeDifferenceCollection differences = new CodeDifferenceCollection();
			if (firstElement.ElementType != secondElement.ElementType)
				differences.Add(new CodeDifference(CodeDifferenceType.ElementType));
			else if (ShouldCheckForSignatureOrVisibilityChanges(firstElement, secondElement))
				differences.AddRange(GetSignatureOrVisibilityDifferences(firstElement, secondElement));
			if (firstElement.Name != secondElement.Name)
				differences.Add(new CodeDifference(CodeDifferenceType.Name));
			if (differences.Count == 0 && ShouldCheckMemberContent(firstElement, secondElement) && ContentDiffers(firstElement, secondElement))
				differences.Add(new CodeDifference(CodeDifferenceType.MemberContent));
			return differences;
		}
		/// <summary>
		/// CompareElements never adds None, so a pair is rejected only for an ElementType
		/// difference; Name, SignatureChanged and MemberContent differences are all accepted.
		/// </summary>
		bool DifferencesAreAcceptable(CodeDifferenceCollection differences) {
			for (int i = 0; i < differences.Count; i++) {
				CodeDifference difference = differences[i];
				if (difference.Difference == CodeDifferenceType.None || difference.Difference == CodeDifferenceType.ElementType)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Because every difference other than ElementType is acceptable, this returns the first
		/// remaining candidate of the same element type rather than the closest match; null means
		/// none shares the element type. Example: for element A against [B of another type, C of
		/// A's type], C is returned even if its name differs.
		/// </summary>
		IElement FindAppropriatePair(IElement currentNode, NodeList secondNodes) {
			IElement bestPair = null;
			CodeDifferenceCollection bestPairDifferences = null;
			for (int i = 0; i < secondNodes.Count; i++) {
				IElement secondNode = secondNodes[i] as IElement;
				bestPairDifferences = CompareElements(currentNode, secondNode);
				if (bestPairDifferences.Count == 0 || DifferencesAreAcceptable(bestPairDifferences)) {
					bestPair = secondNode;
					break;
				}
			}
			return bestPair;
		}
		CodeDifferenceCollection GetDeletedNodes(NodeList nodeList) {
			CodeDifferenceCollection list = new CodeDifferenceCollection();
			for (int i = 0; i < nodeList.Count; i++)
				list.Add(new CodeDifference(CodeDifferenceType.DeletedElement, nodeList[i] as IElement));
			return list;
		}
		CodeDifferenceCollection GetInsertedNodes(NodeList nodeList) {
			CodeDifferenceCollection list = new CodeDifferenceCollection();
			for (int i = 0; i < nodeList.Count; i++)
				list.Add(new CodeDifference(CodeDifferenceType.NewElement, nodeList[i] as IElement));
			return list;
		}
		/// <summary>
		/// Works on a copy of the second list so that matched partners can be removed. This lets
		/// each second-tree node be paired at most once and leaves the unmatched ones as
		/// insertions. Paired differences come first, then deletions, then insertions.
		/// </summary>
		CodeDifferenceCollection CompareNodes(NodeList firstElementNodes, NodeList secondElementNodes) {
			CodeDifferenceCollection differences = new CodeDifferenceCollection();
			NodeList deletedNodes = new NodeList();
			NodeList secondNodesCopy = new NodeList();
			secondNodesCopy.AddRange(secondElementNodes);
			for (int i = 0; i < firstElementNodes.Count; i++) {
				IElement firstNode = firstElementNodes[i] as IElement;
				IElement correspondingSecondNode = FindAppropriatePair(firstNode, secondNodesCopy);
				if (correspondingSecondNode != null) {
					differences.AddRange(FindCodeDifferences(firstNode, correspondingSecondNode));
					secondNodesCopy.Remove(correspondingSecondNode);
				}
				else
					deletedNodes.Add(firstNode);
			}
			differences.AddRange(GetDeletedNodes(deletedNodes));
			differences.AddRange(GetInsertedNodes(secondNodesCopy));
			return differences;
		}
		/// <summary>
		/// Child lists are paired only for type, source file and namespace elements whose element
		/// types match; member bodies go through the content check instead.
		/// </summary>
		bool ShouldCheckNodes(IElement firstElement, IElement secondElement) {
			if (firstElement.ElementType != secondElement.ElementType)
				return false;
			if (secondElement is ITypeElement || secondElement.ElementType == LanguageElementType.SourceFile || secondElement is INamespaceElement)
				return true;
			return false;
		}
		/// <summary>
		/// Returns null when there are no differences, which FindCodeDifferences treats as nothing
		/// to add. Any SignatureChanged or ElementType entry becomes DeletedElement for the first
		/// element plus NewElement for the second. Otherwise MemberContent becomes one entry
		/// carrying both elements, and a Name-only difference yields an empty collection.
		/// </summary>
		CodeDifferenceCollection ConvertDifferences(CodeDifferenceCollection rootDifferences, IElement firstElement, IElement secondElement) {
			if (rootDifferences.Count == 0)
				return null;
			bool replacementRequired = false;
			bool memberContentChanged = false;
			CodeDifferenceCollection ret = new CodeDifferenceCollection();
			for (int i = 0; i < rootDifferences.Count; i++) {
				CodeDifference difference = rootDifferences[i];
				if (difference.Difference == CodeDifferenceType.None || 
					difference.Difference == CodeDifferenceType.ElementType ||
					difference.Difference == CodeDifferenceType.SignatureChanged)
					replacementRequired = true;
				if (difference.Difference == CodeDifferenceType.MemberContent)
					memberContentChanged = true;
			}
			if (replacementRequired) {
				ret.Add(new CodeDifference(CodeDifferenceType.DeletedElement, firstElement));
				ret.Add(new CodeDifference(CodeDifferenceType.NewElement, secondElement));
				return ret;
			}
			if (memberContentChanged)
				ret.Add(new CodeDifference(CodeDifferenceType.MemberContent, firstElement, secondElement));
			return ret;
		}
		/// <summary>
		/// Root differences come first in the result, followed by child differences; children are
		/// still compared when the root is replaced.
		/// </summary>
		public CodeDifferenceCollection FindCodeDifferences(IElement firstElement, IElement secondElement) {
			CodeDifferenceCollection result = new CodeDifferenceCollection();
			CodeDifferenceCollection rootDifferences = CompareElements(firstElement, secondElement);
			rootDifferences = ConvertDifferences(rootDifferences, firstElement, secondElement); 
			CodeDifferenceCollection nodesComparingResult = null;
			if (ShouldCheckNodes(firstElement, secondElement))
				nodesComparingResult = CompareNodes(firstElement.Children, secondElement.Children);
			if (rootDifferences != null)
				result.AddRange(rootDifferences);
			if (nodesComparingResult != null && nodesComparingResult.Count > 0)
				result.AddRange(nodesComparingResult);
			return result;
		}
		/// <summary>
		/// Compares two sibling lists directly, without any root comparison.
		/// </summary>
		public CodeDifferenceCollection FindCodeDifferences(NodeList firstElementNodes, NodeList secondElementNodes) {
			return CompareNodes(firstElementNodes, secondElementNodes);
		}
	}
}
