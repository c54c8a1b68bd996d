/*
 * Moves a selected class member, together with the members it depends on, into a chosen base type
 * as an editor refactoring. The availability check builds the list of candidate base types and
 * drops those where the move would clash. Applying picks a target declaration and then either
 * opens an interactive target picker or moves at once. The move gathers dependencies, clones them
 * with adjusted visibility, inserts their generated text into the target and removes the originals
 * in one batch of file changes, then adds namespace references. The active member and target type
 * stay in fields between Apply and the picker's TargetSelected or Canceled event.
 */
using DevExpress.Refactor.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;

namespace Refactor_MoveMembers
{
	public partial class PullMemberUpPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Created lazily by Resolver and dropped by CleanUp, so a new availability check starts
		/// with a new resolver.
		/// </summary>
		private SourceTreeResolver _SourceTreeResolver;

		/// <summary>
		/// Set in rpPullUp_Apply and read again in tpPullUp_TargetSelected, which runs after the
		/// picker closes.
		/// </summary>
		private Member _ActiveMember;
		private TypeDeclaration _TargetType;
		/// <summary>
		/// True only while the picker is open; it stops rpPullUp_CheckAvailability from clearing
		/// the two fields above in the meantime.
		/// </summary>
		private bool _TargetPickerActive;

		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
			// The checks run from cheapest to most costly; GetBaseTypes runs last because it
			// resolves dependencies for every base type.
			Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
            if (activeMember == null)
            {
				return false;
            }
            if (!RefactoringHelper.IsValidMemberSelection(activeMember, ea.TextView.Selection, ea.Caret))
            {
				return false;
            }
            if (!RefactoringHelper.IsValidMember(activeMember, RefactoringType.PullUp))
            {
				return false;
            }
			// A variable declared in a shared list, such as one name in "int a, b;", cannot be
			// moved on its own.
			if (activeMember is Variable && ((Variable)activeMember).IsInDeclarationList)
			{
				return false;
			}
			IElementCollection baseTypes = GetBaseTypes(activeMember);
			if (baseTypes == null || baseTypes.Count == 0)
			{
				return false;
			}
			// The filtered base types are passed in so the provider can show one entry per
			// candidate target.
			RefactoringHelper.SetupDisplayName(ea, baseTypes, rpPullUp.DisplayName);
			return true;
		}

		/// <summary>
		/// Returns clones to insert, leaving the originals unchanged so their ranges stay valid for
		/// RemoveMembers.
		/// </summary>
		private LanguageElementCollection CorrectMembers(TypeDeclaration targetType, LanguageElementCollection membersToMove)
		{
			LanguageElementCollection newMembers = new LanguageElementCollection();
            if (targetType == null || membersToMove == null)
            {
				return newMembers;
            }
			foreach (LanguageElement element in membersToMove)
			{
				LanguageElement newElement = (LanguageElement)element.Clone();
				if (element is Member)
				{
					Member member = (Member)element;
					Member newMember = (Member)member.Clone();
					// A private member that is still referenced outside the moved set becomes
					// protected, so code left in the derived type can still reach it from the base
					// type.
					if (IsPrivateMember(element) && IsReferencedInCode(membersToMove, element))
					{
						newMember.Visibility = MemberVisibility.Protected;
					}
					// Doc comments and attribute sections are copied onto the clone because
					// PutNewMembers generates them separately, ahead of the member text.
					if (member.DocComment != null)
					{
						newMember.SetDocComment((XmlDocComment)member.DocComment.Clone());
					}
					if (member.AttributeSections != null)
					{
						foreach (LanguageElement eachAttributeList in member.AttributeSections)
						{
							newMember.AttributeSections.Add((LanguageElement)eachAttributeList.Clone());
						}
					}
					newMembers.Add(newMember);
				}
				else
				{
					newMembers.Add(newElement);
				}
			}
			return newMembers;
		}

		private void DeclareNamespaces(TypeDeclaration targetType, List<string> namespaces)
        {
			if (targetType == null || namespaces == null)
            {
				return;
            }
			if (targetType.FileNode == null)
            {
				return;
            }
			string targetFileName = targetType.FileNode.Name;
			// The target file is activated because DeclareNamespaceReference works on the active
			// file.
			SolriNex.File.Activate(targetFileName);
			INamespaceElement targetNamespace = targetType.GetParentNamespace();
			foreach (string eachNamespaceName in namespaces)
            {
				// The target's own enclosing namespace needs no using directive.
				if (targetNamespace != null && targetNamespace.FullName == eachNamespaceName)
				{
					continue;
				}
				SolriNex.Source.DeclareNamespaceReference(eachNamespaceName);
			}
        }

		/// <summary>
		/// Removes dependencies that are already visible in the target: those declared in the
		/// target itself (same FirstRange) and those in a type the target Is. The i-- keeps the
		/// index in step after a removal; with [A,B,C], removing B at i=1 resets i to 0, and the
		/// next pass reads C at index 1.
		/// </summary>
		private void FilterDependencies(ITypeElement targetType, IElementCollection dependencies)
        {
			if (targetType == null || dependencies == null)
            {
				return;
            }
			for (int i = 0; i < dependencies.Count; i++)
			{
				IElement element = dependencies[i];
				ITypeElement parentType = element.ParentType;
				if (parentType != null && parentType.FirstRange == targetType.FirstRange)
				{
					dependencies.Remove(element);
					i--;
					continue;
				}
				if (targetType.Is(parentType))
				{
					dependencies.Remove(element);
					i--;
				}
			}
        }

		/// <summary>
		/// A base type is dropped if any remaining dependency is an override, is declared new,
		/// already has a matching signature in that type, or is abstract while the type is not. It
		/// is also dropped if the active member is abstract and the type is not, or if the type
		/// already declares the active member's signature.
		/// </summary>
		private IElementCollection GetBaseTypes(Member activeMember)
        {
			IElementCollection result = RefactoringHelper.GetBaseTypes(activeMember);
            if (result == null || result.Count == 0)
            {
				return IElementCollection.Empty;
            }
			bool isActiveMemberAbstract = activeMember.IsAbstract;
			for (int i = 0; i < result.Count; i++)
            {
				ITypeElement type = (ITypeElement)result[i];
				List<string> namespaces;
				IElementCollection dependencies = GetDependencies(type, activeMember, out namespaces);
				// Comparing the count afterwards shows whether the dependency loop removed this
				// type, so the later checks are skipped for it.
				int countBefore = result.Count;
				if (dependencies != null)
                {
                    foreach (var element in dependencies)
                    {
						var member = element as IMemberElement;
						if (member != null && member.IsOverride)
						{
							result.Remove(type);
							i--;
							break;
						}
						if (member != null && member.IsNew)
						{
							result.Remove(type);
							i--;
							break;
						}
						// A dependency that is not a member element gives null here, and
						// IsSameSignatureMemberDeclared then returns false.
						if (IsSameSignatureMemberDeclared(type, member))
                        {
							result.Remove(type);
							i--;
							break;
						}
						if (member != null && member.IsAbstract && !type.IsAbstract)
                        {
							result.Remove(type);
							i--;
							break;
						}
					}
				}
				if (result.Count < countBefore)
				{
					continue;
				}
				if (isActiveMemberAbstract && !type.IsAbstract)
                {
					result.Remove(type);
					i--;
				}
				else if (IsSameSignatureMemberDeclared(type, activeMember))
				{
					result.Remove(type);
					i--;
					continue;
				}
			}
			return result;
		}

		private IElementCollection GetDependencies(ITypeElement targetType, Member activeMember, out List<string> namespaces)
		{
			namespaces = null;
			IElementCollection result = new IElementCollection();
            if (targetType == null || activeMember == null)
            {
				return result;
            }
			result = DependencyResolver.GetReferencedMembers(activeMember, out namespaces);
			FilterDependencies(targetType, result);
			return result;
		}

		private SourceRange GetElementRemoveRange(LanguageElement element, bool isPreview)
		{
			if (element == null)
			{
				return SourceRange.Empty;
			}
			if (isPreview)
			{
				return element.GetFullBlockRange();
			}
			return element.GetFullBlockCutRange();
		}

		/// <summary>
		/// Dependencies come first; the active member is added at the end only if it is not already
		/// among them. A match needs both the full name and the signature, so overloads are not
		/// confused. Dependencies that do not convert to a language element are skipped.
		/// </summary>
		private LanguageElementCollection GetMembersToMove(Member activeMember, IElementCollection dependencies)
        {
			LanguageElementCollection result = new LanguageElementCollection();
			if (activeMember == null)
			{
				return result;
			}
			bool isActiveMemberFound = false;
			string activeMemberFullName = activeMember.FullName;
			if (dependencies != null)
			{
				foreach (IElement element in dependencies)
				{
					if (element.FullName == activeMemberFullName &&
						SignatureBuilder.GetSignature(element) == SignatureBuilder.GetSignature(activeMember))
					{
						isActiveMemberFound = true;
					}
					LanguageElement languageElement = element.ToLanguageElement();
					if (languageElement != null)
					{
						result.Add(languageElement);
					}
				}
			}
			if (!isActiveMemberFound)
			{
				result.Add(activeMember);
			}
			return result;
		}

		/// <summary>
		/// A partial type can yield several declarations, which are sorted by file name without
		/// extension before the first is taken; for Shape.cs and Shape.Designer.cs the names
		/// compare as "Shape" and "Shape.Designer", so Shape.cs wins.
		/// </summary>
		private TypeDeclaration GetTargetType(ITypeElement typeElement)
		{
            if (typeElement == null)
            {
				return null;
            }
			LanguageElementCollection elements = LanguageElementRestorer.ConvertToLanguageElements(typeElement);
			if (elements != null)
			{
				if (elements.Count > 1)
                {
					elements.Sort(new FileNameSorter());
					return elements[0] as TypeDeclaration;
				}
				else if (elements.Count > 0)
				{
					return elements[0] as TypeDeclaration;
				}
			}
			return null;
		}

		/// <summary>
		/// With no submenu choice the first candidate base type is used; otherwise the choice is
		/// matched by simple name, first among the candidates and then through a source-wide type
		/// lookup.
		/// </summary>
		private TypeDeclaration GetTargetType(Member activeMember, SubMenuItem subMenuItem)
        {
			if (activeMember == null)
			{
				return null;
			}
			IElementCollection baseTypes = GetBaseTypes(activeMember);
			if (baseTypes == null || baseTypes.Count == 0)
			{
				return null;
			}
			if (subMenuItem == null)
            {
				return GetTargetType(baseTypes[0] as ITypeElement);
			}
            var subMenuItemName = subMenuItem.Name;
			foreach (IElement element in baseTypes)
            {
				if (element.Name == subMenuItemName)
				{
					return GetTargetType(element as ITypeElement);
				}
			}
			ITypeElement type = SolriNex.Source.FindType(subMenuItem.Name);
			if (type != null)
			{
				return GetTargetType(type);
            }
			return null;
		}

		/// <summary>
		/// Returns an empty-width range, which serves as an insertion point: the picker's chosen
		/// location if there is one, otherwise the end of the target's block code range.
		/// </summary>
		private SourceRange GetTargetTypePoint(TargetPickerLocation location, TypeDeclaration targetType)
        {
			if (location != null)
            {
				return new SourceRange(location.SourcePoint, location.SourcePoint);
			}
			if (targetType == null)
            {
				return SourceRange.Empty;
            }
            var sourcePoint = targetType.BlockCodeRange.End;
			return new SourceRange(sourcePoint, sourcePoint);
		}

		private bool IsInsideSameType(LanguageElement element, IElement reference)
        {
            if (element == null || reference == null)
            {
				return false;
            }
			ITypeElement elementType = element.GetParentTypeDeclaration() as ITypeElement;
			if (elementType == null)
            {
				return false;
            }
			ITypeElement referenceType = reference.ParentType;
			if (referenceType == null)
            {
				return false;
            }
			// The types are compared by simple name only.
			return elementType.Name == referenceType.Name;
		}

		private bool IsPrivateMember(LanguageElement element)
        {
			return element is Member && ((Member)element).Visibility == MemberVisibility.Private;
		}

		/// <summary>
		/// Returns true if any reference to element inside its own type lies outside every moved
		/// member of that type, meaning code that stays behind still uses it.
		/// </summary>
		private bool IsReferencedInCode(LanguageElementCollection membersToMove, LanguageElement element)
        {
			if (membersToMove == null || element == null)
            {
				return false;
            }
			LanguageElement oParentType = element.GetParentTypeDeclaration();
			IElementCollection references = element.FindAllReferences(oParentType);
            if (references == null || references.Count == 0)
            {
				return false;
            }
            foreach (IElement reference in references)
            {
				bool isReferenceOutOfTheType = false;
				SourceRange fileSRange = reference.FirstNameRange.ToSourceRange();
                foreach (LanguageElement eachElement in membersToMove)
                {
                    if (IsInsideSameType(eachElement, reference))
                    {
						if (eachElement.Range.Contains(fileSRange))
						{
							isReferenceOutOfTheType = true;
							break;
						}
					}
                }
				if (!isReferenceOutOfTheType)
				{
					return true;
				}
			}
			return false;
		}

		private bool IsSameSignatureMemberDeclared(ITypeElement type, IMemberElement member)
        {
			if (type == null || member == null)
            {
				return false;
			}
			foreach (IMemberElement eachMember in type.Members)
			{
				// Members without parameters are passed as null through the casts; the match
				// itself is left to SignatureHelper.
				if (SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, eachMember as IWithParameters))
				{
					return true;
				}
			}
			return false;
		}

		private void MoveMembers(TypeDeclaration targetType, Member activeMember, LanguageElementCollection membersToMove, LanguageElementCollection membersToPut, TargetPickerLocation location)
        {
			if (targetType == null || activeMember == null || membersToMove == null || membersToPut == null)
            {
				return;
            }
			// The original start offset is recorded and restored after the edits, so the marker
			// dropped in finally lands where the active member used to start.
			TextDocument document = activeMember.Document as TextDocument;
			SourcePoint currentStart = activeMember.Range.Start;
			currentStart.BindToCode(activeMember.Document);
			int nCurrentStartOffset = currentStart.Offset;
			try
			{
				RefactoringHelper.SortMembersByType(membersToPut);
				var changes = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();
				PutNewMembers(changes, targetType, membersToPut, location);
				RemoveMembers(changes, membersToMove);
				
				// Insertion and removals are applied as one change set, and the ranges it returns
				// are then reformatted.
				RefactoringHelper.FormatRanges(SolriNex.File.ApplyChanges(changes));
			}
			finally
			{
				currentStart.RemoveBinding();
				currentStart.Offset = nCurrentStartOffset;
                SolriNex.Markers.Drop(document, currentStart, DevExpress.SolriNex.Core.MarkerStyle.TransparentPath, 0, false, true);
			}
        }

		private void PutNewMembers(DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToPut, TargetPickerLocation location)
        {
			if (targetType == null || membersToPut == null)
            {
				return;
            }
			// Each member is emitted as doc comment, then attributes, then the member, and all
			// members are joined into one text block inserted with a single FileChange.
			string allText = string.Empty;
            foreach (LanguageElement element in membersToPut)
            {
				string elementText = string.Empty;
                if (element is Member)
                {
					Member member = element as Member;
					if (member.DocComment != null)
					{
						elementText += SolriNex.Language.GenerateElement(member.DocComment);
					}
					if (member.AttributeSections != null)
					{
						foreach (LanguageElement al in member.AttributeSections)
						{
							elementText += SolriNex.Language.GenerateElement(al);
						}
					}
				}
				elementText += SolriNex.Language.GenerateElement(element);
				allText += elementText;
			}
			{
				SourceRange targetTypePoint = GetTargetTypePoint(location, targetType);
				{
					FileChange change = new FileChange(targetType.FileNode.Name, targetTypePoint, allText);
					changes.Add(change);
				}
            }
        }

		private void RemoveMembers(DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes, LanguageElementCollection membersToMove)
		{
			if (membersToMove == null)
			{
				return;
			}
			foreach (LanguageElement element in membersToMove)
			{
				SourceRange removeRange = GetElementRemoveRange(element, false);
				// Removal replaces the element's cut range with an empty string.
				FileChange change = new FileChange(element.FileNode.Name, removeRange, string.Empty);
				changes.Add(change);
			}
		}

        private void PullMemberUp(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
			if (targetType == null || activeMember == null)
            {
				return;
            }
			List<string> namespaces;
			// The insertion point is taken before any edits are made.
			SourceRange targetTypePoint = GetTargetTypePoint(location, targetType);
			IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
			LanguageElementCollection membersToMove = GetMembersToMove(activeMember, dependencies);
			LanguageElementCollection membersToPut = CorrectMembers(targetType, membersToMove);
			MoveMembers(targetType, activeMember, membersToMove, membersToPut, location);
			// Namespaces are declared after the move, once the target file holds the new code.
			DeclareNamespaces(targetType, namespaces);
			RefactoringHelper.MakeTargetTypeVisible(targetType, targetTypePoint);
		}

		private void ApplyRefactoring(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
			// All edits across files are grouped into one action named after the refactoring; it
			// is closed in finally even if the move throws.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpPullUp.DisplayName, true);
			try
			{
				PullMemberUp(targetType, activeMember, location);
			}
			finally
			{
				ca.Close();
			}
        }

		private void CleanUp()
        {
			_ActiveMember = null;
			_TargetType = null;
			_SourceTreeResolver = null;
		}

        private SourceTreeResolver Resolver
		{
            get
            {
                if (_SourceTreeResolver == null)
                {
					_SourceTreeResolver = new SourceTreeResolver();
                }
                return _SourceTreeResolver;
            }
        }

		private void rpPullUp_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
			// The fields are kept while the target picker is active.
			if (!_TargetPickerActive)
				this.CleanUp();
			ea.Available = IsAvailable(ea);
		}

		private void rpPullUp_Apply(object sender, ApplyContentEventArgs ea)
        {
			_ActiveMember = RefactoringHelper.GetActiveMember(ea.Element);
			if (_ActiveMember == null)
            {
				DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Active member is null.");
				return;
			}
			_TargetType = GetTargetType(_ActiveMember, ea.SelectedSubMenuItem);
			if (_TargetType == null)
			{
                DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Could not find target type declaration.");
				return;
			}
            _TargetPickerActive = true;
            // When the picker starts, the move is deferred to tpPullUp_TargetSelected; otherwise
            // it runs at once with no location.
            if (RefactoringHelper.StartTargetPicker(tpPullUp, _TargetType))
            {
				return;
            }
			_TargetPickerActive = false;
			ApplyRefactoring(_TargetType, _ActiveMember, null);
		}

		private void rpPullUp_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
			Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
			TypeDeclaration targetType = GetTargetType(activeMember, ea.SelectedSubMenuItem);
			List<string> namespaces;
			IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
			LanguageElementCollection membersToMove = this.GetMembersToMove(activeMember, dependencies);
			if (membersToMove == null)
            {
				return;
            }
			SourceRangeCollection ranges = new SourceRangeCollection();
            foreach (LanguageElement eachElement in membersToMove)
            {
				// The preview strikes through the full block range, not the cut range used for the
				// real removal.
				ranges.Add(GetElementRemoveRange(eachElement, true));
			}
			{
				// The active member is counted as one of the moved members and not as a
				// dependency: 3 moved members give "(with 2 dependencies)", 2 give "(with 1
				// dependency)" and 1 gives "(with no dependencies)".
				int dependenciesCount = membersToMove.Count - 1;
				{
					string dependenciesPostfix = string.Format(" (with {0} {1})", dependenciesCount == 0 ? "no" : dependenciesCount.ToString(), dependenciesCount == 1 ? "dependency" : "dependencies");
					ea.HintCaption = rpPullUp.DisplayName + "\r\n" + dependenciesPostfix;
					foreach (SourceRange eachRange in ranges)
					{
						ea.AddStrikethrough(eachRange);
					}
				}
            }
		}

        private void tpPullUp_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
			_TargetPickerActive = false;
			this.ApplyRefactoring(_TargetType, _ActiveMember, ea.Location);
		}

        private void tpPullUp_Canceled(object sender, EventArgs e)
        {
			_TargetPickerActive = false;
			this.CleanUp();
		}

        public PullMemberUpPlugIn()
		{
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Orders declarations by file name without extension; if either element or its file is
        /// missing they compare as equal.
        /// </summary>
        private class FileNameSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                LanguageElement l1 = x as LanguageElement;
                LanguageElement l2 = y as LanguageElement;
                if (l1 == null || l2 == null)
                {
                    return 0;
                }
                SourceFile sf1 = l1.FileNode;
                SourceFile sf2 = l2.FileNode;
                if (sf1 == null || sf2 == null)
                {
                    return 0;
                }
                string sFileName1 = Path.GetFileNameWithoutExtension(sf1.Name);
                string sFileName2 = Path.GetFileNameWithoutExtension(sf2.Name);
                return String.Compare(sFileName1, sFileName2);
            }
        }
    }
}
