using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region TypeParameter
	// Type Parameter interface
	/// <summary>
	/// This class represents type parameter.
	/// </summary>
	/// <seealso cref="Namespace">Namespace</seealso>
	/// <seealso cref="TypeElement">TypeElement</seealso>
	/// <seealso cref="MethodElement">MethodElement</seealso>
	/// <seealso cref="PropertyElement">PropertyElement</seealso>
	/// <seealso cref="EventElement">EventElement</seealso>
	/// <seealso cref="IndexerElement">IndexerElement</seealso>
	/// <seealso cref="FieldElement">FieldElement</seealso>
	/// <seealso cref="SourceFile">SourceFile</seealso>
	/// <seealso cref="SolutionElement">SolutionElement</seealso>
	public interface ITypeParameter : IElement
	{
		/// <summary>
		/// True if activated
		/// </summary>
		bool IsActivated { get; }
		/// <summary>
		/// Activated type replacing this parameter
		/// </summary>
		ITypeReferenceExpression ActivatedType { get; }
		/// <summary>
		/// Type parameter constraints
		/// </summary>
		ITypeParameterConstraintCollection Constraints { get; }
	}
	#endregion

	#region ITypeParameterModifier
	/// <summary>
	/// Lets the model set the concrete type that replaces a type parameter; kept internal so
	/// outside callers only read IsActivated and ActivatedType.
	/// </summary>
	internal interface ITypeParameterModifier
	{
		void SetActivatedType(ITypeReferenceExpression type);
	}
	#endregion

	#region TypeParameterCollection
	/// <summary>
	/// This class is used to enumerate TypeParameter elements.
	/// </summary>
	public interface ITypeParameterCollection : ICollection
	{
		/// <summary>
		/// Returns the zero-based position of t in the collection.
		/// </summary>
		int IndexOf(ITypeParameter t);
		/// <summary>
		/// Looks up a type parameter by its name.
		/// </summary>
		ITypeParameter Find(string name);
		/// <summary>
		/// Zero-based access to a type parameter.
		/// </summary>
		ITypeParameter this[int index] { get; }
	}
	#endregion

	#region TypeParameterConstraintCollection
	/// <summary>
	/// This class is used to enumerate TypeParameterConstraint elements.
	/// </summary>
	public interface ITypeParameterConstraintCollection : ICollection
	{
		/// <summary>
		/// Returns the zero-based position of t in the collection.
		/// </summary>
		int IndexOf(ITypeParameterConstraint t);
		/// <summary>
		/// Zero-based access to a constraint.
		/// </summary>
		ITypeParameterConstraint this[int index] { get; }
	}
	#endregion
}
