/*
 * Declares the read-only view every type member offers: its modifiers, visibility, signature, name
 * qualifier and the Implements expressions, plus three GetOverrideCode overloads that return a
 * string. Only getters are declared, so changes must go through the concrete element classes.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A member of a type: method, property, event, field, or a nested type.
	/// </summary>
	public interface IMemberElement : IElement, IHasAttributes
	{
		string GetOverrideCode();
		string GetOverrideCode(bool callBase);
		string GetOverrideCode(bool callBase, string codeBefore, string codeAfter);
		MemberVisibility Visibility { get; }
		bool HasDelimitedBlock { get; }
		IExpressionCollection Implements { get; }
		bool IsAbstract { get; }
		bool IsDefaultVisibility { get; }
		bool IsExplicitInterfaceMember { get; }
		bool IsExtern { get; }
		bool IsNew { get; }
		bool IsOverride { get; }
		bool IsPartial { get; }
		bool IsReadOnly { get; }
		bool IsSealed { get; }
		bool IsStatic { get; }
		bool IsVirtual { get; }
		IExpression NameQualifier { get; }
		string Signature { get; }
	}
}
