/*
 * Shared pieces for extract method: option enums, an immutable snapshot of a source cut, a
 * comparer that orders language elements, and helpers that recognise editor cut and paste commands
 * by name.
 */
namespace Refactor_Extractions {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.Refactor.Core;
	using EnvDTE;
	
	public enum InsertNewLine {None, Before, After, BeforeAndAfter};
	public enum VariablePosition{ NearFirstUse, TopOfCurrentBlock, UsePicker };
	public enum ReturnParam { FirstOut, LastOut, FirstAssignOut, LastAssignOut };
	public enum ParamDirection { In, Out, Ref, Return }; 
	/// <summary>
	/// Pairs the element being edited and its code with the selection's range and text; all fields
	/// are readonly and set only by the constructor.
	/// </summary>
	public struct SourceTreeCut {
		public readonly LanguageElement	Target;
		public readonly SourceRange		SelectionRange;
		public readonly string				SelectionCode;
		public readonly string				TargetCode;
		public SourceTreeCut(LanguageElement target, string targetCode, SourceRange selectionRange, string selectionCode){
			Target			= target;
			TargetCode		= targetCode;
			SelectionRange	= selectionRange;
			SelectionCode	= selectionCode;
		}
	}
	public class ReferenceBeforeAssignmentComparer : IComparer {
		#region IComparer Members
		/// <summary>
		/// Orders elements by start position, except when both sit in the same assignment: the
		/// assigned left side then sorts after the other. In x = x + 1 the read on the right comes
		/// before the write, although it starts later. Null sorts first.
		/// </summary>
		public int Compare(object x, object y) {
			LanguageElement a	= x as LanguageElement;
			LanguageElement b	= y as LanguageElement;
			if(a == null && b == null) return 0;
			if(a == null) return -1;
			if(b == null) return 1;
			if(a == b) return 0;
			LanguageElement parentA	= a.GetParentStatementOrVariable();
			LanguageElement parentB	= b.GetParentStatementOrVariable();
			if(parentA == parentB && parentA is Assignment) {
				Assignment assignment	= (Assignment)parentA;
				if(assignment.LeftSide == a)
					return 1;
				if(assignment.LeftSide == b)
					return -1;
			}
			SourcePoint aStart	= a.Range.Start;
			return aStart.CompareTo(b.Range.Start);
		}
		#endregion
	}
	/// <summary>
	/// Names are compared exactly, so case matters; a null command counts as neither cut nor paste.
	/// </summary>
	public sealed class VsCommandsHelper {
		const string STR_EditCut	= "Edit.Cut";
		const string STR_EditPaste	= "Edit.Paste";
		VsCommandsHelper(){ }
		public static bool IsCutCommand(string name){
			return name == STR_EditCut;
		}
		public static bool IsCutCommand(Command command){
			if(command == null) return false;
			return IsCutCommand(command.Name);
		}
		public static bool IsPasteCommand(string name){
			return name == STR_EditPaste;
		}
		public static bool IsPasteCommand(Command command){
			if(command == null) return false;
			return IsPasteCommand(command.Name);
		}
	}
}
