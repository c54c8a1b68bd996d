/*
 * Answers questions about code elements in the active document and in projects: which element lies
 * at the caret or at a given position, what its parents, siblings, members, parameters, attributes
 * and type are, and which elements fall inside a source range. Position lookups start from the
 * active file's top-level CodeElements and descend level by level. At each level they keep the
 * smallest element that contains the point, and SizeOf and the two SmallestElement overloads
 * decide between candidates. Kind-specific lookups such as GetMethod or GetClass take that
 * smallest element and climb through GetParent until the requested kind is reached. The class has
 * no fields, so every call reads the caret, the active project item or the project list afresh.
 */
namespace DevExpress.SolriNex.Core
{
	using System.Collections;
	using DevExpress.SolriNex.StructuralParser;

	public sealed class CodeModelServices : Service, ICodeModelService
	{
		/// <summary>
		/// The internal constructor means instances can only be created inside this assembly;
		/// callers reach the service through ICodeModelService.
		/// </summary>
		internal CodeModelServices()
		{
		}

		/// <summary>
		/// Hands this instance to ParserServices so the parser can query the code model once the
		/// service is up.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterCodeModelService(this);
		}

		/// <summary>
		/// Undoes the registration done in InitializeService, so the parser stops calling into a
		/// finalized service.
		/// </summary>
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterCodeModelService();
		}

		protected internal override string Name
		{
			get { return "CodeModel"; }
		}

		/// <summary>
		/// Builds the element's whole extent, including the parts vsCMPartWhole covers, as a
		/// SourceRange of line and LineCharOffset pairs. A null element yields SourceRange.Empty.
		/// </summary>
		private SourceRange GetElementRange(EnvDTE.CodeElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			EnvDTE.TextPoint startpoint = element.GetStartPoint(EnvDTE.vsCMPart.vsCMPartWhole);
			EnvDTE.TextPoint endpoint = element.GetEndPoint(EnvDTE.vsCMPart.vsCMPartWhole);
			return new SourceRange(startpoint.Line, startpoint.LineCharOffset, endpoint.Line, endpoint.LineCharOffset);
		}

		/// <summary>
		/// Tells whether the whole element lies inside the range. An empty range never contains
		/// anything, so recursion over it adds nothing.
		/// </summary>
		private bool RangeContainsElement(EnvDTE.CodeElement element, SourceRange range)
		{
			if (element == null || range == SourceRange.Empty)
				return false;
			SourceRange elementRange = GetElementRange(element);
			return range.Contains(elementRange);
		}

		/// <summary>
		/// The reverse test: whether the element encloses the range. GetCodeElementsInRange uses it
		/// to decide whether to descend into an element that is not itself fully inside.
		/// </summary>
		private bool ElementContainsRange(EnvDTE.CodeElement element, SourceRange range)
		{
			if (element == null || range == SourceRange.Empty)
				return false;
			return GetElementRange(element).Contains(range);
		}

		/// <summary>
		/// Recursive worker for the public overload. An element fully inside the range is added
		/// without visiting its children. An element that encloses the range is searched through
		/// its members. An element that only partly overlaps the range is skipped. For example,
		/// with a range covering two methods of a class, the class encloses the range, so its
		/// members are searched and both methods are added.
		/// </summary>
		private void GetCodeElementsInRange(ArrayList result, EnvDTE.CodeElements elements, SourceRange range)
		{
			if (elements == null)
				return;
			int count = elements.Count;
			// CodeElements is indexed from 1 to Count, hence the loop bounds.
			for (int i = 1; i <= count; i++)
			{
				EnvDTE.CodeElement element = elements.Item(i);
				if (RangeContainsElement(element, range))
					result.Add(element);
				else
					if (ElementContainsRange(element, range))
						GetCodeElementsInRange(result, GetMembers(element), range);
			}
		}

		/// <summary>
		/// Resolves a name outward from an element, much like scope lookup. First it checks the
		/// element's own name, then the members of its parent (its siblings), then it repeats from
		/// the parent. For example, with the caret in method Foo of class C and the name "x", Foo
		/// is checked, then C's members, where a field x would be found. Parameters are not
		/// searched, because GetMembers returns null for functions.
		/// </summary>
		private EnvDTE.CodeElement FindCodeElement(EnvDTE.CodeElement aCodeElement, string aIdentifierName) 
		{
			EnvDTE.CodeElement foundCodeElement = null;
			if (aCodeElement == null)
				return foundCodeElement;
			if (aCodeElement.Name == aIdentifierName)
				return aCodeElement;
			EnvDTE.CodeElement parentCodeElement = GetParent(aCodeElement);
			if (parentCodeElement == null)
				return foundCodeElement;
			foundCodeElement = FindChildMember(parentCodeElement, aIdentifierName);
			if (foundCodeElement != null)
				return foundCodeElement;
			// Stops the recursion if an element reports itself as its own parent, which would
			// otherwise loop forever.
			if (parentCodeElement == aCodeElement)
				return foundCodeElement;
			return FindCodeElement(parentCodeElement, aIdentifierName);
		}

		/// <summary>
		/// Measures an element by its absolute character span. Null is treated as int.MaxValue, so
		/// any real element is considered smaller than no element.
		/// </summary>
		private int SizeOf(EnvDTE.CodeElement aElement) 
		{
			if (aElement == null) 
				return int.MaxValue;
			else
				return aElement.EndPoint.AbsoluteCharOffset - aElement.StartPoint.AbsoluteCharOffset;
		}

		/// <summary>
		/// Returns the second element unless the first is strictly smaller, so ties go to
		/// aElement2. With a null first argument and a 120-character second one, MaxValue &lt; 120
		/// is false and the second is returned. With both null, null is returned.
		/// </summary>
		private EnvDTE.CodeElement SmallestElement(EnvDTE.CodeElement aElement1, EnvDTE.CodeElement aElement2)
		{
			if (SizeOf(aElement1) < SizeOf(aElement2))
				return aElement1;
			else
				return aElement2;
		}

		/// <summary>
		/// Variant that tracks the best size across calls. aElement2 replaces aElement1 only when
		/// it is strictly smaller than aSmallestSize, and then the running size is updated. A null
		/// aElement2 has size int.MaxValue and so never wins.
		/// </summary>
		private EnvDTE.CodeElement SmallestElement(EnvDTE.CodeElement aElement1, EnvDTE.CodeElement aElement2, ref int aSmallestSize)
		{
			int size2 = SizeOf(aElement2);
			if (size2 < aSmallestSize) {
				aSmallestSize = size2;
				return aElement2;
			}
			else
				return aElement1;
		}

		/// <summary>
		/// Selects the element's text in the editor, from its end point back to its start point.
		/// </summary>
		public void SelectElement(EnvDTE.CodeElement aElement) 
		{
			if (aElement == null) return;
			SolriNex.Selection.SelectRange(aElement.EndPoint, aElement.StartPoint);
		}

		/// <summary>
		/// Linear, case-sensitive search of the element's direct members. It returns null when
		/// nothing matches or when the element's kind has no member collection in GetMembers.
		/// </summary>
		public EnvDTE.CodeElement FindChildMember(EnvDTE.CodeElement aParentElement, string aIdentifierName) 
		{
			EnvDTE.CodeElements elements = GetMembers(aParentElement);
			if (elements != null) 
			{	
				foreach (EnvDTE.CodeElement element in elements) 
				{
					if (element.Name == aIdentifierName) 
						return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Looks the name up outward from the element under the caret; see FindCodeElement for the
		/// search order.
		/// </summary>
		public EnvDTE.CodeElement GetCodeElement(string aIdentifierName) 
		{
			EnvDTE.CodeElement codeElement = GetElementAtCursor();
			return FindCodeElement(codeElement, aIdentifierName);
		}

		/// <summary>
		/// Uses the function enclosing the caret and returns its type text. The result is an empty
		/// string when the caret is not inside a function or the function has no type.
		/// </summary>
		public string GetReturnType() 
		{
			string returnType = "";			
			EnvDTE.CodeTypeRef type = GetTypeOf(GetMethod());
			if (type != null)
				returnType = type.AsString;
			return returnType;
		}

		public string GetSimpleTypeNameFromIdentifier(string aIdentifierName)
		{
			return GetSimpleTypeName(GetFullTypeNameFromIdentifier(aIdentifierName));
		}

		/// <summary>
		/// Lets the language service simplify the name first. If the service returns the name
		/// unchanged, everything up to and including the last dot is stripped instead. For example,
		/// "System.Collections.ArrayList" becomes "ArrayList", and a name without a dot is returned
		/// as is.
		/// </summary>
		public string GetSimpleTypeName(string typeName)
		{
			string simpleName = string.Empty;
			simpleName = SolriNex.Language.GetSimpleTypeName(typeName);
			if (simpleName == typeName)
			{
				int index = typeName.LastIndexOf(".");
				if (index >= 0)
					typeName = typeName.Remove(0, index+1);
				simpleName = typeName;
			}
			return simpleName;
		}

		/// <summary>
		/// Returns an empty string rather than null when the identifier cannot be resolved or has
		/// no type.
		/// </summary>
		public string GetFullTypeNameFromIdentifier(string aIdentifierName) 
		{
			EnvDTE.CodeTypeRef typeRef = GetTypeOf(aIdentifierName);
			if (typeRef != null)
				return typeRef.AsFullName;
			else
				return string.Empty;
		}

		/// <summary>
		/// Resolves the identifier from the caret's scope first; only elements found that way can
		/// supply a type.
		/// </summary>
		public EnvDTE.CodeTypeRef GetTypeOf(string aIdentifierName) 
		{
			EnvDTE.CodeElement codeElement = GetCodeElement(aIdentifierName);
			if (codeElement != null)
				return GetTypeOf(codeElement);
			else
				return null;
		}

		/// <summary>
		/// Only properties, parameters, delegates, functions and variables carry a type here. Every
		/// other kind, and null, yields null.
		/// </summary>
		public EnvDTE.CodeTypeRef GetTypeOf(EnvDTE.CodeElement aCodeElement) 
		{
			EnvDTE.CodeTypeRef codeTypeRef = null;
			if (aCodeElement == null) 
				return codeTypeRef;
			switch (aCodeElement.Kind) 
			{
				case EnvDTE.vsCMElement.vsCMElementProperty :
				{
					EnvDTE.CodeProperty codeProperty = (EnvDTE.CodeProperty) aCodeElement;
					codeTypeRef = codeProperty.Type;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementParameter :
				{
					EnvDTE.CodeParameter codeParameter = (EnvDTE.CodeParameter) aCodeElement;
					codeTypeRef = codeParameter.Type;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementDelegate:
				{
					EnvDTE.CodeDelegate codeDelegate = (EnvDTE.CodeDelegate) aCodeElement;
					codeTypeRef = codeDelegate.Type;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementFunction :
				{
					EnvDTE.CodeFunction codeFunction = (EnvDTE.CodeFunction) aCodeElement;
					codeTypeRef = codeFunction.Type;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementVariable :
				{
					EnvDTE.CodeVariable codeVariable = (EnvDTE.CodeVariable) aCodeElement;
					codeTypeRef = codeVariable.Type;
					break;
				}
			}
			return codeTypeRef;
		}

		public int GetFirstLine(EnvDTE.CodeElement aElement)
		{
			if (aElement == null)
				return 0;
			int result = aElement.StartPoint.Line;
			EnvDTE.CodeElements attributes = GetAttributes(aElement);
			if (attributes != null)
				foreach (EnvDTE.CodeElement attribute in attributes)
					if (attribute.StartPoint.Line < result)
						result = attribute.StartPoint.Line;
			while (SolriNex.Documents.LineStartsWith(result-1, "///"))
				result--;
			return result;
		}

		/// <summary>
		/// Wraps an element in lines of text. Header lines go above GetFirstLine, so they land
		/// before attributes and doc comments. Footer lines go after the element's end. Every line
		/// is indented with the leading whitespace of the first line. With header {"#region X"},
		/// footer {"#endregion"} and a tab indent, "\t#region X\r\n" is inserted above and
		/// "\r\n\t#endregion" after the end. Both arrays must be non-null, because their Length is
		/// read.
		/// </summary>
		public void AddHeaderFooter(EnvDTE.CodeElement aElement, string[] aHeader, string[] aFooter, bool aSelect)
		{
			if (aElement == null)
				return;
			int line = GetFirstLine(aElement);
			string whitespace = SolriNex.Documents.GetLeadingWhiteSpace(line);
			// The end edit point is taken from the element before the header text changes the
			// buffer, and the footer lines are appended at it.
			EnvDTE.EditPoint endpoint = aElement.EndPoint.CreateEditPoint();
			// Save the selection state
			SelectionState ss = SelectionState.CreateFromActiveDocument();
			try
			{
				// Header insertion uses a separate edit point at column 1 of the first line. Each
				// inserted line ends with CRLF, so the next header line follows it in order.
				EnvDTE.EditPoint edit = ss.TextSelection.ActivePoint.CreateEditPoint();
				edit.MoveToLineAndOffset(line, 1);
				for (int i = 0; i < aHeader.Length; i++)
					edit.Insert(whitespace + aHeader[i] + "\r\n");
				for (int i = 0; i < aFooter.Length; i++)
					endpoint.Insert("\r\n" + whitespace + aFooter[i]);
			}
			finally
			{
				// Runs even if insertion throws. It either selects from the first line to the line
				// where the footer ended, or restores the caret and selection saved before
				// editing.
				if (aSelect)
					ss.TextSelection.Select(line, endpoint.Line);
				else
					ss.Restore();
			}
		}

		/// <summary>
		/// Null when no project item is active. The item's FileCodeModel itself may also be null,
		/// and callers check for that.
		/// </summary>
		public EnvDTE.FileCodeModel GetActiveFileCodeModel()
		{
			EnvDTE.ProjectItem projectItem = SolriNex.ProjectItems.Active;
			if (projectItem == null)
				return null;
			return projectItem.FileCodeModel;
		}

		public EnvDTE.CodeElements GetActiveCodeElements()
		{
			EnvDTE.FileCodeModel activeFileCodeModel = GetActiveFileCodeModel();
			if (activeFileCodeModel == null) 
				return null;
			return activeFileCodeModel.CodeElements;
		}

		public bool ElementContainsPosition(EnvDTE.CodeElement aElement, int aLine, int aColumn) 
		{
			try 
			{
				if ((aElement.StartPoint.Line <= aLine) && (aElement.EndPoint.Line >= aLine))
				{	
					if (((aElement.StartPoint.Line < aLine) || (aElement.StartPoint.DisplayColumn <= aColumn)) && ((aElement.EndPoint.Line > aLine) || (aElement.EndPoint.DisplayColumn >= aColumn)))
						return true;
				}
				return false;
			}
			catch 
			{
				return false;
			}
		}

		/// <summary>
		/// Uses the caret's line and view column, the same coordinates as GetElementAtCursor.
		/// </summary>
		public bool ElementContainsCursor(EnvDTE.CodeElement aElement)
		{
			return ElementContainsPosition(aElement, SolriNex.Caret.Line, SolriNex.Caret.ViewColumn);
		}

		public EnvDTE.CodeElement GetElementAtCursor(EnvDTE.CodeElements aCodeElements) 
		{
			return GetElementAt(aCodeElements, SolriNex.Caret.Line, SolriNex.Caret.ViewColumn);
		}

		public EnvDTE.CodeElement GetElementAtCursor() 
		{
			return GetElementAt(SolriNex.Caret.Line, SolriNex.Caret.ViewColumn);
		}

		public EnvDTE.CodeElement GetElementAt(int aLine, int aColumn) 
		{
			EnvDTE.CodeElements codeElements = GetActiveCodeElements();
			if (codeElements == null)
				return null;
			return GetElementAt(codeElements, aLine, aColumn);
		}

		/// <summary>
		/// Returns the innermost element containing the position. Among the elements at this level,
		/// the smallest one containing the point wins. Then the winner's members and its parameters
		/// are searched recursively, and a deeper hit replaces it only if it is strictly smaller.
		/// Returns null for a null or empty collection.
		/// </summary>
		public EnvDTE.CodeElement GetElementAt(EnvDTE.CodeElements aCodeElements, int aLine, int aColumn) 
		{
			EnvDTE.CodeElement foundElement = null;
			int smallestSize = int.MaxValue;
			if (aCodeElements == null)
				return foundElement;
			// Reading Count is wrapped, so an exception there is logged and treated as no match
			// instead of propagating.
			try 
			{
				if (aCodeElements.Count == 0)
					return null;
			}
			catch (System.Exception e)
			{
				DevExpress.SolriNex.Diagnostics.Core.Log.SendException(e);
				return null;
			}

			foreach (EnvDTE.CodeElement element in aCodeElements) 
			{
				if (ElementContainsPosition(element, aLine, aColumn)) 
				{
					int elementSize = SizeOf(element);
					if (elementSize < smallestSize)
					{
						foundElement = element;
						smallestSize = elementSize;
					}
				}
				else 
				if (element.Kind != EnvDTE.vsCMElement.vsCMElementAttribute)
				{
					// An element starting on or after the position's line may have attributes
					// above it that its own range does not cover. So its attributes are searched,
					// and a hit competes on size with the current best.
					if (element.StartPoint.Line >= aLine)
					{ 
						EnvDTE.CodeElements attributes = GetAttributes(element);
						if (attributes != null) 
						{
							EnvDTE.CodeElement attributeElement = GetElementAt(attributes, aLine, aColumn);
							foundElement = SmallestElement(foundElement, attributeElement, ref smallestSize);
						}
					}
				}
			}

			// smallestSize still holds the winner's size here, so a member or parameter must be
			// strictly smaller to replace the winner.
			if (foundElement != null)
			{
				EnvDTE.CodeElements members = GetMembers(foundElement);
				if (members != null)
				{
					EnvDTE.CodeElement memberElement = GetElementAt(members, aLine, aColumn);
					foundElement = SmallestElement(foundElement, memberElement, ref smallestSize);
				}
				EnvDTE.CodeElements alternateMembers = GetAlternateMembers(foundElement);
				if (alternateMembers != null)
				{
					EnvDTE.CodeElement memberElement = GetElementAt(alternateMembers, aLine, aColumn);
					foundElement = SmallestElement(foundElement, memberElement, ref smallestSize);
				}
			}
			return foundElement;
		}
		
		/// <summary>
		/// Finds the innermost element at the edit point. If that element is not of the requested
		/// kind, it climbs to the nearest ancestor of that kind. The element itself is returned
		/// when it already matches. Any exception is swallowed, and result keeps whatever it was
		/// last assigned.
		/// </summary>
		public EnvDTE.CodeElement GetElementAt(EnvDTE.EditPoint aEditPoint, EnvDTE.vsCMElement aKind) 
		{
			if (aEditPoint == null) 
				return null;
			EnvDTE.CodeElement result = null;
			try
			{
				result = GetElementAt(aEditPoint.Line, aEditPoint.LineCharOffset);
				if (result != null && result.Kind != aKind)
					result = GetParent(result, aKind);
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Both name helpers return an empty string rather than null when the caret is not inside
		/// the requested kind of element.
		/// </summary>
		public string GetClassNameAtCursor()
		{
			string returnvalue = "";
			EnvDTE.CodeElement elementAtCursor = GetClass();
			if (elementAtCursor != null) 
				returnvalue = elementAtCursor.Name;
			return returnvalue;
		}

		public string GetMethodNameAtCursor()
		{
			string returnvalue = "";
			EnvDTE.CodeElement elementAtCursor = GetMethod();
			if (elementAtCursor != null) 
				returnvalue = elementAtCursor.Name;
			return returnvalue;
		}

		/// <summary>
		/// Scans the element's owning collection by index and returns the entry just before it. The
		/// first entry, or an element not found in its collection, gives null.
		/// </summary>
		public EnvDTE.CodeElement GetPriorSibling(EnvDTE.CodeElement aCodeElement) 
		{
			if ((aCodeElement == null) || (aCodeElement.Collection == null)) 
				return null;
			EnvDTE.CodeElement previous = null;
			EnvDTE.CodeElement current = null;
			EnvDTE.CodeElements elements = aCodeElement.Collection;
			for (int i = 1; i <= elements.Count; i++) 
			{
				current = elements.Item(i);
				if (current == aCodeElement) 
					return previous; 
				else
					previous = current; 
			}
			return null;
		}

		/// <summary>
		/// Returns the entry after the element in its owning collection. The last entry, or an
		/// element not found in its collection, gives null.
		/// </summary>
		public EnvDTE.CodeElement GetNextSibling(EnvDTE.CodeElement aCodeElement) 
		{
			if ((aCodeElement == null) || (aCodeElement.Collection == null)) 
				return null;
			EnvDTE.CodeElement current = null;
			EnvDTE.CodeElements elements = aCodeElement.Collection;
			for (int i = 1; i <= elements.Count; i++) 
			{
				current = elements.Item(i);
				if (current == aCodeElement) 
				{
					if (i < elements.Count) 
						return elements.Item(i+1); 
					else
						return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts from the parent, so the element itself is never returned even when it is a type.
		/// Climbs until IsCodeType holds, or returns null when the top is reached.
		/// </summary>
		public EnvDTE.CodeElement GetParentType(EnvDTE.CodeElement aCodeElement) 
		{
			aCodeElement = GetParent(aCodeElement);
			while ((aCodeElement != null) && (!(aCodeElement.IsCodeType))) 
				aCodeElement = GetParent(aCodeElement);
			return aCodeElement;
		}

		/// <summary>
		/// The parent is whatever owns the element's collection, but only if that owner is itself a
		/// CodeElement. Otherwise, for instance at the top of the tree, the result is null.
		/// </summary>
		public EnvDTE.CodeElement GetParent(EnvDTE.CodeElement aCodeElement) 
		{
			if ((aCodeElement == null) || (aCodeElement.Collection == null) || (aCodeElement.Collection.Parent == null)) 
				return null;
			if (aCodeElement.Collection.Parent is EnvDTE.CodeElement)
				return (EnvDTE.CodeElement) aCodeElement.Collection.Parent;
			return null;
		}

		/// <summary>
		/// Like GetParentType, this skips the element itself and returns the nearest ancestor whose
		/// Kind equals aKind, or null.
		/// </summary>
		public EnvDTE.CodeElement GetParent(EnvDTE.CodeElement aCodeElement, EnvDTE.vsCMElement aKind) 
		{
			aCodeElement = GetParent(aCodeElement);
			while ((aCodeElement != null) && (aCodeElement.Kind != aKind)) 
				aCodeElement = GetParent(aCodeElement);
			return aCodeElement;
		}

		public EnvDTE.CodeElement GetParentMethod(EnvDTE.CodeElement aCodeElement) 
		{
			return GetParent(aCodeElement, EnvDTE.vsCMElement.vsCMElementFunction); 
		}

		public EnvDTE.CodeElement GetParentClass(EnvDTE.CodeElement aCodeElement) 
		{
			return GetParent(aCodeElement, EnvDTE.vsCMElement.vsCMElementClass);
		}

		public EnvDTE.CodeElement GetParentStruct(EnvDTE.CodeElement aCodeElement) 
		{
			return GetParent(aCodeElement, EnvDTE.vsCMElement.vsCMElementStruct);
		}

		public EnvDTE.CodeElement GetParentNamespace(EnvDTE.CodeElement aCodeElement) 
		{
			return GetParent(aCodeElement, EnvDTE.vsCMElement.vsCMElementNamespace);
		}

		/// <summary>
		/// Only namespaces, classes, structs, delegates, enums and interfaces expose a member
		/// collection here. Any other kind, such as a function, yields null, which stops the
		/// descent in GetElementAt, FindChildMember and GetCodeElementByFullName.
		/// </summary>
		public EnvDTE.CodeElements GetMembers(EnvDTE.CodeElement aCodeElement) 
		{
			EnvDTE.CodeElements codeElements = null;
			if (aCodeElement == null)
				return codeElements;
			switch (aCodeElement.Kind)
			{
				case EnvDTE.vsCMElement.vsCMElementNamespace :
				{
					EnvDTE.CodeNamespace codeNamespace = (EnvDTE.CodeNamespace) aCodeElement;
					codeElements = codeNamespace.Members;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementClass :
				{
					EnvDTE.CodeClass codeClass = (EnvDTE.CodeClass) aCodeElement;
					codeElements = codeClass.Members;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementStruct :
				{
					EnvDTE.CodeStruct codeStruct = (EnvDTE.CodeStruct) aCodeElement;
					codeElements = codeStruct.Members;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementDelegate :
				{
					EnvDTE.CodeDelegate codeDelegate = (EnvDTE.CodeDelegate) aCodeElement;
					codeElements = codeDelegate.Members;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementEnum :
				{
					EnvDTE.CodeEnum codeEnum = (EnvDTE.CodeEnum) aCodeElement;
					codeElements = codeEnum.Members;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementInterface :
				{
					EnvDTE.CodeInterface codeInterface = (EnvDTE.CodeInterface) aCodeElement;
					codeElements = codeInterface.Members;
					break;
				}
			}			
			return codeElements;
		}

		/// <summary>
		/// Returns parameters as a second child collection for functions and delegates, so position
		/// lookups can reach a parameter under the caret.
		/// </summary>
		public EnvDTE.CodeElements GetAlternateMembers(EnvDTE.CodeElement aCodeElement) 
		{
			EnvDTE.CodeElements codeElements = null;
			if (aCodeElement == null)
				return codeElements;
			switch (aCodeElement.Kind)
			{
				case EnvDTE.vsCMElement.vsCMElementFunction :
				{
					EnvDTE.CodeFunction codeFunction = (EnvDTE.CodeFunction) aCodeElement;
					codeElements = codeFunction.Parameters;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementDelegate :
				{
					EnvDTE.CodeDelegate codeDelegate = (EnvDTE.CodeDelegate) aCodeElement;
					codeElements = codeDelegate.Parameters;
					break;
				}
			}
			return codeElements;
		}

		/// <summary>
		/// Nine kinds expose attributes here; any other kind yields null.
		/// </summary>
		public EnvDTE.CodeElements GetAttributes(EnvDTE.CodeElement aCodeElement) 
		{
			EnvDTE.CodeElements codeElements = null;
			if (aCodeElement == null)
				return codeElements;
			switch (aCodeElement.Kind)
			{
				case EnvDTE.vsCMElement.vsCMElementClass:
				{
					EnvDTE.CodeClass codeClass = (EnvDTE.CodeClass) aCodeElement;
					codeElements = codeClass.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementDelegate :
				{
					EnvDTE.CodeDelegate codeDelegate = (EnvDTE.CodeDelegate) aCodeElement;
					codeElements = codeDelegate.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementEnum :
				{
					EnvDTE.CodeEnum codeEnum = (EnvDTE.CodeEnum) aCodeElement;
					codeElements = codeEnum.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementFunction :
				{
					EnvDTE.CodeFunction codeFunction = (EnvDTE.CodeFunction) aCodeElement;
					codeElements = codeFunction.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementInterface :
				{
					EnvDTE.CodeInterface codeInterface = (EnvDTE.CodeInterface) aCodeElement;
					codeElements = codeInterface.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementParameter :
				{
					EnvDTE.CodeParameter codeParameter = (EnvDTE.CodeParameter) aCodeElement;
					codeElements = codeParameter.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementProperty :
				{
					EnvDTE.CodeProperty codeProperty = (EnvDTE.CodeProperty) aCodeElement;
					codeElements = codeProperty.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementStruct:
				{
					EnvDTE.CodeStruct codeStruct = (EnvDTE.CodeStruct) aCodeElement;
					codeElements = codeStruct.Attributes;
					break;
				}
				case EnvDTE.vsCMElement.vsCMElementVariable :
				{
					EnvDTE.CodeVariable codeVariable = (EnvDTE.CodeVariable) aCodeElement;
					codeElements = codeVariable.Attributes;
					break;
				}
			}
			return codeElements;
		}

		/// <summary>
		/// Runs the kind-specific lookup once for each listed kind and keeps the smallest result.
		/// Because the two-argument SmallestElement lets later candidates win ties, an equally
		/// sized element of a kind further down the list replaces an earlier one. Kinds with no
		/// element at the point contribute null, which never wins.
		/// </summary>
		public EnvDTE.CodeElement GetElementAt(EnvDTE.EditPoint aEditPoint)
		{
			EnvDTE.CodeElement smallestFind = null;
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementAssignmentStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementAttribute));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementClass));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementDeclareDecl));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementDefineStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementDelegate));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementEnum));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementEvent));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementEventsDeclaration));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementFunction));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementFunctionInvokeStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementIDLCoClass));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementIDLImport));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementIDLImportLib));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementIDLLibrary));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementImplementsStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementImportStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementIncludeStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementInheritsStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementInterface));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementLocalDeclStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementMacro));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementMap));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementMapEntry));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementModule));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementNamespace));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementOptionStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementOther));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementParameter));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementProperty));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementPropertySetStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementStruct));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementTypeDef));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementUDTDecl));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementUnion));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementUsingStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementVariable));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementVBAttributeGroup));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementVBAttributeStmt));
			smallestFind = SmallestElement(smallestFind, GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementVCBase));
			return smallestFind;
		}

		/// <summary>
		/// Each caret-based getter creates a fresh edit point at the caret, so it reflects the
		/// caret at the moment of the call.
		/// </summary>
		private EnvDTE.EditPoint GetCaretActive()
		{
			return SolriNex.Caret.CreateCaretEditPoint();
		}

		public EnvDTE.CodeElement GetElement(EnvDTE.vsCMElement aElement)
		{
			return GetElementAt(GetCaretActive(), aElement);
		}

		public EnvDTE.CodeElement GetMethodAt(EnvDTE.EditPoint aEditPoint)
		{
			return GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementFunction);
		}

		public EnvDTE.CodeElement GetMethod()
		{
			return GetMethodAt(GetCaretActive());
		}

		public EnvDTE.CodeElement GetPropertyAt(EnvDTE.EditPoint aEditPoint)
		{
			return GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementProperty);
		}

		public EnvDTE.CodeElement GetProperty()
		{
			return GetPropertyAt(GetCaretActive());
		}

		public EnvDTE.CodeElement GetClassAt(EnvDTE.EditPoint aEditPoint)
		{
			return GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementClass);
		}

		public EnvDTE.CodeElement GetClass()
		{
			return GetClassAt(GetCaretActive());
		}


		public EnvDTE.CodeElement GetStructAt(EnvDTE.EditPoint aEditPoint)
		{
			return GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementStruct);
		}

		public EnvDTE.CodeElement GetStruct()
		{
			return GetStructAt(GetCaretActive());
		}

		public EnvDTE.CodeElement GetNamespaceAt(EnvDTE.EditPoint aEditPoint)
		{
			return GetElementAt(aEditPoint, EnvDTE.vsCMElement.vsCMElementNamespace);
		}

		public EnvDTE.CodeElement GetNamespace()
		{
			return GetNamespaceAt(GetCaretActive());
		}

		/// <summary>
		/// Same climb as GetMethodAt, but the position is given as a line and column instead of an
		/// edit point.
		/// </summary>
		public EnvDTE.CodeElement GetMethodAtPosition(int aLine, int aColumn)
		{
			EnvDTE.CodeElement element = GetElementAt(aLine, aColumn);
			if (element != null && element.Kind != EnvDTE.vsCMElement.vsCMElementFunction)
				element = GetParentMethod(element);
			return element;
		}

		/// <summary>
		/// Looks only at top-level namespaces, so nested namespaces are not visited. If more than
		/// one namespace contains the caret, the last one in the collection wins. Returns an empty
		/// string when none does.
		/// </summary>
		public string GetActiveNamespace() 
		{
			EnvDTE.FileCodeModel fcm = GetActiveFileCodeModel();
			string foundName = "";
			if (fcm != null) 
			{
				foreach(EnvDTE.CodeElement element in fcm.CodeElements) 
				{
					if ((element.Kind == EnvDTE.vsCMElement.vsCMElementNamespace) && (ElementContainsCursor(element))) 
						foundName = element.FullName;
				}
			}
			return foundName;
		}

		/// <summary>
		/// Defaults to a case-insensitive comparison.
		/// </summary>
		public EnvDTE.CodeElement FindElement(EnvDTE.CodeElements elements, string name)
		{
			return FindElement(elements, name, false);
		}

		/// <summary>
		/// Returns the first element in index order whose name matches, skipping null entries. The
		/// case-insensitive branch compares lowercased copies of both names.
		/// </summary>
		public EnvDTE.CodeElement FindElement(EnvDTE.CodeElements elements, string name, bool caseSensitive)
		{
			if (elements == null)
				return null;
			for (int i = 1; i <= elements.Count; i++)
			{
				EnvDTE.CodeElement element = elements.Item(i);
				if (element == null)
					continue;
				if (caseSensitive)
				{
					if (element.Name == name)
						return element;
				}
				else
					if (element.Name.ToLower() == name.ToLower())
						return element;
			}
			return null;
		}

		/// <summary>
		/// Always compares case-sensitively and skips any entry that is not a CodeNamespace.
		/// </summary>
		public EnvDTE.CodeNamespace FindNamespace(EnvDTE.CodeElements elements, string name)
		{
			if (elements == null)
				return null;
			for (int i = 1; i <= elements.Count; i++)
			{
				EnvDTE.CodeNamespace element = elements.Item(i) as EnvDTE.CodeNamespace;
				if (element == null)
					continue;
				if (element.Name == name)
					return element;
			}
			return null;
		}

		/// <summary>
		/// Matches a solution project to the element by name only; the first project with that name
		/// is returned.
		/// </summary>
		public EnvDTE.Project GetProject(ProjectElement element)
		{
			if (element == null)
				return null;
			foreach (EnvDTE.Project project in SolriNex.Project)
				if (project.Name == element.Name)
					return project;
			return null;
		}

		public EnvDTE.CodeModel GetProjectCodeModel(ProjectElement projectElement)
		{
			if (projectElement == null)
				return null;
			EnvDTE.Project project = GetProject(projectElement);
			if (project == null)
				return null;
			return project.CodeModel;
		}

		public EnvDTE.CodeElements GetCodeElements(ProjectElement element)
		{
			if (element == null)
				return null;
			EnvDTE.CodeModel codeModel = GetProjectCodeModel(element);
			if (codeModel == null)
				return null;
			return codeModel.CodeElements;
		}

		/// <summary>
		/// Takes case sensitivity from the project's code model rather than defaulting to
		/// case-insensitive. A null or empty name returns null.
		/// </summary>
		public EnvDTE.CodeElement GetCodeElementByFullName(ProjectElement projectElement, string fullName)
		{
			if (projectElement == null)
				return null;
			if (fullName == null || fullName.Length == 0)
				return null;
			EnvDTE.CodeModel codeModel = GetProjectCodeModel(projectElement);
			if (codeModel == null)
				return null;
			bool caseSensitive = codeModel.IsCaseSensitive;
			return GetCodeElementByFullName(codeModel.CodeElements, fullName, caseSensitive);
		}

		public EnvDTE.CodeElement GetCodeElementByFullName(EnvDTE.CodeElements elements, string fullName)
		{
			return GetCodeElementByFullName(elements, fullName, false);
		}

		/// <summary>
		/// Walks a dotted path one segment at a time. For "N.C.M", N is found in elements, C among
		/// N's members and M among C's members. The walk returns null as soon as any segment is
		/// missing. It also returns null if a segment after the first sits under an element with no
		/// member collection, because FindElement then receives null.
		/// </summary>
		public EnvDTE.CodeElement GetCodeElementByFullName(EnvDTE.CodeElements elements, string fullName, bool caseSensitive)
		{
			EnvDTE.CodeElements sublevelElements = elements;
			EnvDTE.CodeElement element = null;
			string[] pathParts = fullName.Split(new char[] {'.'});
			for (int i = 0; i < pathParts.Length; i++)
			{
				element = FindElement(sublevelElements, pathParts[i], caseSensitive); 
				if (element == null)
					break;
				sublevelElements = GetMembers(element);
			}
			return element;
		}

		/// <summary>
		/// Searches among the given element's members, so fullName is relative to that element.
		/// </summary>
		public EnvDTE.CodeElement GetCodeElementByFullName(EnvDTE.CodeElement element, string fullName)
		{
			return GetCodeElementByFullName(GetMembers(element), fullName);
		}

		/// <summary>
		/// Returns an empty list rather than null for a null collection or an empty range, so
		/// callers can always enumerate the result.
		/// </summary>
		public ArrayList GetCodeElementsInRange(EnvDTE.CodeElements elements, SourceRange range)
		{
			ArrayList result = new ArrayList();
			if (elements == null || range == SourceRange.Empty)
				return result;
			GetCodeElementsInRange(result, elements, range);
			return result;
		}

		/// <summary>
		/// The code model must be non-null, since its CodeElements is read directly.
		/// </summary>
		public ArrayList GetCodeElementsInRange(EnvDTE.FileCodeModel codeModel, SourceRange range)
		{
			return GetCodeElementsInRange(codeModel.CodeElements, range);
		}

		public EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.Document document)
		{
			if (document == null)
				return null;
			EnvDTE.ProjectItem projectItem = document.ProjectItem;
			if (projectItem != null)
				return projectItem.FileCodeModel;
			return null;
		}

		/// <summary>
		/// Goes through the text document's parent Document to reach its project item's code model.
		/// </summary>
		public EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.TextDocument document)
		{
			if (document == null)
				return null;
			EnvDTE.Document parent = document.Parent;
			return GetFileCodeModel(parent);
		}

		/// <summary>
		/// Maps the detected Visual Studio version to a framework version. Any version not listed
		/// falls back to FrameworkVersion.Default.
		/// </summary>
		public FrameworkVersion GetFrameworkVersion()
		{
			VisualStudioVersion version = SolriNex.VSSettings.VisualStudioVersion;
			switch (version)
			{
				case VisualStudioVersion.VS2002 :
					return FrameworkVersion.net10;
				case VisualStudioVersion.VS2003 :
					return FrameworkVersion.net11;
				case VisualStudioVersion.VS2005 :
					return FrameworkVersion.net20;
				case VisualStudioVersion.VS2008 :
					return FrameworkVersion.net35;
				default :
					return FrameworkVersion.Default;
			}
		}
	}
}
