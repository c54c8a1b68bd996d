/*
 * Carries one structure change of a file to event handlers. The path, level, change kind and
 * visibility are fixed by the constructor and only readable afterwards. The two element properties
 * have setters and are filled in after construction.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A change of the structure of a file: an element added (NewElement), removed
	/// (ModifiedElement), or changed (both).
	/// </summary>
	public class StructureChangedEventArgs : EventArgs
	{
		string _Path;
		LevelType _Level;
		ChangeType _Change;
		VisibilityType _Visibility;
		IElement _NewElement;
		IElement _ModifiedElement;

		/// <summary>
		/// Leaves NewElement and ModifiedElement null; they stay null until assigned through their
		/// setters, so a handler must allow for either being null.
		/// </summary>
		public StructureChangedEventArgs(string path, LevelType level, ChangeType change, VisibilityType visibility)
		{
			_Path = path;
			_Level = level;
			_Change = change;
			_Visibility = visibility;
		}

		public string Path
		{
			get { return _Path; }
		}
		public LevelType Level
		{
			get { return _Level; }
		}
		public ChangeType Change
		{
			get { return _Change; }
		}
		public VisibilityType Visibility
		{
			get { return _Visibility; }
		}
		public IElement NewElement
		{
			get { return _NewElement; }
			set { _NewElement = value; }
		}
		public IElement ModifiedElement
		{
			get { return _ModifiedElement; }
			set { _ModifiedElement = value; }
		}
	}
}
