/*
 * Holds a language option setting as a statement node with two settable values, a state and an
 * option type. The type defaults to Strict when the parameterless constructor is used, while the
 * state keeps its enum default. Clone creates a new instance and copies both values through
 * CloneDataFrom. When the source is another kind of element, CloneDataFrom copies only base data.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser{
	public class OptionStatement: Statement
	{
		OptionState _State;
		OptionType _Type = OptionType.Strict;
		public OptionStatement()
		{ 
		}
		public OptionStatement(OptionState state, OptionType type)
		{
			_State = state;
			_Type = type;
		}
		#region Private Methods
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is OptionStatement))
				return;
			OptionStatement sourceOptionStatement = (OptionStatement)source;
			_State = sourceOptionStatement._State;
			_Type = sourceOptionStatement._Type;
		}
		#endregion
		#region Overrides
        public override BaseElement Clone(ElementCloneOptions options)
		{
			OptionStatement ab = new OptionStatement();
			ab.CloneDataFrom(this, options);
			return ab;
		}
		#endregion

		#region Public properties
		public OptionState State
		{
			get { return _State; }
			set { _State = value; }
		}
		public OptionType Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
		#endregion

		#region Property overrides for metrics
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.OptionStatement; }
		}
		public override int GetImageIndex()
		{
			return 86;
		}
		#endregion
	}
}
