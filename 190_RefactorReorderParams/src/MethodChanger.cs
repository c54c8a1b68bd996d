/*
 * Runs a parameter-reordering edit on one method through three linked views of it: its XML doc
 * comment, its declaration header and its body, all tied to one CodeEditor on the method's source
 * file. The constructor builds these views, pulls header and body apart if their ranges touch, and
 * saves references. Callers then move the active parameter or change the whole signature. Each
 * such edit rewrites the declaration, then reorders the doc comment and passes the return
 * parameter to the body. ApplyTemporaryChanges writes the pending text into the editor,
 * ApplyChanges commits it through the editor, and ClearFields releases every view and sets all
 * four view fields to null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.General;

namespace Refactor_ReorderParams
{
	public class MethodChanger
	{
		private CodeEditor       _CodeEditor;
		
		private XmlCommentRange  _XmlCommentRange;
		private MethodDeclaration _MethodDeclaration;
		private MethodCode        _MethodCode;

		private string			_InitialExpansion;
		/// <summary>
		/// Both flags are reset at the start of each MoveActiveParameter call.
		/// ApplyTemporaryChanges reads them to decide which ranges to write back.
		/// </summary>
		private bool	_HeaderWasChanged;
		private bool	_CodeWasChanged;

		public MethodChanger(Method method)
		{
			string lLanguage = SolriNex.Language.Active;
			ProjectElement lProject = method.Project;
			SourceFile file = method.FileNode;
			// The editor is opened by file name, so a method without a source file is rejected
			// here, before any editing starts.
			if(file == null)
			{
				throw new ArgumentNullException("file is null.", "file");
			}

			_InitialExpansion = RefactorUtils.GetElementText(method);
			_CodeEditor = new CodeEditor(lLanguage, lProject, file.Name);

			_XmlCommentRange = XmlCommentRange.FromMethod(_CodeEditor, method);
			_MethodDeclaration = MethodDeclaration.FromMethod(_CodeEditor, method);
			_MethodCode = MethodCode.FromMethod(_MethodDeclaration, method);
			// If the header's paste range ends exactly where the body's begins, a space is
			// inserted between them. Both views are then rebuilt from the re-parsed method, so the
			// two ranges no longer share a boundary point.
			if(RangesAreSplitted(_MethodDeclaration, _MethodCode))
			{
				CorrectMethodSettings(ref _MethodDeclaration, ref _MethodCode);
			}

			// The body's return variable name is handed to the declaration only when the body both
			// defines that variable and has a range for it.
			if(_MethodCode != null && _MethodCode.ReturnVariableIsDefined &&
				_MethodCode.ReturnVariableRange != null)
			{
				_MethodDeclaration.SetReturnVariableName(_MethodCode.ReturnVariableName);
			}
			
			_MethodDeclaration.ChangeName = true;

			// References are saved before any text is changed.
			SaveAllReferences();
		}

		private bool RangesAreSplitted(MethodDeclaration header, MethodCode code)
		{
			if(header == null || code == null)
				return false;

			SourceRange headerRange = header.CodeRange.PasteRange;
			SourceRange codeRange = code.CodeRange.PasteRange;
			if(headerRange.IsEmpty || codeRange.IsEmpty)
				return false;
			// Only two non-empty ranges that meet exactly count as split. A header ending at
			// column 20 and a body starting at column 20 of the same line qualify.
			return (headerRange.End == codeRange.Start);
		}

		private void CorrectMethodSettings(ref MethodDeclaration header, ref MethodCode code)
		{
			TextDocument doc = _CodeEditor.TextDocument;
			if(doc == null)
				return;

			SourcePoint insertPoint = header.CodeRange.PasteRange.End;
			string addedStr = " ";
			doc.InsertText(insertPoint, addedStr);
			// The re-parse makes the active method reflect the inserted character. If there is no
			// document or no active method, header and code keep their old values.
			SolriNex.Source.ParseIfTextChanged();// parse with added " " char

			Method newMethod = RefactorUtils.GetActiveMethod();
			if(newMethod == null)
				return;

			header = MethodDeclaration.FromMethod(_CodeEditor, newMethod);
			code = MethodCode.FromMethod(header, newMethod);
		}

		private void SaveAllReferences()
		{
			if(_CodeEditor == null)
				return;
			_CodeEditor.SaveReferences();
		}

		private void UpdateXmlDocComment()
		{
			if(_XmlCommentRange == null || _MethodDeclaration == null)
				return;
			StringCollection plist;
			string returnParam;
			ReturnParamOperation retOp = _MethodDeclaration.GetReturnParamOperation();
			_MethodDeclaration.GetParameterNames(out plist, out returnParam);
			// The doc comment receives the parameter names in the declaration's current order,
			// together with the return parameter name and operation.
			_XmlCommentRange.ChangeParamsOrder(plist, returnParam, retOp);
		}

		private void InvalidateMethodCodeRange()
		{
			if(_MethodCode == null || 
				_MethodCode.CodeRange.PasteRange == SourceRange.Empty)
			{
				return;
			}
			SourceRange invRange = _MethodCode.CodeRange.PasteRange;
			try
			{
				_CodeEditor.TextView.Invalidate(invRange);
			}
			catch(Exception exc)
			{
				Log.SendError(String.Format(
"ParamReorder : Exception occured while invalidating of the SourceRange({0}) of the TextView. Exception : {1}", invRange, exc.Message));
				// If invalidating just the body range throws, the error is logged and the whole
				// view is invalidated instead.
				_CodeEditor.TextView.Invalidate();
			}
		}

		private void ClearCodeChanges()
		{
			if(_MethodCode == null)
				return;
			_MethodCode.CodeRange.ClearCodeChanges();
		}

		private void DisplayCodeChanges(int[] forbiddedLines)
		{
			if(_MethodCode == null)
				return;
			_MethodCode.CodeRange.DisplayCodeChanges(forbiddedLines);
		}

		private void RefreshCodeChanges(int[] forbiddedLines)
		{
			// Old markers are cleared first so that markers from an earlier pass don't pile up.
			ClearCodeChanges();
			DisplayCodeChanges(forbiddedLines);
		}

		private string GetExpansion()
		{
			// The result joins doc comment, header and body, in that order, each followed by CRLF.
			// Any view that is null is skipped.
			StringBuilder expBuilder = new StringBuilder();
			if(_XmlCommentRange != null)
			{
				expBuilder.Append(_XmlCommentRange.CodeRange.Text + "\r\n");
			}
			if(_MethodDeclaration != null)
			{
				expBuilder.Append(_MethodDeclaration.CodeRange.Text + "\r\n");
			}
			if(_MethodCode != null)
			{
				expBuilder.Append(_MethodCode.CodeRange.Text + "\r\n");
			}

			return expBuilder.ToString();
		}


		public void MoveActiveParameter(MoveDirection direction, int positionsCount)
		{
			MoveActiveParameter(direction, positionsCount, true);
		}

		/// <summary>
		/// A step counts toward positionsCount only if the active parameter's index changed, or
		/// always when useEmptyShift is true. Without useEmptyShift, three steps in a row with no
		/// movement end the loop. For example, with positionsCount 2 and a parameter that never
		/// moves, forbiddenMoving goes 1, 2, 3 and the loop breaks.
		/// </summary>
		public void MoveActiveParameter(MoveDirection direction, int positionsCount, bool useEmptyShift)
		{
			_HeaderWasChanged = false;
			_CodeWasChanged = false;
			int c = 0, forbiddenMoving = 0;
			while(c < positionsCount)
			{
				if((ActiveParameterPosition == SelectorPosition.First && 
					direction == MoveDirection.Right) || 
					(ActiveParameterPosition == SelectorPosition.Last && 
					direction == MoveDirection.Left))
				{
					break;
				}
				// With no parameter selected the method returns at once. Flags set by earlier
				// steps of this call are kept.
				if(ActiveParameterPosition == SelectorPosition.NonParameter)
				{
					return;
				}


				int oldPosition = _MethodDeclaration.ParamDeclarations.Find(_MethodDeclaration.ActiveParameter);
				_MethodDeclaration.MakeReordering(direction);
				// Both flags are sticky: once any step in this call changes the header or the
				// code, they stay true.
				if(!_HeaderWasChanged)
				{
					_HeaderWasChanged = _MethodDeclaration.ExpansionWasChanged;
				}
				if(!_CodeWasChanged)
				{
					_CodeWasChanged = _MethodDeclaration.NeedToChangeCode;
				}
				UpdateXmlDocComment();

				if(_MethodCode != null && _MethodDeclaration.NeedToChangeCode)
				{
					_MethodCode.SetReturnParameter(_MethodDeclaration.ReturnParameter);
				}
				int newPosition = _MethodDeclaration.ParamDeclarations.Find(_MethodDeclaration.ActiveParameter);
				if(newPosition != oldPosition || useEmptyShift)
				{
					c++;
					forbiddenMoving = 0;
				}
				else
				{
					forbiddenMoving++;
				}

				if(forbiddenMoving > 2)
				{
					break;
				}
				
			}
		}

		/// <summary>
		/// The change flags are left as they are here, so a later ApplyTemporaryChanges acts on the
		/// flags from the last MoveActiveParameter call.
		/// </summary>
		public void ChangeSignature(string newMethodName, int newReturnParameterNumber, 
			ArrayList newParamsOrder)
		{
			_MethodDeclaration.ChangeSignature(newMethodName, 
				newReturnParameterNumber, newParamsOrder);

			UpdateXmlDocComment();

			if(_MethodCode != null && _MethodDeclaration.NeedToChangeCode)
			{
				_MethodCode.SetReturnParameter(_MethodDeclaration.ReturnParameter);
			}
		}

		public void ApplyTemporaryChanges()
		{
			if(_HeaderWasChanged)
			{
				_MethodDeclaration.CodeRange.ChangeInCode();

				if(_XmlCommentRange != null)
				{
					_XmlCommentRange.CodeRange.ChangeInCode();
				}
			}

			if(_MethodCode != null && _CodeWasChanged)
			{
				// The header's range borders are held while the body is rewritten and released in
				// finally, even if the rewrite throws. Afterwards the body range is invalidated so
				// it is redrawn. The header's start line is passed as the one line where change
				// markers are not shown.
				_MethodDeclaration.CodeRange.FixRangeBorders();
				try
				{
					_MethodCode.CodeRange.ChangeInCode();
					RefreshCodeChanges(new int[]{_MethodDeclaration.CodeRange.PasteRange.Start.Line});
				}
				finally
				{
					_MethodDeclaration.CodeRange.UnFixRangeBorders();
					InvalidateMethodCodeRange();
				}
			}
		}

		public void ApplyChanges()
		{
			// Commits all editor changes and restores links by changing them.
			_CodeEditor.ChangeInCode(true, LinkRestoreMode.ChangeLinks);
		}

		public void ClearFields()
		{
			// Markers are cleared first because ClearCodeChanges needs _MethodCode, which is set
			// to null below.
			ClearCodeChanges();

			if(_XmlCommentRange != null)
				_XmlCommentRange.ClearFields();
			if(_MethodDeclaration != null)
				_MethodDeclaration.ClearFields();
			if(_MethodCode != null)
				_MethodCode.ClearFields();
			if(_CodeEditor != null)
				_CodeEditor.ClearFields();

			_XmlCommentRange = null;
			_MethodDeclaration = null;
			_MethodCode = null;
			_CodeEditor = null;
		}

		public string Expansion
		{
			get
			{ 
				return GetExpansion(); 
			}
		}
		public CodeEditor CodeEditor
		{
			get{ return _CodeEditor; }
		}
		public XmlCommentRange XmlCommentRange
		{
			get{ return _XmlCommentRange; }
		}
		public MethodDeclaration MethodDeclaration
		{
			get{ return _MethodDeclaration; }
		}
		public MethodCode MethodCode
		{
			get{ return _MethodCode; }
		}

		public bool CodeIsEqualToInitial
		{
			get
			{
				if(_MethodCode == null)
					return false;

				string codeStr = _MethodCode.CodeRange.SaveText;
				string currentStr = _MethodCode.CodeRange.Text;
				// Saved and current body text are compared with leading and trailing whitespace
				// ignored. The result is false when there is no body.
				return (codeStr.Trim() == currentStr.Trim());
			}
		}

		public SelectorPosition ActiveParameterPosition
		{
			get
			{
				if(_MethodDeclaration == null)
					return SelectorPosition.NonParameter;
				return _MethodDeclaration.ActiveParameterPosition;
			}
		}
		public SourceRange ActiveParamenterRange
		{
			get
			{ 
				// With no declaration, an empty range is returned instead of throwing.
				if(_MethodDeclaration == null)
					return SourceRange.Empty;
				else
				{
					return _MethodDeclaration.GetActiveParamenterRange(); 
				}
			}
		}
	}
}
