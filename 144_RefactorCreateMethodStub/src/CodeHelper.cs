/*
 * Builds a statement that throws a new System.NotImplementedException. When the type resolves in
 * the source model, its reference is simplified for the target file; otherwise a bare type name is
 * used. Optionally the statement is rendered as code between text-command markers and returned as
 * a snippet element.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace Refactor_CreateMethodStub
{
	#region Deprecated

	[System.Obsolete("Deprecated. Do not use.")]
	internal sealed class CodeHelper
	{
		private CodeHelper() { }

		public static LanguageElement GetThrowStatement(SourceFile targetFile)
		{
			// Passing false makes the overload return the Throw node itself.
			return GetThrowStatement(targetFile, false);
		}
		public static LanguageElement GetThrowStatement(SourceFile targetFile, bool useTextFields)
		{
			Throw tThrow = new Throw();

			// Joining with the active language's type access operator keeps the qualified name
			// valid for that language.
			string strFullTypeName = "System" + SolriNex.Language.TypeAccessOperator + "NotImplementedException";

			TypeReferenceExpression exprTypeReference = null;
			if (targetFile != null)
			{
				ITypeElement type = SolriNex.Source.FindType(strFullTypeName);
				if (type != null)
				{
					// Create a reference, and simplify...
					TypeReferenceExpression exprFullTypeReference = SourceModelUtils.CreateTypeReference(type);
					if (exprFullTypeReference != null)
						exprTypeReference = SourceModelUtils.SimplifyTypeReference(targetFile, exprFullTypeReference);
				}
			}

			// Reached when targetFile is null, the type is not found, or either reference step
			// yields null.
			if (exprTypeReference == null)
			{
				// Create a simple reference...
				string strShortTypeName = SolriNex.Source.StripNamespace(strFullTypeName);
				exprTypeReference = new TypeReferenceExpression(strShortTypeName);
			}

			tThrow.Expression = new ObjectCreationExpression(exprTypeReference);

			if (useTextFields)
			{
				string strCode = SolriNex.CodeMod.GenerateCode(tThrow);
				// The generated code is placed between the final-target start and end markers and
				// followed by a CRLF.
				strCode = DevExpress.ZenmeRix.Constants.TextCommands.FinalTargetStart
					+ strCode
					+ DevExpress.ZenmeRix.Constants.TextCommands.FinalTargetEnd + "\r\n";
				return new SnippetCodeElement(strCode);
			}
			else
				return tThrow;
		}
	}
	#endregion
}
