using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A region: from #region Name to #endregion. Regions nest; a region's nodes are the regions it
	/// holds, and the regions of a file hang under the file's root region.
	/// </summary>
	[Serializable]
	public class RegionDirective : PreprocessorDirective
	{
		int _StartTokenLength;
		int _EndTokenLength;
		bool _Expanded = true;

		public RegionDirective()
		{
		}
		public RegionDirective(string name)
		{
			_Name = name;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			RegionDirective region = source as RegionDirective;
			if (region == null)
				return;
			_StartTokenLength = region._StartTokenLength;
			_EndTokenLength = region._EndTokenLength;
			_Expanded = region._Expanded;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			RegionDirective result = new RegionDirective();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Region; }
		}

		#region Directive text
		/// <summary>
		/// The length of the text before the region's name on its first line (#region ).
		/// </summary>
		public int StartTokenLength
		{
			get { return _StartTokenLength; }
		}
		public void SetStartTokenLength(int length)
		{
			_StartTokenLength = length;
		}
		/// <summary>
		/// The length of the closing directive (#endregion).
		/// </summary>
		public int EndTokenLength
		{
			get { return _EndTokenLength; }
		}
		public void SetEndTokenLength(int length)
		{
			_EndTokenLength = length;
		}
		public void SetEndTokenLength(Token token)
		{
			if (token != null)
				_EndTokenLength = token.Length;
		}
		/// <summary>
		/// The text of the opening directive: #region Name.
		/// </summary>
		public string GetStartString()
		{
			return String.IsNullOrEmpty(_Name) ? "#region" : "#region " + _Name;
		}
		/// <summary>
		/// False while the region is collapsed in the editor.
		/// </summary>
		public override bool Expanded
		{
			get { return _Expanded; }
			set { _Expanded = value; }
		}
		#endregion

		#region Lines
		/// <summary>
		/// True when the region starts before the line.
		/// </summary>
		public bool StartsBefore(int line)
		{
			return StartLine < line;
		}
		/// <summary>
		/// True when the region ends before the line.
		/// </summary>
		public bool EndsBefore(int line)
		{
			return EndLine < line;
		}
		#endregion

		#region Nesting
		/// <summary>
		/// The regions nested in this one, at any depth, in order.
		/// </summary>
		public RegionDirectiveCollection GetSubRegions()
		{
			RegionDirectiveCollection result = new RegionDirectiveCollection();
			foreach (LanguageElement element in this)
			{
				RegionDirective region = element as RegionDirective;
				if (region != null)
					result.Add(region);
			}
			return result;
		}
		/// <summary>
		/// The innermost region in this one's subtree (this one included, unless it is a root
		/// without a range) that contains the range, or null.
		/// </summary>
		public RegionDirective FindInnermostRegion(SourceRange range)
		{
			for (int i = 0; i < NodeCount; i++)
			{
				RegionDirective region = Nodes[i] as RegionDirective;
				if (region == null || !region.Range.Contains(range))
					continue;
				RegionDirective inner = region.FindInnermostRegion(range);
				return inner != null ? inner : region;
			}
			if (!Range.IsEmpty && Range.Contains(range) && Parent is RegionDirective)
				return this;
			return null;
		}
		#endregion
	}

	/// <summary>
	/// A list of region directives.
	/// </summary>
	[Serializable]
	public class RegionDirectiveCollection : CollectionBase
	{
		public void Add(RegionDirective region)
		{
			List.Add(region);
		}
		public bool Contains(RegionDirective region)
		{
			return List.Contains(region);
		}
		public RegionDirective this[int index]
		{
			get { return (RegionDirective)List[index]; }
		}
	}
}
