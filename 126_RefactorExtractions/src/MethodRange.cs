/*
 * Collects facts about a selected code range inside one member, Target, for the extract-method
 * refactoring. DetectItems fills these lists in a fixed order: local declarations, then the
 * references to those locals, then flow breaks and return statements, and optionally references to
 * fields and methods of the enclosing type. Every collected item is converted to a range measured
 * against Target's start point. It also records the namespaces of the types it meets.
 * TakeElementsFrom moves the items that fall inside this range out of another MethodRange, and the
 * query methods read the filled collections.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Collections;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;

namespace Refactor_Extractions
{
    public partial class MethodRange : CodeRange
    {
        private LanguageElement _Target;
        /// <summary>
        /// Maps each BaseVariable to a LanguageElementCollection of its references. An entry is
        /// added only the first time a variable is seen and is never replaced or cleared, so later
        /// DetectItems calls keep the first reference set.
        /// </summary>
        private Hashtable _LocalsHash;
        private CodeRangeCollection _LocalDeclarations;
		private CodeRangeCollection _LocalReferences;
        private CodeRangeCollection _FieldReferences;
        private CodeRangeCollection _QualifiedReferences;
        /// <summary>
        /// Holds flow breaks other than returns; returns go to _ReturnStatements, so the two lists
        /// never share an item.
        /// </summary>
        private CodeRangeCollection _FlowBreaks;
		private CodeRangeCollection _ReturnStatements;
		/// <summary>
		/// Holds distinct namespace full names, checked with Contains before each add. It is never
		/// cleared, so names gathered by repeated DetectItems calls accumulate.
		/// </summary>
		private ArrayList _UsedNamespaces;

		/// <summary>
		/// The range's name is copied from the target element, and every collection starts empty
		/// until DetectItems runs.
		/// </summary>
		public MethodRange(LanguageElement target, SmartTextBuffer buffer, SourceRange range)
			: base(buffer, range)
		{
			_Target = target;
			_LocalsHash = new Hashtable();
			this._Name = _Target.Name;
			_LocalDeclarations = new CodeRangeCollection();
			_LocalReferences = new CodeRangeCollection();
			_FieldReferences = new CodeRangeCollection();
			_QualifiedReferences = new CodeRangeCollection();
			_FlowBreaks = new CodeRangeCollection();
			_ReturnStatements = new CodeRangeCollection();
			_UsedNamespaces = new ArrayList();
		}

        #region Private Methods

		/// <summary>
		/// Returns null when there is no buffer or target, or when the element is not a
		/// BaseVariable.
		/// </summary>
		private LocalDeclaration ToDeclaration(LanguageElement element)
		{
			if (Buffer == null || Target == null)
				return null;
			if (!(element is BaseVariable))
				return null;
			BaseVariable variable = (BaseVariable)element;
			// Implicit variables are wrapped without any buffer ranges, so they get no
			// NameReference or InitReference.
			if (variable.IsImplicit)
				return new LocalDeclaration(variable);
			// The element range, name range and initializer range are all expressed against
			// Target's start, the same base that HasCodeAfter uses with RestoreToDocument to map
			// back to document positions.
			SourceRange range = element.Range.ExtractFromDocument(Target.Range.Start);
			SourceRange nameRange = ((DocumentElement)element).NameRange.ExtractFromDocument(Target.Range.Start);
			LocalDeclaration decl = new LocalDeclaration(Buffer, range, element);
			decl.NameReference = Buffer.CreateReference(nameRange);
			// An uninitialized declaration returns here, before the initializer reference and
			// OriginalRange are set.
			if (!decl.IsInitialized)
				return decl;
			InitializedVariable initVariable = element as InitializedVariable;
			if ((initVariable != null) && (initVariable.Expression != null))
			{
				SourceRange initRange = initVariable.Expression.Range.ExtractFromDocument(Target.Range.Start);
				decl.InitReference = Buffer.CreateReference(initRange);
			}
			decl.OriginalRange = element.Range;
			return decl;
		}

		/// <summary>
		/// Works for any element. IsModified is read only from ElementReferenceExpression and stays
		/// false for other element kinds. OriginalRange keeps the document range next to the
		/// Target-relative one.
		/// </summary>
		private LocalReference ToReference(LanguageElement element)
		{
			bool isModified = false;
			if (element is ElementReferenceExpression)
				isModified = (element as ElementReferenceExpression).IsModified;
			SourceRange range = element.Range.ExtractFromDocument(Target.Range.Start);
			LocalReference reference = new LocalReference(Buffer, range, element.Name);
			reference.Element = element;
			reference.IsModified = isModified;
			reference.OriginalRange = element.Range;
			return reference;
		}

		private FlowBreak ToFlowBreak(LanguageElement element)
		{
			// Builds the range from explicit start and end line and offset values and uses
			// Target's start line and offset as the base, so the result is relative to Target like
			// the other items.
			SourceRange range = new SourceRange(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset);
			range = range.ExtractFromDocument(new SourcePoint(Target.StartLine, Target.StartOffset));
			return new FlowBreak(Buffer, range, element);
		}

		/// <summary>
		/// Follows the element to its declaration, resolves that declaration's type, and records
		/// the type's parent namespace. It returns quietly when any step yields null.
		/// </summary>
		private void AddUsedNamespace(LanguageElement element)
		{
			if (element == null)
				return;
			LanguageElement declarator = null;
			IElement declaration = element.GetDeclaration();
			if (declaration != null)
				declarator = declaration.ToLanguageElement();
			if (declarator == null)
				return;
			ITypeElement iType = ParserServices.SourceTreeResolver.ResolveElementType(declarator) as ITypeElement;
			if ((iType == null) || (iType.ParentNamespace == null))
				return;
			if (!_UsedNamespaces.Contains(iType.ParentNamespace.FullName))
				_UsedNamespaces.Add(iType.ParentNamespace.FullName);
		}

		/// <summary>
		/// Rebuilds _LocalDeclarations from every local declaration found in Target. Elements that
		/// are null or not BaseVariable are dropped.
		/// </summary>
		private void FillLocalDeclarations(bool checkNamespaces)
		{
			_LocalDeclarations.Clear();
			ArrayList declarations = SolriNex.Refactoring.CollectLocalDeclarations(Target);
			for (int i = 0; i < declarations.Count; i++)
			{
				LanguageElement element = (LanguageElement)declarations[i];
				if (element != null)
				{
					LocalDeclaration decl = ToDeclaration(element);
					if (decl != null)
					{
						_LocalDeclarations.Add(decl);
						if (checkNamespaces)
							AddUsedNamespace(element);
					}
				}
			}
		}

		/// <summary>
		/// Links one declaration to its references. References are taken only when a name matching
		/// the variable was seen inside the selection. Otherwise the variable still gets an empty
		/// entry in _LocalsHash and no LocalReference is created.
		/// </summary>
		private void FillLocalReferences(Hashtable usedLocalsHash, LocalDeclaration declaration, bool checkNamespaces)
		{
			if (declaration == null)
				return;
			BaseVariable variable = declaration.Element as BaseVariable;
			if (variable == null)
				return;
			bool isUsed = usedLocalsHash.ContainsKey(variable.Name);
			ArrayList variableReferences = isUsed ? variable.References : null;
			// The variable object itself is the key, so two variables with the same name keep
			// separate entries.
			if (!_LocalsHash.ContainsKey(variable))
			{
				LanguageElementCollection references = new LanguageElementCollection();
				if (variableReferences != null)
					references.AddRange(variableReferences);
				_LocalsHash.Add(variable, references);
			}
			if (variableReferences != null)
			{
				for (int i = 0; i < variableReferences.Count; i++)
				{
					LanguageElement element = (LanguageElement)variableReferences[i];
					LocalReference reference = ToReference(element);
					// Each reference is added both to its declaration's own list and to the flat
					// _LocalReferences list.
					reference.Declaration = declaration;
					declaration.LocalReferences.Add(reference);
					_LocalReferences.Add(reference);
					if (checkNamespaces)
						AddUsedNamespace(declaration.Element);
				}
			}
		}

		/// <summary>
		/// Gathers names that LocalNameFilter accepts within range, keyed by name. Case sensitivity
		/// follows Target's language. When a name repeats, the first element found is kept.
		/// </summary>
		private Hashtable GetPossibleUsedLocalsHash(LanguageElement target, SourceRange range)
		{
			bool caseSensitive = SolriNex.Language.IsLanguageCaseSensitive(target);
			Hashtable hashTable = HashtableUtils.CreateHashtable(caseSensitive);
			LocalNameFilter filter = new LocalNameFilter(range);
			ElementEnumerable enumeration = new ElementEnumerable(target, filter, true);
			foreach (LanguageElement element in enumeration)
			{
				if (!hashTable.ContainsKey(element.Name))
					hashTable.Add(element.Name, element);
			}
			return hashTable;
		}

		private LanguageElement GetDeclaration(LanguageElement element)
		{
			if (element == null)
				return null;
			IElement declaration = element.GetDeclaration();
			if (declaration == null)
				return null;
			return declaration.ToLanguageElement();
		}

		/// <summary>
		/// descends is set to true when target is the member's declaring type or derives from it.
		/// It stays false when null is returned.
		/// </summary>
		private TypeDeclaration GetParentType(LanguageElement element, TypeDeclaration target, out bool descends)
		{
			descends = false;
			if (element == null || target == null)
				return null;
			TypeDeclaration parent = element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parent == null)
				return null;
			descends = target.DescendsFrom(parent.FullName) || (target.FullName == parent.FullName);
			return parent;
		}

		/// <summary>
		/// Returns true only when the element has a qualifier, the qualifier is not base or this
		/// and contains neither, and the qualifier's declaration lies wholly inside range. For
		/// example, a.Count where a is declared inside the selection is treated as local, not as a
		/// member access.
		/// </summary>
		private bool IsQualifierInRange(LanguageElement element, SourceRange range)
		{
			if (element == null || range.IsEmpty)
				return false;
			if (!(element is IHasQualifier))
				return false;
			LanguageElement qualifier = ((IHasQualifier)element).Qualifier;
			if (qualifier == null)
				return false;
			if ((qualifier is BaseReferenceExpression) ||
				(qualifier is ThisReferenceExpression) ||
				(qualifier.FindChildByElementType(LanguageElementType.BaseReferenceExpression, true) != null) ||
				(qualifier.FindChildByElementType(LanguageElementType.ThisReferenceExpression, true) != null))
				return false;
			IElement iDeclaration = qualifier.GetDeclaration();
			if (iDeclaration == null)
				return false;
			LanguageElement declaration = iDeclaration.ToLanguageElement();
			if (declaration == null)
				return false;
			return range.Contains(declaration.Range);
		}

		/// <summary>
		/// Qualifiers that are base or this are treated the same as having no qualifier.
		/// </summary>
		private bool HasQualifier(LanguageElement element)
		{
			if (element == null || !(element is IHasQualifier))
				return false;
			Expression qualifier = ((IHasQualifier)element).Qualifier;
			if ((qualifier == null) ||
				(qualifier is BaseReferenceExpression) ||
				(qualifier is ThisReferenceExpression))
				return false;
			return true;
		}

		/// <summary>
		/// Sorts references to members of the enclosing type that lie wholly inside range. Only
		/// fields, properties and methods are considered, and local variables are excluded.
		/// </summary>
		private void FillFieldReferences(SourceRange range)
		{
			TypeDeclaration parent = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parent == null)
				return;
			string parentTypeName = parent.FullName;
			ElementEnumerable enumeration = new ElementEnumerable(_Target, true);
			foreach (LanguageElement element in enumeration)
			{
				if (element == null)
					continue;
				// Elements that are not wholly inside the selection are skipped.
				if (!range.Contains(element.Range))
					continue;
				// Members reached through a qualifier that is declared inside the selection stay
				// with that local and are not collected.
				if (IsQualifierInRange(element, range))
					continue;
				Member member = GetDeclaration(element) as Member;
				if (member == null)
					continue;
				if (!(member is BaseVariable || member is Property || member is Method))
					continue;
				if ((member is BaseVariable) && !((BaseVariable)member).IsField)
					continue;
				LocalReference reference = ToReference(element);
				reference.Declaration = ToDeclaration(member);
				// Properties, and later methods, are not BaseVariable, so ToDeclaration gives null
				// for them and a plain LocalDeclaration wraps the member instead.
				if ((reference.Declaration == null) && (member is Property))
					reference.Declaration = new LocalDeclaration(member);
				bool descends;
				reference.DeclarationParentType = GetParentType(member, parent, out descends);
				if (reference.DeclarationParentType == null)
					continue;
				// A member that Target's type declares or inherits and that is not protected or
				// private gets a qualifier. Private and protected members, and members of
				// unrelated types, go to _FieldReferences instead.
				if (descends && (member.Visibility != MemberVisibility.Protected) && (member.Visibility != MemberVisibility.Private))
				{
					reference.DeclarationParentType = parent;
					if ((reference.Declaration == null) && (member is Method))
						reference.Declaration = new LocalDeclaration(member);
					if (!HasQualifier(element))
					{
						// A static member has its text rewritten in place to qualifier plus name.
						// An instance member keeps its text and is queued in _QualifiedReferences.
						reference.QualifierName = GetQualifiedName(parentTypeName, !member.IsStatic);
						if (member.IsStatic)
							reference.Text = reference.QualifierName + reference.Name;
						else
							_QualifiedReferences.Add(reference);
					}
				}
				else
					_FieldReferences.Add(reference);
				AddUsedNamespace(element);
			}
		}

		/// <summary>
		/// Returns true when declaration's type is targetType itself or one of its base types.
		/// </summary>
		private bool IsValidLocation(TypeDeclaration targetType, BaseVariable declaration)
		{
			if (targetType == null || declaration == null)
				return false;
			TypeDeclaration parent = declaration.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parent == null)
				return false;
			if ((targetType.FullName == parent.FullName) || targetType.DescendsFrom(parent.FullName))
				return true;
			return false;
		}

		/// <summary>
		/// Produces qualifier text by generating a member reference with an empty member name and
		/// the given qualifier. The C++ language uses a pointer member reference, so its separator
		/// can differ.
		/// </summary>
		private string GetQualifiedName(string typeName, bool formatName)
		{
			string name = typeName;
			if (formatName)
			{
				// For instance members the type name is turned into a parameter-style name and
				// made unique, so the extracted method can take the object as an argument. Static
				// members keep the plain type name.
				name = ExtractMethodRefactoring.FormatParamName(typeName);
				name = ExtractMethodRefactoring.MakeUniqueName(name);
			}
			if (SolriNex.Language.IsCPlusPlus)
			{
				PointerMethodReference methodReference = new PointerMethodReference(null, string.Empty, SourceRange.Empty);
				methodReference.Qualifier = new ElementReferenceExpression(name);
				return SolriNex.Language.GenerateElement(methodReference);
			}
			else
			{				MethodReferenceExpression methodReference = new MethodReferenceExpression(string.Empty, SourceRange.Empty);
				methodReference.Qualifier = new ElementReferenceExpression(name);
				return SolriNex.Language.GenerateElement(methodReference);
			}
		}

		/// <summary>
		/// Collects calls to methods declared in the enclosing type or its base types that lie
		/// inside range. Unqualified calls get a qualifier, and the declaring type is set to
		/// Target's type.
		/// </summary>
		private void FillMethodCallReferences(SourceRange range)
		{
			TypeDeclaration parent = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parent == null)
				return;
			ElementEnumerable enumeration = new ElementEnumerable(_Target, LanguageElementType.MethodReferenceExpression, true);
			foreach (MethodReferenceExpression element in enumeration)
			{
				if (!range.Contains(element.Range))
					continue;
				if (IsQualifierInRange(element, range))
					continue;
				Method method = GetDeclaration(element) as Method;
				if (method == null)
					continue;
				LocalReference reference = ToReference(element);
				bool descends;
				reference.DeclarationParentType = GetParentType(method, parent, out descends);
				if (reference.DeclarationParentType == null)
					continue;
				if ((reference.DeclarationParentType.FullName != parent.FullName) && !descends)
					continue;
				if ((method.Visibility == MemberVisibility.Public) || descends)
				{
					reference.Declaration = new LocalDeclaration(method);

					if (descends && !HasQualifier(element))
					{
						reference.QualifierName = GetQualifiedName(parent.Name, !method.IsStatic);
						reference.DeclarationParentType = parent;
					}
					_QualifiedReferences.Add(reference);
					// The namespace is taken from the declaring type element and not from the
					// call.
					AddUsedNamespace(reference.DeclarationParentType);
				}
			}
			AddThisReferences(range, parent);
		}

		/// <summary>
		/// Matches every collected declaration against the names seen inside range. Resolution is
		/// bracketed by BeginResolve and EndResolve, and the finally block ensures EndResolve runs
		/// even when matching throws.
		/// </summary>
		private void FillLocalReferences(SourceRange range, bool checkNamespace)
		{
			Hashtable pLocalsHash = GetPossibleUsedLocalsHash(_Target, range);
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			resolver.BeginResolve();
			try
			{
				_LocalReferences.Clear();
				for (int i = 0; i < _LocalDeclarations.Count; i++)
					FillLocalReferences(pLocalsHash, _LocalDeclarations[i] as LocalDeclaration, checkNamespace);
			}
			finally
			{
				resolver.EndResolve();
			}
		}

		/// <summary>
		/// Splits Target's flow breaks into returns and other breaks. Breaks inside an anonymous
		/// method or lambda that lies in the selection are left out, because they jump only out of
		/// that nested body.
		/// </summary>
		private void FillFlowBreaks()
		{
			_FlowBreaks.Clear();
			_ReturnStatements.Clear();
			ArrayList breaks = SourceUtils.GetFlowBreaks(Target);
			for (int i = 0; i < breaks.Count; i++)
			{
				LanguageElement element = (LanguageElement)breaks[i];
				if (element != null)
				{
					FlowBreak breakItem = ToFlowBreak(element);
					if (!IsInsideSelectedAnonymousMethodOrLambda(Target, element))
					{
						if (SourceUtils.IsReturnFlowBreak(element))
							_ReturnStatements.Add(breakItem);
						else
							_FlowBreaks.Add(breakItem);
					}
				}
			}
		}

		/// <summary>
		/// Moves each item of elements that lies inside this range into destination. The loop walks
		/// backwards so that removing an item does not shift the indexes still to be visited.
		/// </summary>
		private void TakeElements(CodeRangeCollection destination, CodeRangeCollection elements)
		{
			if (elements == null || destination == null)
				return;
			for (int i = elements.Count - 1; i >= 0; i--)
			{
				CodeRange element = elements[i];
				if (this.Contains(element.Range))
				{
					destination.Add(element);
					elements.Remove(element);
				}
			}
		}

		#endregion //Private Methods

		#region Public Methods

        public void DetectItems(SourceRange range)
        {
            DetectItems(range, true);
        }

        public void DetectItems(SourceRange range, bool checkNamespaces)
        {
            DetectItems(range, checkNamespaces, false);
        }

        /// <summary>
        /// Order matters here. Local references are matched against _LocalDeclarations, so
        /// declarations must be filled first. Field and qualified references are cleared up front
        /// because their fill methods only append.
        /// </summary>
        public void DetectItems(SourceRange range, bool checkNamespaces, bool withFieldsAndMethods)
        {
            _FieldReferences.Clear();
            _QualifiedReferences.Clear();
            FillLocalDeclarations(checkNamespaces);
            FillLocalReferences(range, checkNamespaces);
            FillFlowBreaks();
            if (withFieldsAndMethods)
            {
                FillFieldReferences(range);
                FillMethodCallReferences(range);
            }
        }

        /// <summary>
        /// Transfers from the given MethodRange every item of each kind that this range contains.
        /// Those items are removed from the source collections.
        /// </summary>
        public void TakeElementsFrom(MethodRange range)
        {
            TakeElements(LocalDeclarations, range.LocalDeclarations);
            TakeElements(LocalReferences, range.LocalReferences);
            TakeElements(FlowBreaks, range.FlowBreaks);
			TakeElements(ReturnStatements, range.ReturnStatements);
            TakeElements(FieldReferences, range.FieldReferences);
            TakeElements(QualifiedReferences, range.QualifiedReferences);
        }

		/// <summary>
		/// Determines if there is code after the range.
		/// </summary>
		public bool HasCodeAfter(CodeRange range)
		{
			// With no range, any node inside Target counts as code after.
			if (range == null)
				return _Target.NodeCount > 0;
			
			SourcePoint docStart = this._Target.Range.Start;
			// The range is stored relative to Target, so its ends are mapped back to document
			// positions before the tree is queried.
			SourcePoint sLocStart = range.Start.RestoreToDocument(docStart);
			SourcePoint sLocEnd = (range.End).RestoreToDocument(docStart);
			SourceRange sRange = new SourceRange(sLocStart, sLocEnd);
			LanguageElement[] nodes = SourceModelUtils.GetNodesAffectedByRange(this._Target, sRange);
			// Only root nodes inside the range are kept. The last one decides the result: there is
			// code after when some statement would execute next after it.
			nodes = SourceModelUtils.GetRootNodesInsideRange(nodes, sRange);
			int nodesLen = nodes.Length;
			if (nodesLen == 0)
				return false;
			LanguageElement lastNode = nodes[nodesLen - 1];
			LanguageElement nextNode = SolriNex.Source.GetNextStatementToExecute(lastNode);
			return (nextNode != null);
		}

        /// <summary>
        /// References are looked up by the declaration's name in the flat reference list.
        /// </summary>
        public CodeRangeCollection FindLocalReferences(LocalDeclaration declaration)
        {
            return LocalReferences.FindRange(declaration.Name);
        }

		/// <summary>
		/// Returns only the references to this declaration that write to the variable. Empty when
		/// none do.
		/// </summary>
		public CodeRangeCollection FindModifiedReferences(LocalDeclaration declaration)
        {
			CodeRangeCollection modified = new CodeRangeCollection();
            CodeRangeCollection references = FindLocalReferences(declaration);
            for (int i = 0; i < references.Count; i++)
            {
				LocalReference reference = references[i] as LocalReference;
				if (reference != null && reference.IsModified)
					modified.Add(references[i]);
            }
			return modified;
		}

		public CodeRangeCollection FindAllModifiedReferences()
		{
			CodeRangeCollection modified = new CodeRangeCollection();
			for (int i = 0; i < LocalReferences.Count; i++)
			{
				LocalReference reference = LocalReferences[i] as LocalReference;
				if (reference != null && reference.IsModified)
					modified.Add(LocalReferences[i]);
			}
			return modified;
		}

		/// <summary>
		/// Returns the declaration just before d in LocalDeclarations, or null when d is first.
		/// </summary>
		public LocalDeclaration GetRightDeclaration(LocalDeclaration d)
		{
			LocalDeclaration rightDecl = null;
			int index = LocalDeclarations.IndexOf(d);
			if (index > 0)
				rightDecl = ((LocalDeclaration)LocalDeclarations[index - 1]);
			return rightDecl;
		}

		/// <summary>
		/// Returns the declaration just after d in LocalDeclarations, or null when d is last.
		/// </summary>
		public LocalDeclaration GetLeftDeclaration(LocalDeclaration d)
		{
			LocalDeclaration leftDecl = null;
			int index = LocalDeclarations.IndexOf(d);
			if (index < LocalDeclarations.Count - 1)
				leftDecl = ((LocalDeclaration)LocalDeclarations[index + 1]);
			return leftDecl;
		}

		public LanguageElementCollection GetVariableDeclarations()
		{
			if (_LocalDeclarations == null)
				return null;
			// Collects declarations fresh from Target rather than reading _LocalDeclarations. It
			// keeps non-null elements, including ones that are not BaseVariable.
			ArrayList declarations = SolriNex.Refactoring.CollectLocalDeclarations(_Target);
			LanguageElementCollection declarationCollection = new LanguageElementCollection();
			foreach (LanguageElement declaration in declarations)
			{
				if (declaration != null)
					declarationCollection.Add(declaration);
			}
			return declarationCollection;
		}
		
		/// <summary>
		/// Returns the live _LocalsHash, not a copy, so callers see and can change the stored
		/// reference lists.
		/// </summary>
		public Hashtable GetReferencesHash()
		{
			return _LocalsHash;
		}

        #endregion //Public Methods

        #region Properties

        public LanguageElement Target
        {
            get { return _Target; }
        }

		public bool IsEnclosedInLoop
		{
			get { return SourceUtils.IsEnclosedInLoop(_Target); }
		}

		public bool HasReturnStatemens
		{
			get { return ReturnStatements.Count > 0; }
		}

		public CodeRangeCollection ReturnStatements
		{
			get { return _ReturnStatements; }
		}

        public CodeRangeCollection LocalDeclarations
        {
            get { return _LocalDeclarations; }
        }

        public CodeRangeCollection LocalReferences
        {
            get { return _LocalReferences; }
        }

        public CodeRangeCollection FieldReferences
        {
            get { return _FieldReferences; }
        }

        public CodeRangeCollection QualifiedReferences
        {
            get { return _QualifiedReferences; }
        }

        public CodeRangeCollection FlowBreaks
        {
            get { return _FlowBreaks; }
        }

		/// <summary>
		/// ToArray builds a new string array on each read, so callers cannot alter the stored list
		/// through it.
		/// </summary>
		public string[] UsedNamespaces
		{
			get { return (string[])_UsedNamespaces.ToArray(typeof(string)); }
		}

        #endregion //Properties
    }
}
