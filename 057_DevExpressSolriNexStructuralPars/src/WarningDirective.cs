/*
 * Parses a warning directive by consuming one token, ending its range there, and appending itself
 * to the current context without opening one. Cloning copies the text.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class WarningDirective : CompilerDirective {
		protected string _Text;
		public WarningDirective() {

		}

		#region Overrides
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is WarningDirective)) return;
			WarningDirective src = (WarningDirective)source;
			this._Text = src._Text;
		}
		public override void Parse(ParseData data) {
			// With an empty queue the directive gets no end and is not attached.
			if (data.TokenCount == 0) return;
			Token current = data.Dequeue();
			this.SetEnd(current.Range.End);
			this.AddDirective(data, this);	
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			WarningDirective clone = new WarningDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Text has no setter, so within this class it changes only through the protected field,
		/// for example when CloneDataFrom copies it.
		/// </summary>
		public string Text { get { return _Text; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.WarningDirective; } }
		#endregion Public Properties
	}

}
