/*
 * Decides whether a property can gain a missing getter or setter, and builds it. IsAvailable finds
 * the property at or above the element and filters out modified or auto-implemented ones. It then
 * checks the caret position. Apply edits a clone of that property, regenerates its whole text and
 * replaces the original range with it. The new accessor's body is inferred from the other accessor
 * when possible, and otherwise throws NotImplementedException.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace Code_Creation
{
	internal sealed class AddGetterSetterHelper
	{
		/// <summary>
		/// Returns true only when none of the eight listed flags is set, so an abstract, virtual,
		/// override, auto-implemented or similar property is never offered.
		/// </summary>
		static bool AreValidProperties(Property property)
		{
			if (property == null)
				return false;
			if (property.IsAbstract == false && property.IsAutoImplemented == false
				&& property.IsExplicitInterfaceMember == false && property.IsExtern == false && property.IsNew == false
				&& property.IsOverloads == false && property.IsOverride == false && property.IsVirtual == false)
				return true;
			return false;
		}
		/// <summary>
		/// Accepts either the property itself or any element nested inside it, such as a caret
		/// inside an accessor body.
		/// </summary>
		static Property GetActiveProperty(LanguageElement element)
		{
			if (element == null)
				return null;
			Property result = element as Property;
			if (result == null)
				result = element.GetParent(LanguageElementType.Property) as Property;
			return result;
		}
		/// <summary>
		/// A null node means no body could be inferred, so a throw statement is used instead.
		/// </summary>
		private static void AddAccessorBody(PropertyAccessor accessor, LanguageElement nodeToAdd)
		{
			if (nodeToAdd == null)
				nodeToAdd = GetThrowNode();
			string sourceCode = SolriNex.CodeMod.GenerateCode(nodeToAdd, true);
			// The generated text is wrapped with the Caret and BlockAnchor text commands so the
			// expansion inserted by Apply carries them around the new statement.
			nodeToAdd = new SnippetCodeElement(TextCommands.Caret + sourceCode + TextCommands.BlockAnchor + "\r\n");
			accessor.AddNode(nodeToAdd);
		}
		/// <summary>
		/// Example: a setter whose only statement is "_name = value" yields a getter "return
		/// _name". A setter with more than one statement, or one that is not an assignment, yields
		/// the throw body.
		/// </summary>
		private static LanguageElement GetGetterNode(Property property)
		{
			Get getAccessor = new Get();
			LanguageElement nodeToAdd = null;
			Set setAccessor = property.Setter;
			if (setAccessor != null && setAccessor.NodeCount == 1)
			{
				Assignment assignment = setAccessor.Nodes[0] as Assignment;
				if (assignment != null && assignment.LeftSide != null)
				{
					Expression expr = assignment.LeftSide.Clone() as Expression;
					nodeToAdd = new Return(expr);
				}
			}
			AddAccessorBody(getAccessor, nodeToAdd);
			return getAccessor;
		}
		private static LanguageElement GetSetterNode(Property property)
		{
			Set setAccessor = new Set();
			LanguageElement nodeToAdd = null;
			Get getAccessor = property.Getter;
			// A getter whose only statement is "return _count" and where _count resolves to a
			// field yields the setter "_count = value". Any other single return of an element
			// reference gets a throw. All other getters leave the node null, which also becomes a
			// throw.
			if (getAccessor != null && getAccessor.NodeCount == 1)
			{
				Return ret = getAccessor.Nodes[0] as Return;
				if (ret != null && ret.Expression is ElementReferenceExpression)
				{
					if (ret.Expression.GetDeclaration(false) is IFieldElement)
					{
						Assignment assignment = new Assignment();
						assignment.LeftSide = (Expression)ret.Expression.Clone();
						assignment.Expression = new SnippetExpression("value");
						nodeToAdd = assignment;
					}
					else
					{
						nodeToAdd = GetThrowNode();
					}
				}
			}
			AddAccessorBody(setAccessor, nodeToAdd);
			return setAccessor;
		}
		/// <summary>
		/// Native C++ gets a bare throw. Managed C++ gets a managed creation of
		/// NotImplementedException, and other languages get an ordinary new expression.
		/// </summary>
		static Throw GetThrowNode()
		{
			if (SolriNex.Language.IsNativeCPlusPlus)
				return new Throw();
			Throw throwCode = new Throw();
			TypeReferenceExpression typeRef = new TypeReferenceExpression("NotImplementedException");
			if (SolriNex.Language.IsCPlusPlus)
				throwCode.Expression = new ManagedObjectCreationExpression(typeRef);
			else
				throwCode.Expression = new ObjectCreationExpression(typeRef);
			return throwCode;
		}
		/// <summary>
		/// Blocks Add Setter when the first return in the getter refers to a readonly field, since
		/// a setter assigning it would be generated.
		/// </summary>
		private static bool IsReadOnlyFieldDeclaration(Property property)
		{
			if (property.Getter != null)
			{
				Return returnStatement = property.Getter.FindChildByElementType(LanguageElementType.Return) as Return;
				if (returnStatement != null)
				{
					IFieldElement field = returnStatement.Expression.GetDeclaration(false) as IFieldElement;
					if (field != null)
					{
						if (field.IsReadOnly)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Any existing selection disqualifies. The caret must be on the name, the starting word,
		/// the start or end of the first accessor, or a non-empty ReadOnly or WriteOnly keyword
		/// range.
		/// </summary>
		static bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret)
		{
			if (property == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			SourceRange nameRange = property.NameRange;
			if (nameRange.Contains(caret))
				return true;
			SourceRange startWordRange = SolriNex.Source.GetStartWordRange(property);
			if (startWordRange.Contains(caret))
				return true;
			// The getter's range is tested when present; the setter is tested only if there is no
			// getter.
			PropertyAccessor accessor = property.Getter;
			if (accessor == null)
				accessor = property.Setter;
			if (accessor == null)
				return false;
			if (accessor.Range.Start == caret)
				return true;
			if (accessor.Range.End == caret)
				return true;
			SourceRange readOnlyRange = property.ReadOnlyRange;
			if (!readOnlyRange.IsEmpty && readOnlyRange.Contains(caret))
				return true;
			SourceRange writeOnlyRange = property.WriteOnlyRange;
			if (!writeOnlyRange.IsEmpty && writeOnlyRange.Contains(caret))
				return true;
			return false;
		}
		/// <summary>
		/// Available on a plain property that lacks the accessor, with the caret where
		/// IsValidSelection allows. No setter is offered for a getter that returns a readonly field.
		/// </summary>
		public static bool IsAvailable(CheckContentAvailabilityEventArgs ea, Accessor accessor)
		{
			Property property = GetActiveProperty(ea.Element);
			if (!AreValidProperties(property))
				return false;
			if (accessor == Accessor.Setter)
			{
				if (property.Setter != null || IsReadOnlyFieldDeclaration(property))
					return false;
			}
			else if (property.Getter != null)
				return false;
			return IsValidSelection(property, ea.TextView.Selection, ea.Caret);
		}
		public static void Apply(ApplyContentEventArgs ea, Accessor accessor)
		{
			Property activeProperty = GetActiveProperty(ea.Element);
			if (activeProperty == null)
				return;
			// The live property is left untouched while the clone is edited, and the inferred body
			// is read from the original.
			Property clonedProperty = (Property)activeProperty.Clone();
			Set setAccessor;
			if (accessor == Accessor.Setter)
			{
				clonedProperty.AddNode(GetSetterNode(activeProperty));
				// Clearing the read-only flag lets the regenerated declaration drop its read-only
				// marker now that it has a setter.
				clonedProperty.IsReadOnly = false;
			}
			else
			{
				// The setter is removed and re-added after the new getter so that the getter comes
				// first in the regenerated code.
				setAccessor = clonedProperty.Setter;
				if (setAccessor != null)
					clonedProperty.RemoveNode(setAccessor);
				clonedProperty.AddNode(GetGetterNode(activeProperty));
				clonedProperty.IsWriteOnly = false;
				if (setAccessor != null)
					clonedProperty.AddNode(setAccessor);
			}
			string newIndexer = SolriNex.CodeMod.GenerateCode(clonedProperty, true);
			// The range is copied before the text is deleted, and its start is where the
			// regenerated property is inserted.
			SourceRange sr = activeProperty.Range.Clone();
			ea.TextDocument.DeleteText(sr);
			SolriNex.TextExpansions.Insert(ea.TextDocument, sr.Start, newIndexer, false, true);
			// The throw body names NotImplementedException without qualification, so a System
			// reference is declared for every language except native C++, whose body is a bare
			// throw.
			if (!SolriNex.Language.IsNativeCPlusPlus)
				SolriNex.Source.DeclareNamespaceReference("System");
		}
	}
}
