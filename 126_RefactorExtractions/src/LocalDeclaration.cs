using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions
{
	/// <summary>
	/// A declaration that extracted code may use: a local or parameter of the method, with the
	/// references to it and the text of its name and initializer; or a member of the type, which
	/// has no text in the method.
	/// </summary>
	public class LocalDeclaration : CodeRange
	{
		Member _Element;
		TextReference _NameReference;
		TextReference _InitReference;
		CodeRangeCollection _LocalReferences = new CodeRangeCollection();

		/// <summary>
		/// A declaration with no text in the extracted method.
		/// </summary>
		public LocalDeclaration(Member element)
		{
			SetElement(element);
		}
		public LocalDeclaration(SmartTextBuffer buffer, SourceRange range, LanguageElement element)
			: base(buffer, range)
		{
			SetElement((Member)element);
		}

		void SetElement(Member element)
		{
			_Element = element;
			_Name = element.Name;
		}

		/// <summary>
		/// Whether the first reference to it inside the range is an assignment to it.
		/// </summary>
		public bool FirstIsAssignment(MethodRange range)
		{
			LocalReference first = null;
			foreach (LocalReference reference in _LocalReferences)
				if (range.Contains(reference.Range) && (first == null || reference.Start < first.Start))
					first = reference;
			return first != null && SourceUtils.IsAssignmentLeftSide(first.Element as Expression);
		}
		/// <summary>
		/// Whether a reference to it lies inside the range.
		/// </summary>
		public bool IsUsedIn(MethodRange range)
		{
			foreach (LocalReference reference in _LocalReferences)
				if (range.Contains(reference.Range))
					return true;
			return false;
		}
		/// <summary>
		/// Whether a reference to it follows the range.
		/// </summary>
		public bool IsUsedAfter(MethodRange range)
		{
			foreach (LocalReference reference in _LocalReferences)
				if (reference.IsAfter(range))
					return true;
			return false;
		}

		public Member Element
		{
			get { return _Element; }
		}
		public BaseVariable AsBaseVariable
		{
			get { return _Element as BaseVariable; }
		}
		public Variable AsVariable
		{
			get { return _Element as Variable; }
		}
		public TextReference NameReference
		{
			get { return _NameReference; }
			set { _NameReference = value; }
		}
		/// <summary>
		/// The text of the initializer in the buffer.
		/// </summary>
		public TextReference InitReference
		{
			get { return _InitReference; }
			set { _InitReference = value; }
		}
		public CodeRangeCollection LocalReferences
		{
			get { return _LocalReferences; }
		}
		public TextDocument TextDocument
		{
			get { return _Element.Document as TextDocument; }
		}
		public TypeReferenceExpression TypeReference
		{
			get
			{
				return _Element.MemberTypeReference;
			}
		}
		public SourceRange TypeRange
		{
			get
			{
				TypeReferenceExpression type = TypeReference;
				return type == null ? SourceRange.Empty : type.Range;
			}
		}
		public string Type
		{
			get
			{
				return _Element.MemberType;
			}
		}
		public Expression InitializerExpression
		{
			get
			{
				InitializedValue value = _Element as InitializedValue;
				return value == null ? null : value.Expression;
			}
		}
		public bool IsInitialized
		{
			get { return InitializerExpression != null; }
		}
		/// <summary>
		/// The initializer's text as it stands in the buffer.
		/// </summary>
		public string Initializer
		{
			get
			{
				if (_InitReference != null)
					return _InitReference.Text;
				Expression initializer = InitializerExpression;
				return initializer == null ? string.Empty : SolriNex.Language.GenerateElement(initializer);
			}
		}
		/// <summary>
		/// An array given its elements alone (int[] a = { 1, 2 };).
		/// </summary>
		public bool IsArrayInitializer
		{
			get { return InitializerExpression is ArrayInitializerExpression; }
		}
		public bool IsInDeclarationList
		{
			get { return AsVariable != null && AsVariable.IsInDeclarationList; }
		}
		/// <summary>
		/// Whether it is the first of a declaration list (or stands alone).
		/// </summary>
		public bool IsStart
		{
			get { return !IsInDeclarationList || AsVariable.IsStart; }
		}
		/// <summary>
		/// Whether it is the last of a declaration list (or stands alone).
		/// </summary>
		public bool IsEnd
		{
			get { return !IsInDeclarationList || AsVariable.IsEnd; }
		}
	}
}
