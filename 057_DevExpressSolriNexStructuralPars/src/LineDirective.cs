/*
 * A line directive that holds a line number, a file name and two flags. Parse first runs the
 * shared compiler-directive parse, which consumes a token and attaches the directive, and then
 * appends it to the current context again through AddDirective. Cloning copies all four fields.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class LineDirective : CompilerDirective {
		#region Fields
		protected int _LineNumber;
		protected string _FileName;
		protected bool _Hidden;
		protected bool _Default;
		#endregion

		#region Constructors
		public LineDirective() {
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Hidden and Default have no setter in this class, so within it a clone gets their values
		/// only through this direct field copy.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is LineDirective)) return;
			LineDirective src = (LineDirective)source;
			_LineNumber = src._LineNumber;
			_FileName = src._FileName;
			_Hidden = src._Hidden;
			_Default = src._Default;
		}
		public override void Parse(ParseData data) {
			// The base parse runs first, so the current context used by AddDirective is the one
			// left after the base has pushed or appended.
			base.Parse(data);
			this.AddDirective(data, this);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			LineDirective clone = new LineDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.LineDirective; } }
		
		public int LineNumber { 
			get { return _LineNumber; } 
			set { _LineNumber = value; } 
		}
		public string FileName {
			get { return _FileName; } 
			set { _FileName = value; } 
		}
		/// <summary>
		/// Both flags are read-only here and can only be set through the protected fields.
		/// </summary>
		public bool Hidden { get { return _Hidden; } }
		public bool Default { get { return _Default; } }
		#endregion
	}
}
