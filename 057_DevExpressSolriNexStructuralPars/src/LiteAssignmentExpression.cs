/*
 * Assignment node: a binary operator expression whose left and right sides are handled by the base
 * class, plus an assignment operator kind that is kept apart from the base BinaryOperator.
 * Visiting, child listing and replacing are inherited, and this class adds only the operator kind
 * to copying and serialization.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAssignmentExpression : LiteBinaryOperatorExpression, IAssignmentExpression
	{
		private AssignmentOperatorType _AssignmentOperatorType;
		public LiteAssignmentExpression()
			: base() { }
		public LiteAssignmentExpression(LiteExpression left, AssignmentOperatorType assignmentOperatorType, LiteExpression right)
			: base(left, right)
		{
			_AssignmentOperatorType = assignmentOperatorType;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteAssignmentExpression))
				return;
			LiteAssignmentExpression sourceExpression = (LiteAssignmentExpression)source;
			// Runs after the base has deep-cloned both sides and copied its own operator, so only
			// the assignment operator kind is left to copy.
			_AssignmentOperatorType = sourceExpression._AssignmentOperatorType;
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAssignmentExpression result = new LiteAssignmentExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Written as one byte after all base data, so the round trip holds only for operator
			// values from 0 to 255.
			writer.Write((byte)_AssignmentOperatorType);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_AssignmentOperatorType = (AssignmentOperatorType)reader.ReadByte();
		}
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.AssignmentExpression; } }
		#endregion
		#region Implementation of IAssignmentExpression
		public AssignmentOperatorType AssignmentOperatorType { get { return _AssignmentOperatorType; } }
		#endregion
	}
}
