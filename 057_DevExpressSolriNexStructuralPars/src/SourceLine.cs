/*
 * SourceLine pairs the SourcePoint where a line starts with the line's text, and
 * SourceLineCollection is a typed list of such lines built on CollectionBase. Lookups in the
 * collection match by object reference, not by position or text.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	#region SourceLine
	public class SourceLine {
		SourcePoint _Start;
		string _Text;

		#region Constructors
		/// <summary>
		/// A line made with no arguments starts with empty text rather than null, at
		/// SourcePoint.Empty.
		/// </summary>
		public SourceLine() {
			_Text = String.Empty;
			_Start = SourcePoint.Empty;
		}

		public SourceLine(int line, int offset)
			: this(line, offset, String.Empty) {
		}

		public SourceLine(int line, int offset, string text) {
			this._Text = text;
			_Start = new SourcePoint(line, offset);
		}

		public SourceLine(SourcePoint point, string text) {
			this._Text = text;
			_Start = point;
		}
		#endregion

		#region Properties

		public SourcePoint Start {
			get {
				return _Start;
			}
			set {
				if (_Start == value) return;
				_Start = value;
			}
		}

		public string Text {
			get {
				return _Text;
			}
			set {
				if (_Text == value) return;
				_Text = value;
			}
		}
		#endregion
	}
	#endregion

	#region SourceLineCollection
	public class SourceLineCollection : CollectionBase {
		public int Add(SourceLine aSourceLine) {
			return (List.Add(aSourceLine));
		}

		/// <summary>
		/// Matching uses ==, which SourceLine does not overload, so this finds the same instance
		/// rather than an equal line, and returns -1 if it is absent.
		/// </summary>
		public int IndexOf(SourceLine aSourceLine) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i] == aSourceLine) {
					return i;
				}
			}

			return -1;
		}

		public void Insert(int index, SourceLine aSourceLine) {
			List.Insert(index, aSourceLine);
		}

		public void Remove(SourceLine aSourceLine) {
			List.Remove(aSourceLine);
		}

		/// <summary>
		/// Find returns the argument itself when that instance is in the list, and null otherwise,
		/// so Contains(null) is false even when a null entry is stored.
		/// </summary>
		public SourceLine Find(SourceLine aSourceLine) {
			foreach (SourceLine Itm in this) {
				if (Itm == aSourceLine)
					return Itm;
			}
			return null;
		}

		public bool Contains(SourceLine aSourceLine) {
			return this.Find(aSourceLine) != null;
		}

		public SourceLine this[int index] {
			get {
				return (SourceLine)List[index];
			}
			set {
				List[index] = value;
			}
		}
	}
	#endregion
}
