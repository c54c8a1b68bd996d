using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for text expansions (SolriNex.TextExpansions): it hands expansions to
	/// the text expansion engine that a system plug-in registers (SolriNex.Interfaces), which
	/// inserts the text with its text commands, links and fields, formatted if asked.
	/// </summary>
	public sealed class TextExpansionServices : Service
	{
		internal TextExpansionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "TextExpansions"; }
		}

		static ITextExpansionEngine Engine
		{
			get
			{
				ITextExpansionEngine engine = SolriNex.Interfaces.ExpansionEngine;
				if (engine == null)
					throw new InvalidOperationException("No text expansion engine is registered.");
				return engine;
			}
		}

		/// <summary>
		/// Inserts the expansion at the point of the document and gives the range it covers.
		/// </summary>
		public SourceRange Insert(TextDocument document, SourcePoint insertionPoint, string expansion, bool allowCancel, bool format)
		{
			return Engine.Insert(document, insertionPoint, expansion, allowCancel, format);
		}

		/// <summary>
		/// Inserts the expansion at the point of the document, unformatted (its callers format the range
		/// it gives).
		/// </summary>
		public SourceRange Insert(TextDocument document, SourcePoint insertionPoint, string expansion)
		{
			return Insert(document, insertionPoint, expansion, false, false);
		}

		public SourceRange Insert(TextDocument document, SourcePoint insertionPoint, string expansion, bool format)
		{
			return Insert(document, insertionPoint, expansion, false, format);
		}

		/// <summary>
		/// Inserts expansions[i] at insertionPoints[i] and gives the range of each.
		/// </summary>
		public SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format)
		{
			return Engine.Insert(document, insertionPoints, expansions, allowCancel, format);
		}

		readonly TextExpansionVariables _Variables = new TextExpansionVariables();

		public TextExpansionVariables Variables
		{
			get { return _Variables; }
		}

		/// <summary>
		/// Inserts the expansion at the caret of the active document, formatted.
		/// </summary>
		public SourceRange Insert(string expansion)
		{
			return Insert(expansion, true);
		}

		/// <summary>
		/// Inserts the expansion at the caret of the active document.
		/// </summary>
		public SourceRange Insert(string expansion, bool format)
		{
			return Insert(expansion, false, format);
		}

		public SourceRange Insert(string expansion, bool allowCancel, bool format)
		{
			return Insert(SolriNex.Documents.ActiveTextDocument, SolriNex.Caret.SourcePoint, expansion, allowCancel, format);
		}

		public void BeginExpansion()
		{
			Engine.BeginExpansion();
		}

		public void EndExpansion()
		{
			Engine.EndExpansion();
		}

		public void CancelExpansion()
		{
			Engine.CancelExpansion();
		}

		/// <summary>
		/// Whether an expansion is open now; false while no engine is registered.
		/// </summary>
		public bool IsExpanding
		{
			get
			{
				ITextExpansionEngine engine = SolriNex.Interfaces.ExpansionEngine;
				return engine != null && engine.IsExpanding;
			}
		}

		public TextExpansionHelper CurrentHelper
		{
			get
			{
				ITextExpansionEngine engine = SolriNex.Interfaces.ExpansionEngine;
				return engine == null ? null : engine.CurrentHelper;
			}
		}
	}
}
