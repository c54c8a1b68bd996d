using System;
using System.Collections;
using System.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// Writes a method's header anew in its code range, from the state of its declaration: the
	/// parameters in their new order in the place of the old list, and the return declaration (the
	/// type and name of a function) in the place of the old one; each declaration is told where its
	/// text now starts.
	/// </summary>
	public class MethodHeaderChanger
	{
		MethodDeclaration _Declaration;

		public MethodHeaderChanger(MethodDeclaration declaration)
		{
			_Declaration = declaration;
		}

		/// <summary>
		/// Where the old parameters stand in the code range: from the first to the last of them, or
		/// the empty place between the parentheses.
		/// </summary>
		void GetParamsSpan(string text, out int start, out int end)
		{
			start = -1;
			end = -1;
			foreach (ParamDeclaration declaration in _Declaration.ParamDeclarations)
			{
				if (declaration.WasReturnParameter || declaration.SavedTextRange.IsEmpty)
					continue;
				int declarationStart = SolriNex.StrUtil.ToIndex(text, declaration.SavedTextRange.Start);
				int declarationEnd = SolriNex.StrUtil.ToIndex(text, declaration.SavedTextRange.End);
				if (start < 0 || declarationStart < start)
					start = declarationStart;
				end = Math.Max(end, declarationEnd);
			}
			if (start >= 0 || _Declaration.OpenParenRange.IsEmpty)
				return;
			start = SolriNex.StrUtil.ToIndex(text, _Declaration.OpenParenRange.End);
			end = start;
		}

		ParamDeclaration FindOldReturn()
		{
			foreach (ParamDeclaration declaration in _Declaration.ParamDeclarations)
				if (declaration.WasReturnParameter)
					return declaration;
			return null;
		}

		public void ChangeCodeRange()
		{
			CodeRange codeRange = _Declaration.CodeRange;
			string text = codeRange.Text;
			int paramsStart, paramsEnd;
			GetParamsSpan(text, out paramsStart, out paramsEnd);
			if (paramsStart < 0)
				return;
			ArrayList written = new ArrayList();
			StringBuilder parameters = new StringBuilder();
			foreach (ParamDeclaration declaration in _Declaration.ParamDeclarations)
			{
				if (declaration.IsReturn || !declaration.IsVisible)
					continue;
				if (parameters.Length > 0)
					parameters.Append(", ");
				written.Add(new object[] { declaration, parameters.Length });
				parameters.Append(declaration.Text);
			}
			ParamDeclaration oldReturn = FindOldReturn();
			int returnStart = -1;
			int returnEnd = -1;
			if (oldReturn != null && !oldReturn.SavedTextRange.IsEmpty)
			{
				returnStart = SolriNex.StrUtil.ToIndex(text, oldReturn.SavedTextRange.Start);
				returnEnd = SolriNex.StrUtil.ToIndex(text, oldReturn.SavedTextRange.End);
			}
			ParamDeclaration newReturn = _Declaration.ReturnParameter;
			string returnText;
			if (newReturn != null)
				returnText = newReturn.Text;
			else if (_Declaration.CodeEditor.ActiveLanguage == "Basic")
				returnText = string.Empty;
			else
				returnText = ParamDeclaration.GetSharpDefaultReturnParamText("void", _Declaration.Name, false);
			// The later place is written first, so the earlier one keeps its index.
			bool returnFirst = returnStart >= 0 && returnStart < paramsStart;
			if (!returnFirst && returnStart >= 0)
				codeRange.SetText(returnStart, returnEnd - 1, returnText);
			codeRange.SetText(paramsStart, paramsEnd - 1, parameters.ToString());
			int shift = 0;
			if (returnFirst)
			{
				codeRange.SetText(returnStart, returnEnd - 1, returnText);
				shift = returnText.Length - (returnEnd - returnStart);
			}
			text = codeRange.Text;
			foreach (object[] entry in written)
				((ParamDeclaration)entry[0]).SetParamStartPos(SolriNex.StrUtil.ToSourcePoint(text, paramsStart + shift + (int)entry[1]));
			if (newReturn != null && returnStart >= 0)
				newReturn.SetParamStartPos(SolriNex.StrUtil.ToSourcePoint(text, returnFirst ? returnStart : returnStart + parameters.Length - (paramsEnd - paramsStart)));
		}
	}
}
