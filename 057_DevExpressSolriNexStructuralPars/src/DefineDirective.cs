using System;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A #define: the symbol or macro it names, where the name stands, and the text it stands
	/// for (null when it names a symbol only).
	/// </summary>
	public class DefineDirective : CompilerDirective {
		private string _Expression;
		private DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection _Params;
		public DefineDirective() {

		}
		#region Public Members
		/// <summary>
		/// The first token after the keyword is the name; every later token is appended to
		/// Expression as its escaped text, a space between two.
		/// </summary>
		public override void Parse(ParseData data) {
			data.Dequeue();		// #define
			if (data.TokenCount > 0) {
				Token name = data.Dequeue();
				Name = name.EscapedValue;
				NameRange = name.Range;
				MarkEndPosition(data, name);
			}
			while (data.TokenCount > 0) {
				Token current = data.Dequeue();
				_Expression = _Expression == null ? current.EscapedValue : _Expression + " " + current.EscapedValue;
				MarkEndPosition(data, current);
			}
			// Define never opens a nesting level.
			this.AddDirective(data, this);
		}
		#endregion
		#region Internal Members
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is DefineDirective)) return;
			DefineDirective src = (DefineDirective)source;
			this._Expression = src._Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			DefineDirective clone = new DefineDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		/// <summary>
		/// The parameters of a function-like macro, null for a symbol or constant.
		/// </summary>
		public DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection Params {
			get { return _Params; }
			set { _Params = value; }
		}
		#endregion Public Properties

		#region Overrides
		public override LanguageElementType ElementType { get { return LanguageElementType.DefineDirective; } }
		#endregion
	}
}
