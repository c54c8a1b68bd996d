/*
 * Works out what a push-down needs: which descendant types qualify, which members move together
 * with the active member, and which file edits carry out the move. Those edits insert clones into
 * the target type, delete the originals, widen private members left behind to protected, and point
 * type-qualified references at the target type. MoveMembers gathers every edit into one
 * FileChangeCollection, applies them together and formats the new ranges. The shared fields are
 * filled by Apply, and Resolver lazily creates a SourceTreeResolver that CleanUp discards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Refactor;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.Diagnostics;

namespace Refactor_MoveMembers {
	public partial class PushMemberDownPlugIn : StandardPlugIn {
		#region Fields...
		/// <summary>
		/// Created on demand by Resolver; CleanUp nulls it, so the next descendant lookup builds a
		/// new one.
		/// </summary>
		SourceTreeResolver _SourceTreeResolver;
		/// <summary>
		/// Set by Apply and read back when the target picker reports a selection.
		/// </summary>
		Member _ActiveMember;
		TypeDeclaration _TargetType;
		#endregion

		public PushMemberDownPlugIn() {
			InitializeComponent();
			rpPushDown.EarlyExperience = true;
			rpPushDown.UnregisterExtension();
		}

		#region PlugIn overrides...
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		#endregion

		#region Private functions...

		/// <summary>
		/// Offers the refactoring only when the member exists, the selection and caret suit it, the
		/// member is valid for push-down, the language is not C++, and at least one descendant type
		/// is declared in source. That descendant list is passed to SetupDisplayName.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
			Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
			if (activeMember == null)
				return false;

			if (!RefactoringHelper.IsValidMemberSelection(activeMember, ea.TextView.Selection, ea.Caret))
				return false;

			if (!RefactoringHelper.IsValidMember(activeMember, RefactoringType.PushDown))
				return false;

			if (SolriNex.Language.IsCPlusPlus)
				return false;

			IElementCollection descendantTypes = GetDescendantTypes(activeMember.GetParentTypeDeclaration() as ITypeElement);
			if (descendantTypes == null || descendantTypes.Count == 0)
				return false;

			RefactoringHelper.SetupDisplayName(ea, descendantTypes, rpPushDown.DisplayName);

			return true;
		}

		/// <summary>
		/// For a Member, the returned clone also receives a cloned doc comment and the source's
		/// attribute sections before PutNewMembers turns it into code. Other elements are added as
		/// plain clones. Empty input or a null target gives an empty collection.
		/// </summary>
		private LanguageElementCollection CorrectMembers(TypeDeclaration targetType, LanguageElementCollection membersToMove) {
			LanguageElementCollection results = new LanguageElementCollection();
			if (targetType == null || membersToMove == null)
				return results;

			//...we need to clone all the members first since for some reason, if you move a member 
			//...out of a partial class it disappears from the source tree.
			foreach (LanguageElement baseElement in membersToMove) {
				LanguageElement languageElement = (LanguageElement)baseElement.Clone();
				if (baseElement is Member) {
					Member member = (Member)baseElement;
					Member clonedMember = (Member)member.Clone();
					if (member.DocComment != null)
						clonedMember.AddSupportElement((SupportElement)member.DocComment.Clone());
					if (member.AttributeSections != null)
						clonedMember.AttributeSections.AddRange(member.AttributeSections);
					results.Add(clonedMember);
				} else {
					results.Add(languageElement);
				}
			}
			return results;
		}

		/// <summary>
		/// Applies to members that stay in the source type. A private member becomes protected, so
		/// that moved code in a descendant can still reach it. The change is added only when the
		/// language reports a protected keyword, and members without a FileNode are skipped.
		/// </summary>
		private void ChangeMemberVisibilities(FileChangeCollection changes, LanguageElementCollection membersToChange) {
			if (changes == null || membersToChange == null)
				return;

			foreach (LanguageElement element in membersToChange) {
				Member member = element as Member;
				if (member == null)
					continue;

				if (member.FileNode == null)
					continue;

				//...if the source member is private then change it to protected
				if (member.Visibility == MemberVisibility.Private) {
					string replacementCode;
					if (SolriNex.Language.GetVisibility(MemberVisibility.Protected, out replacementCode))
						changes.Add(new FileChange(member.FileNode.Name, member.VisibilityRange, replacementCode));
				}
			}
		}

		/// <summary>
		/// Activates the target type's file before declaring references. A namespace equal to the
		/// target type's own namespace is skipped, and a null list (from GetDependencies' early
		/// return) does nothing.
		/// </summary>
		private void DeclareNamespaces(TypeDeclaration targetType, List<string> namespaces) {
			if (targetType == null || namespaces == null)
				return;

			if (targetType.FileNode == null)
				return;

			string targetFileName = targetType.FileNode.Name;
			SolriNex.File.Activate(targetFileName);

			INamespaceElement targetNameSpace = targetType.GetParentNamespace();
			foreach (string declaredNamespace in namespaces) {
				if (targetNameSpace != null && targetNameSpace.FullName == declaredNamespace)
					continue;
				SolriNex.Source.DeclareNamespaceReference(declaredNamespace);
			}
		}

		/// <summary>
		/// Returns the members the active member references that are not among the moving
		/// dependencies, that is, those left behind. Matching is by FullName only. Example:
		/// references A and B with dependencies containing B gives A.
		/// </summary>
		private LanguageElementCollection FilterDependencies(TypeDeclaration targetType, Member activeMember, IElementCollection dependencies) {
			LanguageElementCollection results = new LanguageElementCollection();
			if (targetType == null || activeMember == null || dependencies == null)
				return results;

			List<string> namespaces;
			IElementCollection referencedMembers = DependencyResolver.GetReferencedMembers(activeMember, out namespaces);
			if (referencedMembers == null)
				return results;

			foreach (IElement referencedMember in referencedMembers) {
				bool filteredOut = false;

				//...filter out dependent members
				foreach (IElement dependency in dependencies) {
					if (dependency.FullName == referencedMember.FullName) {
						filteredOut = true;
						break;
					}
				}

				if (!filteredOut) {
					LanguageElement languageElement = referencedMember.ToLanguageElement();
					if (languageElement != null)
						results.Add(languageElement);
				}
			}
			return results;
		}

		/// <summary>
		/// When either argument is null, it returns an empty collection and sets namespaces to
		/// null.
		/// </summary>
		private IElementCollection GetDependencies(TypeDeclaration targetType, Member activeMember, out List<string> namespaces) {
			namespaces = null;
			IElementCollection dependencies = new IElementCollection();
			if (targetType == null || activeMember == null)
				return dependencies;

			dependencies = DependencyResolver.GetDependentMembers(activeMember, out namespaces);

			return dependencies;
		}

		/// <summary>
		/// Recurses from the types GetDescendants reports. Types from referenced assemblies and
		/// interfaces are skipped together with their own descendants, and each kept type is
		/// followed by its descendants.
		/// </summary>
		private IElementCollection GetDescendantTypes(ITypeElement parentType) {
			IElementCollection list = new IElementCollection();
			if (parentType == null)
				return list;

			ITypeElement[] descendants = parentType.GetDescendants(Resolver);
			if (descendants == null)
				return list;

			foreach (ITypeElement type in descendants) {
				if (type.InReferencedAssembly)
					continue;

				//...interfaces cannot have state
				if (type is IInterfaceElement)
					continue;

				//...collect the type and all its' descendants
				list.Add(type);
				list.AddRange(GetDescendantTypes(type));
			}
			return list;
		}

		/// <summary>
		/// The preview uses the full block range for strikethrough; a real removal uses the cut
		/// range.
		/// </summary>
		private SourceRange GetElementRemoveRange(LanguageElement element, bool isPreview) {
			if (element == null)
				return SourceRange.Empty;

			if (isPreview)
				return element.GetFullBlockRange();

			return element.GetFullBlockCutRange();
		}

		/// <summary>
		/// Returns the dependencies declared in the active member's own type or outside its
		/// ancestry, plus the active member itself when it is not already in the list. A null
		/// dependency collection yields an empty result.
		/// </summary>
		private LanguageElementCollection GetMembersToMove(Member activeMember, IElementCollection dependencies) {
			LanguageElementCollection results = new LanguageElementCollection();
			if (activeMember == null)
				return results;

			ITypeElement parentType = activeMember.GetParentTypeDeclaration() as ITypeElement;
			if (parentType == null)
				return results;

			bool internalMemberInList = false;
			string activeMemberName = activeMember.FullName;
			if (dependencies != null) {
				foreach (IElement dependency in dependencies) {
					ITypeElement dependentParentType = dependency.ParentType;
					// Example: for an active member in Shape deriving from Node, a dependency
					// declared in Node is skipped because Shape.Is("Node") holds and the names
					// differ; one declared in Shape is kept.
					if (dependentParentType.FullName != parentType.FullName && parentType.Is(dependentParentType.FullName))
						continue;

					// The signature comparison stops an overload that shares the full name from
					// counting as the active member.
					if (dependency.FullName == activeMemberName && SignatureBuilder.GetSignature(dependency) == SignatureBuilder.GetSignature(activeMember))
						internalMemberInList = true;

					LanguageElement languageElement = dependency.ToLanguageElement();
					if (languageElement != null)
						results.Add(languageElement);
					else
						DevExpress.SolriNex.Diagnostics.General.Log.SendWarningWithStackTrace("Could not convert element " + dependency.FullName);
				}
				if (!internalMemberInList)
					results.Add(activeMember);
			}

			return results;
		}

		/// <summary>
		/// With no submenu item, the first descendant in GetDescendantTypes order is chosen;
		/// otherwise the type is looked up by the item's name. The result is null when the element
		/// found is not a TypeDeclaration.
		/// </summary>
		private TypeDeclaration GetTargetType(Member activeMember, SubMenuItem subMenuItem) {
			if (activeMember == null)
				return null;

			if (subMenuItem == null) {
				IElementCollection descendants = GetDescendantTypes(activeMember.GetParentTypeDeclaration() as ITypeElement);
				if (descendants != null && descendants.Count > 0)
					return descendants[0].ToLanguageElement() as TypeDeclaration;
			} else {
				ITypeElement target = SolriNex.Source.FindType(subMenuItem.Name);
				if (target != null)
					return target.ToLanguageElement() as TypeDeclaration;
			}
			return null;
		}

		/// <summary>
		/// Gives a zero-width range at the picked point, or else at the end of the target type's
		/// block code range.
		/// </summary>
		private SourceRange GetTargetTypePoint(TargetPickerLocation location, TypeDeclaration targetType) {
			if (location != null)
				return new SourceRange(location.SourcePoint, location.SourcePoint);

			if (targetType == null)
				return SourceRange.Empty;

			SourcePoint sourcePoint = targetType.BlockCodeRange.End;
			return new SourceRange(sourcePoint, sourcePoint);
		}

		/// <summary>
		/// Builds a declaration of varName initialised with a new typeName in the current language.
		/// varName is replaced by reference with a name unique in parentMemberElement's scope. When
		/// the input is empty or null, it returns an empty string and varName is unchanged.
		/// </summary>
		private string GetDescendantInstanceVarCode(string typeName, Member parentMemberElement, ref string varName) {
			if (string.IsNullOrEmpty(typeName) || parentMemberElement == null)
				return string.Empty;

			Expression expression = new ObjectCreationExpression(new TypeReferenceExpression(typeName));

			// Looking for unique variable name to prevent warnings like: 'ConditionalEntry: variable hides a parameter or another variable from an outer scope'
			varName = NameCollision.GetUniqueNameInsideScope(parentMemberElement, varName);

			InitializedVariable instanceVariable = new InitializedVariable(typeName, varName, expression);
			return SolriNex.Language.GenerateElement(instanceVariable);
		}

		/// <summary>
		/// With no child nodes in parentMemberElement, the point is the member's code block start;
		/// otherwise it is the start of its first child node. Null input yields SourcePoint.Empty.
		/// </summary>
		private SourcePoint GetDescendantInstanceVarInsertPoint(AccessSpecifiedElement member, Member parentMemberElement) {
			SourcePoint insertPoint = SourcePoint.Empty;
			if (member == null || parentMemberElement == null)
				return insertPoint;

			if (parentMemberElement.NodeCount == 0)
				SolriNex.Language.GetCodeBlockStart(member, ref insertPoint);
			else
				insertPoint = ((LanguageElement)parentMemberElement.Nodes[0]).Range.Start;

			return insertPoint;
		}

		/// <summary>
		/// Every change is collected first and applied in one ApplyChanges call, so all ranges
		/// refer to the text before editing. The point at the active member's start is bound to the
		/// code, so it follows the edits, and a marker is dropped there in the finally block even
		/// when applying fails.
		/// </summary>
		private void MoveMembers(TypeDeclaration targetType, Member activeMember, LanguageElementCollection membersToMove, LanguageElementCollection membersToPut, LanguageElementCollection membersToChange, TargetPickerLocation location) {
			if (targetType == null || membersToMove == null || membersToChange == null)
				return;

			TextDocument textDocument = activeMember.Document as TextDocument;
			SourcePoint activeMemberEnd = activeMember.Range.Start;
			activeMemberEnd.BindToCode(activeMember.Document);
			try {
				RefactoringHelper.SortMembersByType(membersToPut);

				FileChangeCollection changes = new FileChangeCollection();
				ChangeMemberVisibilities(changes, membersToChange);
				PutNewMembers(changes, targetType, membersToPut, location);
				RemoveMembers(changes, membersToMove);
				ReplacePublicMemberReferences(changes, targetType, membersToMove);

				// Ranges of the applied changes are reformatted.
				FileSourceRangeCollection newMembersRanges = SolriNex.File.ApplyChanges(changes);
				RefactoringHelper.FormatRanges(newMembersRanges);
			} finally {
				activeMemberEnd.RemoveBinding();
				SolriNex.Markers.Drop(textDocument, activeMemberEnd, MarkerStyle.Style1, 0, false, true);
			}
		}

		/// <summary>
		/// Concatenates the generated code of all clones and inserts it as one change at the picked
		/// point or the target block's end. Nothing is added when the target type has no FileNode.
		/// </summary>
		private void PutNewMembers(FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToPut, TargetPickerLocation location) {
			if (targetType == null || targetType.FileNode == null || membersToPut == null)
				return;

			string code = string.Empty;
			foreach (LanguageElement member in membersToPut) {
				string memberCode = SolriNex.Language.GenerateElement(member);
				code += memberCode;
			}

			SourceRange targetRange = GetTargetTypePoint(location, targetType);
			FileChange insertChange = new FileChange(targetType.FileNode.Name, targetRange, code);
			changes.Add(insertChange);
		}

		private void RemoveMembers(FileChangeCollection changes, LanguageElementCollection membersToMove) {
			if (membersToMove == null)
				return;

			foreach (LanguageElement member in membersToMove) {
				if (member.FileNode == null)
					continue;

				//...mark for removal
				SourceRange memberRange = GetElementRemoveRange(member, false);
				FileChange removeChange = new FileChange(member.FileNode.Name, memberRange, string.Empty);
				changes.Add(removeChange);
			}
		}

		/// <summary>
		/// A reference that reaches the member through the name of the type it leaves (a static
		/// access, Base.Member) reaches it through the target type instead.
		/// </summary>
		private void ReplaceMemberReferences(FileChangeCollection changes, TypeDeclaration targetType, AccessSpecifiedElement member) {
			TypeDeclaration sourceType = member.Parent as TypeDeclaration;
			SolutionElement solution = SolriNex.Source.ActiveSolution;
			if (sourceType == null || solution == null)
				return;
			foreach (IElement reference in SolriNex.Refactoring.FindAllReferences(solution, member)) {
				IWithSource qualified = reference as IWithSource;
				LanguageElement qualifier = qualified == null ? null : qualified.Source as LanguageElement;
				// Only references whose qualifier is named like the source type are rewritten.
				// Example: with Derived as the target, the Base in Base.Count becomes Derived.
				if (qualifier == null || qualifier.Name != sourceType.Name || qualifier.FileNode == null)
					continue;
				changes.Add(new FileChange(qualifier.FileNode.Name, qualifier.NameRange, targetType.Name));
			}
		}

		/// <summary>
		/// Private and protected members are skipped; references to members of any other visibility
		/// are rewritten by ReplaceMemberReferences.
		/// </summary>
		private void ReplacePublicMemberReferences(FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToMove) {
			if (changes == null || targetType == null || membersToMove == null)
				return;

			foreach (LanguageElement element in membersToMove) {
				AccessSpecifiedElement member = element as AccessSpecifiedElement;
				if (member == null)
					continue;

				MemberVisibility visibility = member.Visibility;
				if (visibility == MemberVisibility.Private || visibility == MemberVisibility.Protected)
					continue;

				ReplaceMemberReferences(changes, targetType, member);
			}
		}
		#endregion

		#region Properties

		SourceTreeResolver Resolver {
			get {
				if (_SourceTreeResolver == null)
					_SourceTreeResolver = new SourceTreeResolver();
				return _SourceTreeResolver;
			}
		}

		#endregion

		/// <summary>
		/// Disposes the components container created in InitializeComponent, which holds the
		/// provider and the target picker.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}
	}
}
