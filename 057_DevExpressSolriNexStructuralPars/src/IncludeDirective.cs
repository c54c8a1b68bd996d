/*
 * A directive that holds an include expression, a file path and a system-file flag. Parsing is
 * inherited from CompilerDirective, and Clone creates an IncludeDirective before CloneDataFrom
 * runs.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class IncludeDirective : CompilerDirective {
		private string _Expression;
		/// <summary>
		/// FilePath starts as an empty string while Expression starts null.
		/// </summary>
		private string _FilePath = String.Empty;
		private bool _IsSystemFile;
		public IncludeDirective() {
			// A new instance counts as a system file until the flag is set otherwise.
			_IsSystemFile = true;
		}

		#region Public Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.IncludeDirective; } }

		public string Expression { 
			get { return _Expression; } 
			set { _Expression = value; } 
		}
		public bool IsSystemFile { 
			get { return _IsSystemFile; } 
			set { _IsSystemFile = value; } 
		}
		public string FilePath { 
			get { return _FilePath; } 
			set { _FilePath = value; } 
		}
		#endregion Public Properties

		#region Overrides
		public override BaseElement Clone(ElementCloneOptions options) {
			IncludeDirective clone = new IncludeDirective();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
	}
}
