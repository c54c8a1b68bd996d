using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
	/// <summary>
	/// An argument of a call as it stands in the call's text buffer: its text follows the edits
	/// made to the buffer. A named argument (Name := value) gives its name and its value.
	/// </summary>
	public class ArgumentRange {
		private Expression _Argument;
		private TextReference _Reference;
		private CommentCollection _Comments;

		public ArgumentRange(MethodCallRange methodCallRange, Expression argument) {
			_Argument = argument;
			if (methodCallRange.TextBuffer != null)
				_Reference = methodCallRange.TextBuffer.CreateReference(argument.Range.ExtractFromDocument(methodCallRange.PasteRange.Start));
			_Comments = GetComments(argument);
		}

		/// <summary>
		/// The comments that the statement holding the argument has within the argument.
		/// </summary>
		private static CommentCollection GetComments(Expression argument) {
			CommentCollection comments = new CommentCollection();
			LanguageElement parent = argument.Parent;
			while (parent != null && !(parent is CodeElement))
				parent = parent.Parent;
			CodeElement codeElement = parent as CodeElement;
			if (codeElement == null || codeElement.Comments == null)
				return comments;
			foreach (Comment comment in codeElement.Comments)
				if (argument.Range.Contains(comment.Range))
					comments.Add(comment);
			return comments;
		}

		/// <summary>
		/// The argument named for its parameter, with its text as the value.
		/// </summary>
		public Expression GetNamedExpression(string name) {
			return new AttributeVariableInitializer(new ElementReferenceExpression(name), new SnippetExpression(Text));
		}
		/// <summary>
		/// An argument passing variableName in the direction given, named for its parameter when a
		/// name is given.
		/// </summary>
		public static Expression GetExpression(ArgumentDirection direction, string name, string variableName) {
			Expression value = new ArgumentDirectionExpression(direction, new SnippetExpression(variableName));
			if (name == null || name.Length == 0)
				return value;
			return new AttributeVariableInitializer(new ElementReferenceExpression(name), value);
		}

		public bool IsNamedParameter {
			get { return _Argument is AttributeVariableInitializer; }
		}
		/// <summary>
		/// The parameter name of a named argument; empty for another.
		/// </summary>
		public string Name {
			get {
				AttributeVariableInitializer named = _Argument as AttributeVariableInitializer;
				if (named == null || named.LeftSide == null)
					return string.Empty;
				return named.LeftSide.Name;
			}
		}
		/// <summary>
		/// The value passed: of a named argument, what follows its name.
		/// </summary>
		public Expression Expression {
			get {
				AttributeVariableInitializer named = _Argument as AttributeVariableInitializer;
				return named == null ? _Argument : named.RightSide;
			}
		}
		/// <summary>
		/// Setting the text rewrites the argument in the call's buffer.
		/// </summary>
		public string Text {
			get { return _Reference == null ? string.Empty : _Reference.Text; }
			set {
				if (_Reference != null)
					_Reference.Text = value;
			}
		}
		public CommentCollection Comments {
			get { return _Comments; }
		}
	}
}
