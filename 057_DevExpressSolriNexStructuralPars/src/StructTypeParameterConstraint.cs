/*
 * Defines a constraint element whose ElementType is StructTypeParameterConstraint. It holds no
 * state of its own; Clone copies the base data into a fresh instance.
 */
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	#region StructTypeParameterConstraint
	public class StructTypeParameterConstraint : TypeParameterConstraint, IStructTypeParameterConstraint
	{
		#region Constructors
		protected StructTypeParameterConstraint()
			: base()
		{
		}
		public StructTypeParameterConstraint(string name, SourceRange range)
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
			StructTypeParameterConstraint result = new StructTypeParameterConstraint();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion 
		
		#region ElementType
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.StructTypeParameterConstraint; }
		}
		#endregion
	} 
	#endregion
}
