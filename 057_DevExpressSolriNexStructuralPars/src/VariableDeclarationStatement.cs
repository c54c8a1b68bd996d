using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region IVariableDeclarationStatement

	/// <summary>
	/// This interface represents a declaration of any variable.
	/// </summary>
	public interface IVariableDeclarationStatement : IStatement, IHasType, ILocalDeclaration, IBaseVariable, IHasArrayNameModifier
	{
		/// <summary>
		/// True for a constant declaration.
		/// </summary>
		bool IsConst { get; }
		/// <summary>
		/// Initializer expression of the variable.
		/// </summary>
		IExpression Expression { get; }
		/// <summary>
		/// BitFieldSize holds the width when IsBitField is true.
		/// </summary>
		bool IsBitField { get; }
		IExpression BitFieldSize { get; }
		bool IsVolatile { get; }
		bool IsObjectCreationInit { get; }
		/// <summary>
		/// True when the variable is declared as a fixed-size buffer.
		/// </summary>
		bool IsFixedSizeBuffer { get; }
		/// <summary>
		/// IterationExpression holds the iteration part when HasIterationExpression is true.
		/// </summary>
		bool HasIterationExpression { get; }
		IExpression IterationExpression { get; }
	}
	#endregion

	#region IVariableDeclarationStatementCollection

	/// <summary>
	/// This class is used to enumerate IVariableDeclarationStatement elements.
	/// </summary>
	public interface IVariableDeclarationStatementCollection : ICollection
	{
		/// <summary>
		/// Returns the zero-based position of st in the collection.
		/// </summary>
		int IndexOf(IVariableDeclarationStatement st);
		/// <summary>
		/// Looks up a declaration by variable name.
		/// </summary>
		IVariableDeclarationStatement Find(string name);
		/// <summary>
		/// Zero-based access to a declaration.
		/// </summary>
		IVariableDeclarationStatement this[int index] { get; }
	}
	#endregion
}
