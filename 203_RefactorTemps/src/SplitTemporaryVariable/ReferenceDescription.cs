/*
 * Wraps one reference to the variable being split with its replacement name and a MakeReplacement
 * flag that starts true and can be cleared to leave the reference unchanged.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;

namespace Refactor_Temps.SplitTemporaryVariable{
	public class ReferenceDescription{
		#region Locals
        private LanguageElement _Reference;
        private string _NewName;
        private bool _IsActive;
        private bool _MakeReplacement;
		#endregion

		public ReferenceDescription(LanguageElement element, string newName, ILinkedIdentifierList linksList)
		{
			_Reference = element;
			_NewName = newName;
			// True when the caret lies inside the reference's range; a null element counts as
			// inactive.
			_IsActive = GetActivity(element);
			_MakeReplacement = true;
		}

		private bool GetActivity(LanguageElement element)
		{
			if (element == null)
				return false;

			return element.Range.Contains(SolriNex.Caret.SourcePoint);
		}

		private string Cursor
		{
			get
			{
				return SolriNex.TextCommands.Format("Cursor");
			}
		}

		private string BlockAnchor
		{
			get
			{
				return SolriNex.TextCommands.Format("BlockAnchor");
			}
		}

		#region Public properties
		public LanguageElement Reference
		{
			get
			{
				return _Reference;
			}
		}
		/// <summary>
		/// RefactorExecutor collects only ranges whose flag is still true.
		/// </summary>
		public bool MakeReplacement
		{
			get
			{
				return _MakeReplacement;
			}
			set
			{
				_MakeReplacement = value;
			}
		}

		public string NewName
		{
			get
			{
				return _NewName;
			}
			set
			{
				_NewName = value;
			}
		}	
		#endregion
	}
}
