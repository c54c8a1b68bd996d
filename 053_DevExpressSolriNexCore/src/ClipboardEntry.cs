using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public enum ClipboardOperation
	{
		Copy,
		Cut
	}

	/// <summary>
	/// What went to the clipboard: the text, whether it was copied or cut, and, when it came from
	/// a document in the IDE, the document, its language and the point the text stood at.
	/// </summary>
	public class ClipboardEntry
	{
		ClipboardOperation _Operation;
		string _Text;
		TextDocument _Document;
		string _LanguageID;
		SourcePoint _Anchor;
		bool _FromIDE;

		public ClipboardEntry(ClipboardOperation operation, string text, TextDocument document, SourcePoint anchor, bool fromIDE)
		{
			_Operation = operation;
			_Text = text;
			_Document = document;
			_Anchor = anchor;
			_FromIDE = fromIDE;
			if (document != null)
				_LanguageID = document.Language;
		}

		public ClipboardOperation Operation
		{
			get { return _Operation; }
		}
		public string Text
		{
			get { return _Text; }
		}
		public TextDocument Document
		{
			get { return _Document; }
		}
		public bool HasDocument
		{
			get { return _Document != null; }
		}
		public string LanguageID
		{
			get { return _LanguageID; }
		}
		/// <summary>
		/// Where the text stood in its document; empty when it did not come from one.
		/// </summary>
		public SourcePoint Anchor
		{
			get { return _Anchor; }
		}
		public SourcePoint AnchorPoint
		{
			get { return _Anchor; }
		}
		public bool HasAnchor
		{
			get { return !_Anchor.IsEmpty; }
		}
		/// <summary>
		/// True when the text was copied or cut in the IDE, not in another program.
		/// </summary>
		public bool FromIDE
		{
			get { return _FromIDE; }
		}
		/// <summary>
		/// The type of what was copied, guessed from the element the text stood on: a member's or
		/// variable's type, or the type of the one a reference names; empty when no parsed
		/// document tells it.
		/// </summary>
		public string BestGuessType
		{
			get
			{
				if (_Document == null || _Anchor.IsEmpty)
					return String.Empty;
				LanguageElement element = _Document.GetNodeAt(_Anchor);
				if (element != null && !(element is Member))
					element = element.GetDeclaration() as LanguageElement;
				Member member = element as Member;
				return member == null || member.MemberType == null ? String.Empty : member.MemberType;
			}
		}
		/// <summary>
		/// What the copied text names, resolved where it stood in its document: a variable, a
		/// member or a type; null when it did not come from a document or names nothing.
		/// </summary>
		IElement Declaration
		{
			get
			{
				if (_Document == null || !HasAnchor || String.IsNullOrEmpty(_Text))
					return null;
				LanguageElement element = _Document.GetNodeAt(_Anchor);
				return element == null ? null : SolriNex.Source.GetDeclaration(element, _Text.Trim());
			}
		}
		public bool HoldsArrayType
		{
			get
			{
				IHasType typed = Declaration as IHasType;
				return typed != null && typed.Type != null && typed.Type.IsArrayType;
			}
		}
		public bool HoldsMethodName
		{
			get { return Declaration is IMethodElement; }
		}
		/// <summary>
		/// True when the text names a variable whose type is implied by its initializer.
		/// </summary>
		public bool HoldsImplicitVariableName
		{
			get
			{
				BaseVariable variable = Declaration as BaseVariable;
				return variable != null && variable.IsImplicit;
			}
		}
	}

	public class ClipboardChangedEventArgs : EventArgs
	{
		ClipboardEntry _Details;

		public ClipboardChangedEventArgs(ClipboardEntry details)
		{
			_Details = details;
		}

		public ClipboardEntry Details
		{
			get { return _Details; }
		}
	}
}
