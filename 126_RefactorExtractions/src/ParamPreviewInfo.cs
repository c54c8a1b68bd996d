/*
 * A value type that describes one parameter for a preview: its name, a direction, and four source
 * ranges. The ranges are a reference above, the first and last uses inside, and a reference below.
 * The constructor always sets the direction to In. Direction is the only member that can change
 * after construction.
 */
#region Using Directives

using DevExpress.SolriNex.StructuralParser;

#endregion Using Directives

namespace Refactor_Extractions
{
	public struct ParamPreviewInfo
	{
		public static ParamPreviewInfo Empty = new ParamPreviewInfo();
		private string _ParamName;
		private ParamDirection _Direction;
		private SourceRange _ReferenceAbove;
		private SourceRange _FirstInside;
		private SourceRange _LastInside;
		private SourceRange _ReferenceBelow;

		/// <summary>
		/// Direction always starts as In; callers change it afterwards through the Direction
		/// property.
		/// </summary>
		public ParamPreviewInfo(string paramName, SourceRange referenceAbove, SourceRange firstInside, SourceRange lastInside, SourceRange referenceBelow)
		{
			_ParamName = paramName;
			_Direction = ParamDirection.In;
			_ReferenceAbove = referenceAbove;
			_FirstInside = firstInside;
			_LastInside = lastInside;
			_ReferenceBelow = referenceBelow;
		}

		/// <summary>
		/// Name and direction are ignored, so an item with a name but four empty ranges still
		/// counts as empty.
		/// </summary>
		public bool IsEmpty
		{
			get{ return (_ReferenceAbove.IsEmpty) && (_FirstInside.IsEmpty) && (_LastInside.IsEmpty) && (_ReferenceBelow.IsEmpty);}
		}

		public string ParamName
		{
			get{ return _ParamName;}
		}
		public SourceRange ReferenceAbove
		{
			get{ return _ReferenceAbove;}
		}
		public SourceRange FirstInside
		{
			get{ return _FirstInside;}
		}
		public SourceRange LastInside
		{
			get{ return _LastInside;}
		}
		public SourceRange ReferenceBelow
		{
			get{ return _ReferenceBelow;}
		}
		/// <summary>
		/// Items read from ParamPreviewInfoCollection are copies. To change one, set Direction on a
		/// local copy and assign the copy back through the indexer.
		/// </summary>
		public ParamDirection Direction
		{
			get{ return _Direction;}
			set{ _Direction = value;}
		}
	}
}
