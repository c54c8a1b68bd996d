/*
 * Models a generic modifier that holds a nested collection of further generic modifiers. The
 * collection is created lazily on first access through GenericModifiers and is deep-cloned when
 * the element is cloned.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	#region ComplexGenericModifier
	public class ComplexGenericModifier : GenericModifier 
	{
		#region Fields
		private LanguageElementCollection _GenericModifiers; 
		#endregion
		#region CloneDataFrom
		/// <summary>
		/// Copies the base data first. The nested collection is deep-cloned only when the source is
		/// this type and has one, so the clone shares no modifier nodes with the source.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is ComplexGenericModifier))
				return;
			ComplexGenericModifier go = source as ComplexGenericModifier;
			if (go._GenericModifiers != null)
				_GenericModifiers = go._GenericModifiers.DeepClone();
		}
		#endregion
		#region ElementType
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ComplexGenericModifier; }
		}
		#endregion
		#region GenericModifiers
		public LanguageElementCollection GenericModifiers
		{
			get 
			{
				if (_GenericModifiers == null)
					_GenericModifiers = new LanguageElementCollection();
				return _GenericModifiers;
			}
		} 

		#endregion
		#region GenericModifiersCount
		/// <summary>
		/// Reads the count without creating the collection, and gives zero when none has been
		/// allocated.
		/// </summary>
		public int GenericModifiersCount
		{
			get 
			{
				if (_GenericModifiers == null)
					return 0;
				return _GenericModifiers.Count;
			}
		}
		#endregion
	} 
	#endregion
}
