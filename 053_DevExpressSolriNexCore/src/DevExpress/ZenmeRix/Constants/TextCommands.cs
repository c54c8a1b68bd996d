/*
 * Turns each Str.TextCommand name into command text by calling SolriNex.TextCommands.Format and
 * returning its result. Commands with no argument are exposed as properties that call Format on
 * every read. Commands that take a name or description are static methods that pass those values
 * on as extra arguments. Selected and SelectedLink build their result by joining these pieces
 * rather than calling Format directly.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace DevExpress.ZenmeRix.Constants
{
	using SolriNex = global::DevExpress.SolriNex.Core.SolriNex;
	using TextCommand = global::DevExpress.ZenmeRix.Constants.Str.TextCommand;

	/// <summary>
	/// Builds template command text by passing the Str.TextCommand names to
	/// SolriNex.TextCommands.Format. Each call produces fresh text, so the results can be
	/// concatenated into one template.
	/// </summary>
	public sealed class TextCommands
	{
		/// <summary>
		/// Every member is static, and the private constructor means no instance can be created
		/// from outside.
		/// </summary>
		private TextCommands() {}
    

		public static string Link(string name)
		{
			return SolriNex.TextCommands.Format(TextCommand.Link, name);
		}    

		public static string TextLink(string name)
		{
			return SolriNex.TextCommands.Format(TextCommand.TextLink, name);
		}    

		public static string TypeLink(string name)
		{
			return SolriNex.TextCommands.Format(TextCommand.TypeLink, name);
		}    

        public static string MultiLink(string name)
        {
            return SolriNex.TextCommands.Format(TextCommand.MultiLink, name);
        }    

		/// <summary>
		/// Joins two steps. SelectedLink("x") returns Caret + Link("x") + BlockAnchor.
		/// </summary>
		public static string SelectedLink(string name)
		{
			return Selected(Link(name));
		}    

		/// <summary>
		/// Places the Caret command before the text and the BlockAnchor command after it. Each
		/// getter calls Format again, so both surrounding commands are rebuilt on every call, and
		/// the text argument is inserted unchanged.
		/// </summary>
		public static string Selected(string text)
		{
			return TextCommands.Caret + text + TextCommands.BlockAnchor; 
		}

		/// <summary>
		/// Returns exactly what SelectedLink returns for the same name.
		/// </summary>
		public static string FormatName(string name)
		{
			return SelectedLink(name);
		}    
        
		/// <summary>
		/// The two overloads pass Format one or two arguments. This form emits the command with no
		/// name at all.
		/// </summary>
		public static string StoreInsertionPoint()
		{
			return SolriNex.TextCommands.Format(TextCommand.StoreInsertionPoint);
		}

		public static string StoreInsertionPoint(string name)
		{
			return SolriNex.TextCommands.Format(TextCommand.StoreInsertionPoint, name);
		}    
        

		/// <summary>
		/// Returns the Caret command, not the TextCommand.Cursor name, so older callers get the
		/// same text as Caret.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][System.Obsolete("Use Caret instead.")]
		public static string Cursor
		{
			get { return TextCommands.Caret; }
		}
    
		public static string Caret
		{
			get { return SolriNex.TextCommands.Format(TextCommand.Caret); }
		}
    
		public static string BlockAnchor
		{
			get { return SolriNex.TextCommands.Format(TextCommand.BlockAnchor); }
		}
	
		public static string GotoCutPoint
		{
			get { return SolriNex.TextCommands.Format(TextCommand.GotoCutPoint); }
		}
	
		public static string GotoInsertionPoint
		{
			get { return SolriNex.TextCommands.Format(TextCommand.GotoInsertionPoint); }
		}
	
		public static string BeginFormat
		{
			get { return SolriNex.TextCommands.Format(TextCommand.BeginFormat); }
		}
	
		public static string EndFormat
		{
			get { return SolriNex.TextCommands.Format(TextCommand.EndFormat); }
		}
	
		public static string HardMarker
		{
			get { return SolriNex.TextCommands.Format(TextCommand.HardMarker); }
		}
		
		public static string Marker
		{
			get { return SolriNex.TextCommands.Format(TextCommand.Marker); }
		}
	
		public static string Field(string name)
		{
			return SolriNex.TextCommands.Format(TextCommand.Field, name);
		}    

		/// <summary>
		/// The description goes to Format as a third argument, after the name. FieldStart and
		/// FieldEnd follow the same pattern, with the description as their only extra argument.
		/// </summary>
		public static string Field(string name, string description)
		{
			return SolriNex.TextCommands.Format(TextCommand.Field, name, description);
		}    
        

		public static string FieldStart()
		{
			return SolriNex.TextCommands.Format(TextCommand.FieldStart);
		}
        
		public static string FieldStart(string description)
		{
			return SolriNex.TextCommands.Format(TextCommand.FieldStart, description);
		}
    

		public static string FieldEnd()
		{
			return SolriNex.TextCommands.Format(TextCommand.FieldEnd);
		}
        
		public static string FieldEnd(string description)
		{
			return SolriNex.TextCommands.Format(TextCommand.FieldEnd, description);
		}
        
        
		public static string Target
		{
			get { return SolriNex.TextCommands.Format(TextCommand.Target); }
		}
        
		public static string FinalTarget
		{
			get { return SolriNex.TextCommands.Format(TextCommand.FinalTarget); }
		}
        
		public static string FinalTargetStart
		{
			get { return SolriNex.TextCommands.Format(TextCommand.FinalTargetStart); }
		}
        
		public static string FinalTargetEnd
		{
			get { return SolriNex.TextCommands.Format(TextCommand.FinalTargetEnd); }
		}
        
        
		public static string ClearFields
		{
			get { return SolriNex.TextCommands.Format(TextCommand.ClearFields); }
		}
	}
}
