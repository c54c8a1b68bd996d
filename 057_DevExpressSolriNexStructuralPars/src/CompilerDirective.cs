/*
 * Base for compiler directives that nest inside a context node held on the parser. AddToContext
 * appends a directive to the current context and makes it the new context (a push). AddDirective
 * only appends it. GotoParentContext closes the current context and makes its parent current (a
 * pop). Subclasses choose among these in Parse: opening directives push, branch directives pop and
 * then push, and closing directives pop and then append. The default Parse consumes one token and
 * pushes or appends depending on IsNewContext.
 */
using System;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser {
	public class CompilerDirective : PreprocessorDirective {
		/// <summary>
		/// After this call the parser's context is the directive itself, so later directives are
		/// added as its children until a pop.
		/// </summary>
		protected void AddToContext(ParseData data, CompilerDirective directive) {
			if (!CheckContext(data)) return;
			data.Parser.CompilerDirectiveContext.AddNode(directive);
			data.Parser.CompilerDirectiveContext = directive;
		}
		protected void AddDirective(ParseData data, CompilerDirective directive) {
			if (!CheckContext(data)) return;
			data.Parser.CompilerDirectiveContext.AddNode(directive);
		}
		protected void GotoParentContext(ParseData data) {
			// A null data returns silently. A null parser or context is logged and leaves
			// everything unchanged.
			if (data == null) return;
			if (data.Parser == null) {
				Log.SendError("Can't change parent compiler directive context. Parser is null");
				return;
			}
			CompilerDirective currentContext = data.Parser.CompilerDirectiveContext;
			if (currentContext == null) {
				Log.SendError("Can't change parent compiler directive context. Context is null");
				return;
			}
			if (data.CurrentToken != null) {
				SourcePoint end = currentContext.Range.End;
				// The end is only filled in when empty, so a context whose end was already set
				// keeps it. Otherwise it ends at the token being parsed now, which is the closing
				// or branch directive's token.
				if (end.IsEmpty)
					currentContext.SetEnd(data.CurrentToken.Range);
			}
			CompilerDirective parentContext = currentContext.Parent as CompilerDirective;
			// A context whose parent is not a CompilerDirective is logged and stays current, so an
			// unmatched pop does not move the context.
			if (parentContext == null) {
				Log.SendError("Parent of context compiler directive context is null.");
				return;
			}
			data.Parser.CompilerDirectiveContext = parentContext;
		}
		/// <summary>
		/// Returns false without logging for null data. Callers then skip adding the directive.
		/// </summary>
		private bool CheckContext(ParseData data) {
			if (data == null) return false;
			if (data.Parser == null) {
				Log.SendError("Can't add compiler directive to context. Parser is null");
				return false;
			}
			if (data.Parser.CompilerDirectiveContext == null) {
				Log.SendError("Can't add compiler directive to context. Context is null");
				return false;
			}
			return true;
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			CompilerDirective clone = new CompilerDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override int GetImageIndex() {
			return 9;
		}
		public override void Parse(ParseData data) {
			// With an empty queue the directive gets no end and is not attached to any context.
			if (data.TokenCount == 0) return;
			Token currentToken = data.Dequeue();
			this.SetEnd(currentToken.Range.End);
			if (this.IsNewContext)
				AddToContext(data, this);
			else
				AddDirective(data, this);
		}
	}
}
