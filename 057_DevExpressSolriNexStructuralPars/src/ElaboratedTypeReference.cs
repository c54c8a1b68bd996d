using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The keyword of a C++ elaborated type specifier ("class A", "enum E", "typename T::U",
	/// "value struct V", ...). Written as a byte.
	/// </summary>
	public enum ElaboratedKind : byte
	{
		Unknown,
		Class,
		Struct,
		Enum,
		Union,
		Typename,
		Interface,
		Value,
		Nullable,
		Nogcholder
	}

	/// <summary>
	/// A type named with its kind keyword ("struct tm t;", "class A;"): the kind, the name as it
	/// is written (qualified, generic) and the inheritance model keyword before it.
	/// </summary>
	[Serializable]
	public class ElaboratedTypeReference : TypeReferenceExpression
	{
		ElaboratedKind _ElaboratedKind;
		InheritanceModel _InheritanceModel;
		Expression _SourceExpression;

		protected ElaboratedTypeReference()
		{
		}
		public ElaboratedTypeReference(string name)
			: base(name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ElaboratedTypeReference reference = source as ElaboratedTypeReference;
			if (reference == null)
				return;
			_ElaboratedKind = reference._ElaboratedKind;
			_InheritanceModel = reference._InheritanceModel;
			_SourceExpression = ElementParts.GetClone(reference, this, reference._SourceExpression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_SourceExpression = ElementParts.Swap(_SourceExpression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ElaboratedTypeReference result = new ElaboratedTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ElaboratedKind ElaboratedKind
		{
			get { return _ElaboratedKind; }
			set { _ElaboratedKind = value; }
		}
		public InheritanceModel InheritanceModel
		{
			get { return _InheritanceModel; }
			set { _InheritanceModel = value; }
		}
		/// <summary>
		/// The name as written after the keyword; the parser adds it as a detail node.
		/// </summary>
		public Expression SourceExpression
		{
			get { return _SourceExpression; }
			set { _SourceExpression = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElaboratedTypeReference; }
		}
	}
}
