/*
 * Defines a constraint element whose ElementType is NewTypeParameterConstraint. It adds no state;
 * Clone copies the base data into a fresh instance.
 */
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	#region NewTypeParameterConstraint
	public class NewTypeParameterConstraint : TypeParameterConstraint, INewTypeParameterConstraint
	{
		#region Constructors
		protected NewTypeParameterConstraint()
			: base()
		{
		}
		public NewTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		} 
		#endregion
		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Starts from the protected parameterless constructor, so all data comes from
			// CloneDataFrom.
			NewTypeParameterConstraint result = new NewTypeParameterConstraint();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion 
		
		#region ElementType
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NewTypeParameterConstraint; }
		}
		#endregion
	} 
	#endregion
}
