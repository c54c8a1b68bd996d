namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A variable of any kind: a field, a local, a parameter.
	/// </summary>
	public interface IBaseVariable : IElement
	{
		bool IsLocal { get; }
		bool IsField { get; }
		bool IsParameter { get; }
		bool IsTypeDef { get; }
		bool IsAspxTag { get; }
		bool IsRunAtServer { get; }
		IExpression NameQualifier { get; }
	}
}
