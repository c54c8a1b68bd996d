/*
 * Offers a refactoring that adds the static or Shared keyword to a member and rewrites qualified
 * references to that member so they are qualified by a type. When availability is checked, the
 * member that holds the element under the caret is found, and the caret or selection is tested
 * against that member's ranges. When the refactoring is applied, everything runs inside one
 * multi-file compound action and one linked-identifier group. SetupChangesCollection queues a
 * FileChange for each qualified reference, and it can also queue the removal of local variable
 * declarations that exist only to make such calls. The keyword is then inserted, all queued
 * changes are applied in one batch, and the references are linked to the declaration's name.
 * _ChangeCollection and _RemovedDeclarations hold this per-run state; each availability check sets
 * them to null, and each apply rebuilds them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement; 
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Visibilities
{
    public partial class MakeMethodStaticPlugIn : StandardPlugIn
    {       
        #region Fields
        /// <summary>
        /// Created in InitializeComponent, where its CheckAvailability and Apply events are wired
        /// to the handlers at the end of the class.
        /// </summary>
        RefactoringProvider rpMakeStatic;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the pending qualifier replacements and declaration removals for one apply run;
        /// ReplaceReferences applies them together.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        /// <summary>
        /// Holds the local declarations already queued for removal, so a variable used by several
        /// calls to the method is cut only once.
        /// </summary>
        private ArrayList _RemovedDeclarations;
        #endregion
        
        #region Construction        
        public MakeMethodStaticPlugIn()
        {
            // ZenmeRix-generated code...
            InitializeComponent();
            // Must run after InitializeComponent because rpMakeStatic is created there; it
            // replaces the designer's "$"-prefixed texts.
            LoadUserInterfaceText();
        }

		public void LoadUserInterfaceText()
		{
			// The display name is the same in both branches; only the description and the action
			// hint have Basic variants.
			if (SolriNex.Language.IsBasic)
			{
				rpMakeStatic.DisplayName = MakeMemberStatic.Name;
				rpMakeStatic.Description = MakeMemberStatic.DescriptionVB;
				rpMakeStatic.ActionHintText = MakeMemberStatic.ActionHintTextVB;
			}
			else
			{
				rpMakeStatic.DisplayName = MakeMemberStatic.Name;
				rpMakeStatic.Description = MakeMemberStatic.Description;
				rpMakeStatic.ActionHintText = MakeMemberStatic.ActionHintText;
			}
			rpMakeStatic.CodeIssueMessage = "Member can be static";
		}

        public override void InitializePlugIn()
        {
       	    base.InitializePlugIn();
        }

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
        #endregion   
     
        #region Component Designer generated code
        /// <summary>
        /// Required method for ZenmeRix Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMakeStatic = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMakeStatic
            // 
            this.rpMakeStatic.ActionHintText = "$Make Method Static";
            this.rpMakeStatic.AutoActivate = true;
            this.rpMakeStatic.AutoUndo = false;
            this.rpMakeStatic.Description = "$Makes method static and replaces all references accordingly.";
            this.rpMakeStatic.ProviderName = "Make Member Static";
            this.rpMakeStatic.Register = true;
            this.rpMakeStatic.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeStatic_CheckAvailability);
            this.rpMakeStatic.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeStatic_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

		/// <summary>
		/// With a real selection, only an exact match of the name range counts, so a selection
		/// covering the name plus its parameters fails. With an empty or point selection, a caret
		/// on the name, on the member's start word range or on its type range is accepted.
		/// </summary>
		private bool IsValidSelection(Member member, SourceRange selectionRange, SourcePoint caret)
		{
			if (member == null)
				return false;
			if (!(selectionRange.IsEmpty || selectionRange.IsPoint))
				return member.NameRange == selectionRange;

			SourceRange nameRange = member.NameRange;
			if (nameRange.Contains(caret))
				return true;
			
			SourceRange startWordRange = SolriNex.Source.GetStartWordRange(member);
			if (startWordRange.Contains(caret))
				return true;
			
			if (member.TypeRange.Contains(caret))
				return true;

			return false;
		}

		/// <summary>
		/// Basic uses NameVB for both the menu caption and the hint caption.
		/// </summary>
		private void SetupDisplayMenu(CheckAvailabilityEventArgs ea)
		{
			if (SolriNex.Language.IsBasic)
			{
				ea.MenuCaption = MakeMemberStatic.NameVB;
				ea.HintCaption = MakeMemberStatic.NameVB;
			}
			else
			{
				ea.MenuCaption = MakeMemberStatic.Name;
				ea.HintCaption = MakeMemberStatic.Name;
			}
		}

		/// <summary>
		/// The method, property or event that is or holds the element.
		/// </summary>
		private Member GetActiveMember(LanguageElement element)
		{
			// Returns the element itself when it is a Member, otherwise the nearest enclosing
			// method, property or event, or null if there is none.
			if (element == null)
				return null;
			Member member = element as Member;
			if (member == null)
				member = element.GetParentMethodOrPropertyOrEvent() as Member;
			return member;
		}

		/// <summary>
		/// Returns None for null args, for no member, for a caret or selection outside the accepted
		/// ranges, when the content check fails, or for a Variable that is part of a declaration
		/// list. The captions are set only on the success path.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.None;
			Member member = GetActiveMember(ea.Element);
			if (member == null)
				return RefactoringAvailability.None;
			if (!IsValidSelection(member, ea.SelectionRange, ea.Caret))
				return RefactoringAvailability.None;
			if (SolriNex.Content.IsAvailable(rpMakeStatic, member))
			{				
				if (member is Variable && (member as Variable).IsInDeclarationList)
					return RefactoringAvailability.None;
				
				SetupDisplayMenu(ea);
				return RefactoringAvailability.AllLanguagesExpanded;
			}
			else
				return RefactoringAvailability.None;
		}

		/// <summary>
		/// Generates code for the element type and strips the trailing line terminator so the text
		/// can be spliced in as a qualifier; returns empty on null input.
		/// </summary>
		private string GetElementCode(TypeReferenceExpression element)
		{
			if (element == null)
				return string.Empty;
			LanguageElement typeElement = element.GetElementType();
			if (typeElement == null)
				return string.Empty;
			string elementCode = SolriNex.Language.GenerateElement(typeElement);
			return SolriNex.StrUtil.RemoveLastLineTerminator(elementCode);
		}

		private string GetStaticKeyword()
		{
			if (SolriNex.Language.IsBasic)
				return "Shared";
			else
				return "static";
		}

		/// <summary>
		/// Chooses the insertion point and pads the keyword on the side that meets the existing
		/// code. For C++, the keyword always goes at the member start with a trailing space.
		/// Otherwise, "public void M()" becomes "public static void M()" after the visibility, and
		/// "void M()" becomes "static void M()" at the start.
		/// </summary>
		private SourcePoint GetStaticKeywordPos(Member member, ref string staticKeyword)
		{
			if (member == null)
				return SourcePoint.Empty;
			if (SolriNex.Language.IsCPlusPlus)
			{
				staticKeyword = staticKeyword + " ";
				return member.Range.Start;
			}
			SourceRange visibilityRange = member.VisibilityRange;
			if (!visibilityRange.IsEmpty)
			{
				staticKeyword = " " + staticKeyword;
				return visibilityRange.End;
			}
			else
			{
				staticKeyword = staticKeyword + " ";
				return member.Range.Start;
			}
		}

		/// <summary>
		/// Opens the reference's buffer if needed and adds its first name range to the multi-link
		/// for methodName.
		/// </summary>
		private void AddLinkedIdentifier(LanguageElement reference, string methodName)
		{
			if ((reference == null) || (SolriNex.StrUtil.IsNullOrEmpty(methodName)))
				return;
			ITextBuffer textBuffer = GetTextBuffer(reference);
			SourceRange nameRange = GetNameRange(reference);
			SolriNex.LinkedIdentifiers.AddMultiLink(textBuffer, nameRange, methodName);
		}	
		
		/// <summary>
		/// Builds the replacement of a reference's qualifier with type text. If GetTypeReference
		/// yields empty, the parent type's simple name is used instead; the text stays empty if
		/// there is no parent type. Returns null when any argument or the file is missing.
		/// </summary>
		private FileChange GetFileChange(Member member, LanguageElement reference, Expression qualifier)
		{
			if ((member == null) || (reference == null) || (qualifier == null))
				return null;
			SourceFile file = reference.FileNode;
			if (file == null)
				return null;
			string typeReference = GetTypeReference(member, reference, qualifier);
            ITypeElement parentType;
			if (SolriNex.StrUtil.IsNullOrEmpty(typeReference))
			{
				parentType = member.ParentType;
                if (parentType != null)
                    typeReference = parentType.Name;
			}
			SourceRange qualifierRange = GetQualifierRange(qualifier, reference, ref typeReference);
			return new FileChange(file.Name, qualifierRange, typeReference);
		}
		
		private SourceRange GetNameRange(LanguageElement reference)
		{
			IElement element = reference;
			return element.FirstNameRange;
		}

		/// <summary>
		/// When the qualifier is itself a method reference expression, goes one level further to
		/// that expression's own qualifier.
		/// </summary>
		private Expression GetQualifier(LanguageElement reference)
		{
			if (!(reference is IHasQualifier))
				return null;
			Expression qualifier = (reference as IHasQualifier).Qualifier;
			if (qualifier == null)
				return null;
			if (qualifier is IMethodReferenceExpression)
				qualifier = (qualifier as IHasQualifier).Qualifier;
			return qualifier;
		}

		/// <summary>
		/// For C++, the range is widened from the qualifier's end to the name's start, so the
		/// characters between them are replaced too. The language's type access operator is then
		/// appended to the type text. Example: a qualifier ending at offset 10 and a name starting
		/// at 12 extend the range by 2.
		/// </summary>
		private SourceRange GetQualifierRange(Expression qualifier, LanguageElement reference, ref string typeReference)
		{
			if ((qualifier == null) || (reference == null))
				return SourceRange.Empty;
			SourceRange range = qualifier.Range;
			if (SolriNex.Language.IsCPlusPlus)
			{
				int charDifference = reference.NameRange.Start.Offset - qualifier.Range.End.Offset;
				range = new SourceRange(range.Start, new SourcePoint(range.End.Line, range.End.Offset + charDifference));
				typeReference = typeReference + SolriNex.Language.TypeAccessOperator;
			}
			return range;
		}

		/// <summary>
		/// Opens the file's buffer when none is open, so references in closed files can still be
		/// linked.
		/// </summary>
		private ITextBuffer GetTextBuffer(LanguageElement element)
		{
			if (element == null)
				return null;
			SourceFile file = element.FileNode;
			if (file == null)
				return null;
			
			string fileName = file.Name;
			ITextBuffer textBuffer = SolriNex.TextBuffers[fileName];
			if (textBuffer == null) // we should ensure that all referencing documents are open for changing
				textBuffer = SolriNex.TextBuffers.Open(fileName);
			return textBuffer;
		}

		/// <summary>
		/// Handles three cases. An object creation yields the created type's code. An element
		/// reference to a variable yields that variable's type and may queue removal of its
		/// declaration; an element reference to anything else yields empty. Any other qualifier
		/// yields the containing type's full name without its namespace.
		/// </summary>
		private string GetTypeReference(Member member, LanguageElement reference, Expression qualifier)
		{
			if (qualifier is ObjectCreationExpression)
				return GetElementCode((qualifier as ObjectCreationExpression).ObjectType);

			if (qualifier is ElementReferenceExpression) // method can be referenced with variable or type
			{
                IElement declaration = qualifier.GetDeclaration();
				if (declaration != null)
				{
                    LanguageElement declarationElement = declaration.ToLanguageElement();
					if ((declarationElement == null) || (!(declarationElement is BaseVariable)))
						return string.Empty;
					// The declaration is removed only when it is a local, is neither a parameter
					// nor a detail node, is used only by matching calls to this method, and is not
					// already queued. It is cut using the reference's file name.
					if (!(declarationElement is Param) && !declarationElement.IsDetailNode && 
						(declarationElement as BaseVariable).IsLocal && ReplacableReferences(declarationElement, reference, member.Name) &&
						!_RemovedDeclarations.Contains(declarationElement))
					{
						_RemovedDeclarations.Add(declarationElement);
						_ChangeCollection.Add(new FileChange(reference.FileNode.Name, declarationElement.GetCutRange(), string.Empty));
					}

					TypeReferenceExpression typeReferenceExpr = (declarationElement as BaseVariable).MemberTypeReference;
                    if (typeReferenceExpr != null)
                    {
                        TypeReferenceExpression typeRef = typeReferenceExpr.GetElementType();
                        if (typeRef != null)
                        {
                            // The resolved type is rebuilt and simplified against the reference's
                            // file, so the text is valid there. If it doesn't resolve, the
                            // declared type reference is used as written.
                            ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                            if (type != null)
                            {
                                TypeReferenceExpression newMethodTypeRef = SourceModelUtils.CreateTypeReference(type);
                                newMethodTypeRef.SetParent(declarationElement);
                                return GetElementCode(SourceModelUtils.SimplifyTypeReference(reference.FileNode, newMethodTypeRef));
                            }
                        }
                    }
					return GetElementCode(typeReferenceExpr);
				}
				return string.Empty;
			}
			TypeDeclaration parentType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parentType == null)
				return string.Empty;
			return SolriNex.Source.StripNamespace(parentType.FullName);
		}

		/// <summary>
		/// Returns true when the declaration has exactly one reference. Otherwise every reference's
		/// parent must be a method call or method reference named methodName, with the same
		/// argument count as reference. Any other use returns false, so the variable is kept.
		/// </summary>
		private bool ReplacableReferences(LanguageElement declaration, LanguageElement reference, string methodName)
		{
			if ((declaration == null) || (reference == null) || (methodName == null))
				return false;
            IElementCollection references = declaration.FindAllReferences();
            if (references == null)
                return false;
			// declaration is only referred by reference
			if (references.Count == 1)
				return true;
            foreach (IElement refExpr in references)
            {
                IElement parent = refExpr.Parent;
                if ((!(parent is IMethodCallStatement)) && (!(parent is IMethodCallExpression)) && (!(parent is IMethodReferenceExpression)))
                    return false;
                if (parent.Name != methodName)
                    return false;
                IElement methodCall = parent.ToLanguageElement();
                // method reference should be in 'for..each' expression
                if ((parent is IMethodReferenceExpression) && (parent.Parent != null))
                    methodCall = parent.Parent.ToLanguageElement();
                if ((methodCall is IHasArguments) && (reference is IHasArguments) && ((methodCall as IHasArguments).ArgumentsCount != (reference as IHasArguments).ArgumentsCount))
                    return false;
            }
			return true;
		}

		/// <summary>
		/// Applies every queued change across files in one call; the returned ranges are only
		/// tested for null afterwards.
		/// </summary>
		private FileSourceRangeCollection ReplaceReferences()
		{
			return SolriNex.File.ApplyChanges(_ChangeCollection, false);
		}
						
		/// <summary>
		/// Without references, only selects the declaration's name. With references, first adds the
		/// name to the same multi-link as the references, then selects it, then invalidates the
		/// document so the links show.
		/// </summary>
		private void SetupLinkedIdentifiers(TextDocument document, FileSourceRangeCollection ranges, SourceRange nameRange, string methodName, bool hasReferences)
		{
			if ((ranges == null) || (_ChangeCollection == null))
				return;
			if (!hasReferences)
			{
				SolriNex.TextViews.Active.Selection.Set(nameRange.End, nameRange.Start);
				return;
			}
			ITextBuffer textBuffer = SolriNex.TextBuffers.FromTextDocument(document);

			SolriNex.LinkedIdentifiers.AddMultiLink(textBuffer, nameRange, methodName);
			SolriNex.TextViews.Active.Selection.Set(nameRange.End, nameRange.Start);

			SolriNex.LinkedIdentifiers.Invalidate(document);
		}

		private void SetupMethodReference(Member member, LanguageElement reference)
		{
			if ((member == null) || (reference == null))
				return;
			FileChange change = null;
			string methodName = member.Name;
			Expression qualifier = GetQualifier(reference);
			if (qualifier != null)
				change = GetFileChange(member, reference, qualifier);
			AddLinkedIdentifier(reference, methodName);
			if (change == null)
				return;
			_ChangeCollection.Add(change);
		}

		/// <summary>
		/// Resets both per-run collections before queuing. Returns false when no references are
		/// found, which tells SetupLinkedIdentifiers to skip linking.
		/// </summary>
		private bool SetupChangesCollection(Member member)
		{
			_RemovedDeclarations = new ArrayList();
			_ChangeCollection = new FileChangeCollection();
			ReferenceSearcher searcher = new ReferenceSearcher();
			LanguageElementCollection references = searcher.FindReferences(member.Solution, member);
			if ((references == null) || (references.Count == 0))
				return false;
			foreach (LanguageElement reference in references)
				SetupMethodReference(member, reference);
			return true;
		}

		private void AddStaticKeyword(TextDocument document, Member member)
		{
			if ((document == null) || (member == null))
				return;
			string staticKeyword = GetStaticKeyword();
			SourcePoint insertionPos = GetStaticKeywordPos(member, ref staticKeyword);
			document.InsertText(insertionPos, staticKeyword);
		}

		private void MakeMethodStatic(TextDocument document, Member member, SourceRange nameRange)
		{
			if ((document == null) || (member == null))
				return;
			// References are collected from the parse tree before any text is edited; the keyword
			// is inserted before the queued changes are applied.
			bool hasReferences = SetupChangesCollection(member);
			AddStaticKeyword(document, member);
			FileSourceRangeCollection ranges = ReplaceReferences();
			SetupLinkedIdentifiers(document, ranges, nameRange, member.Name, hasReferences);
		}
		
		private void ApplyRefactoring(TextDocument document, Member member)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			
			if (member == null)
			{
				Log.SendErrorWithStackTrace("Active Member is null.");
				return;
			}

			SourceRange nameRange = SourceRange.Empty;
			// Groups all edits into one undo step named after the refactoring, and opens one
			// linked-identifier group for the run. The finally block closes both and releases the
			// binding, even if the refactoring throws.
			ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMakeStatic.DisplayName, true);
			IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup(); 
			try
			{
				nameRange = member.NameRange;
				// Binding keeps nameRange tracking the text while the keyword and the queued
				// changes shift it, so the final selection lands on the name.
				nameRange.BindToCode(document);
				
				MakeMethodStatic(document, member, nameRange);
			}
			finally
			{
				nameRange.RemoveAllBindings();
				group.Close();
				compoundAction.Close();
			}
		}

		private void InitializeFields()
		{
			_ChangeCollection = null;
			_RemovedDeclarations = null;
		}
		#region Event Handlers
        /// <summary>
        /// Clears the per-run collections on every check; they are rebuilt only when the
        /// refactoring is applied.
        /// </summary>
        private void rpMakeStatic_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
        }

		private void rpMakeStatic_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// The member is derived again from the element; the selection rules in GetAvailability
			// are not rechecked here.
			Member member = GetActiveMember(ea.Element);
			ApplyRefactoring(ea.TextDocument, member);
		}
		#endregion
	}
}
