using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The keywords that open and close a region in a language (e.g. "#region" and "#endregion");
	/// a language without regions leaves them empty.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class RegionKeywords
	{
		string _Start = string.Empty;
		string _End = string.Empty;

		public override string ToString()
		{
			return Start + " " + End;
		}

		[Description("The keyword that starts a region.")]
		public string Start
		{
			get { return _Start; }
			set { _Start = value ?? string.Empty; }
		}
		[Description("The keyword that ends a region.")]
		public string End
		{
			get { return _End; }
			set { _End = value ?? string.Empty; }
		}
		[Browsable(false)]
		public bool Supported
		{
			get { return Start.Length > 0 && End.Length > 0; }
		}
	}
}
