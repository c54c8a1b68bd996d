/*
 * Static helpers for a variable refactoring: they find the variable around a code element, check
 * that the caret or selection is on its name, type or as-clause, build new declaration text, and
 * put that text into the document. MakeExplicit builds a fresh Variable, Const or
 * InitializedVariable node and renders it through GetVariableCode. ReplaceDeclaration deletes an
 * element's text and inserts given text at its start. GetVariableName embeds a caret marker in a
 * name so that inserted text can carry the caret's position within the name. The class holds no
 * state, and its private constructor prevents instances.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;

using DC = DevExpress.SolriNex.Core.SolriNex;

namespace Refactor_AnonymousTypes
{
    public sealed class VariableHelper
    {
        public const string STR_Object = "Object";
        public const string STR_Var = "var";

        private VariableHelper() { }

        #region Lookup

        public static ImplicitVariable GetImplicitVariable(LanguageElement element)
        {
            if (element == null) return null;

            var node = element as ImplicitVariable;
            // When the element is not itself an ImplicitVariable, the nearest ImplicitVariable
            // ancestor is used, giving null if there is none.
            if (node == null)
                node = element.GetParent(LanguageElementType.ImplicitVariable) as ImplicitVariable;
            return node;
        }

        /// <summary>
        /// The variable the element is, or the one whose declaration holds it.
        /// </summary>
        public static Variable GetActiveVariable(LanguageElement element)
        {
            if (element == null) return null;

            var node = element as Variable;
            // The enclosing statement or variable is cast, so the result is null when that parent
            // is a statement that is not a Variable.
            if (node == null)
                node = element.GetParentStatementOrVariable() as Variable;
            return node;
        }

        #endregion

        #region Generation
        public static string GetVariableCode(LanguageElement element)
        {
            string code = DC.Language.GenerateElement(element);
            // The generated text ends with a line terminator, and it is removed so the declaration
            // text does not end in a line break.
            return DC.StrUtil.RemoveLastLineTerminator(code);
        }

        public static string GetVariableName(Variable variable)
        {
            if (variable == null) return string.Empty;
            var point = DC.Caret.SourcePoint;
            var range = variable.NameRange;
            // This is the caret's position relative to the name. For example, if "count" starts at
            // offset 10 and the caret is at 12, the offset is 2 and the result is "co" + marker +
            // "unt". A caret before or after the name is clamped to the name's start or end.
            int offset = point.Offset - range.Start.Offset;
            string name = variable.Name;
            if (offset < 0)
                offset = 0;
            if (offset > name.Length)
                offset = name.Length;
            return name.Insert(offset, Constants.TextCommands.Caret);
        }

        #endregion

        #region Implicit
        public static bool IsImplicitVariable(InitializedVariable variable)
        {
            return variable is ImplicitVariable;
        }
        #endregion

        #region Validate
        public static bool IsValidSelection(Variable variable, TextViewSelection selection, SourcePoint caret)
        {
            if (variable == null)           return false;
            if (selection == null)          return false;
            
            // When there is a selection, only a selection exactly covering the name counts. Caret
            // checks apply only when nothing is selected.
            if (selection.Exists)   return selection.LogicalRange == variable.NameRange;

            SourceRange nameRange = variable.NameRange;
            SourceRange typeRange = variable.TypeRange;
            // When the declaration has no type range, the range of its first word is checked
            // instead.
            if (typeRange.IsEmpty) typeRange = DC.Source.GetStartWordRange(variable);
            if (nameRange.Contains(caret) || typeRange.Contains(caret))
                return true;
            
            SourceRange asRange = variable.AsRange;
            // The as-clause is checked only when the declaration has one.
            return (!asRange.IsEmpty && asRange.Contains(caret));
        }

        public static bool IsValidVariable(InitializedVariable variable)
        {
            if (variable == null)                           return false;
            // A variable qualifies only when it has both an initializer expression and a type
            // reference.
            if (variable.Expression == null)                return false;
            if (variable.MemberTypeReference == null)       return false;
            return true;
        }

        #endregion

        #region Insertion

        public static string MakeExplicit(Variable active, string name, TypeReferenceExpression type, Expression expr)
        {
            if (DC.StrUtil.IsNullOrEmpty(name) || type == null)
                return string.Empty;

            Variable variable;
            // Without an initializer, the result is a plain Variable. A const source keeps const
            // form, and any other source becomes an InitializedVariable.
            if (expr == null)
                variable = new Variable();
            else if (active != null && active.IsConst)
            {
                variable = new Const();
                ((Const)variable).Expression = expr;
            }
            else
            {
                variable = new InitializedVariable();
                ((InitializedVariable)variable).Expression = expr;
            }
            variable.Name = name;
            variable.MemberTypeReference = type;

            if (active != null)
                variable.IsDetailNode = active.IsDetailNode;
            // Visibility is copied only from fields with non-default visibility. Other cases keep
            // the new node's own default.
            if (active != null && active.IsField && !active.IsDefaultVisibility)
                variable.Visibility = active.Visibility;
            if (active != null && active.HasArrayNameModifiers)
                variable.ArrayNameModifiers.AddRange(active.ArrayNameModifiers);

            return GetVariableCode(variable);
        }

        public static void ReplaceDeclaration(TextDocument document, LanguageElement variable, string newVariable)
        {
            if (document == null || variable == null || DC.StrUtil.IsNullOrEmpty(newVariable))
                return;

            // The range is copied before the text is deleted, and that copy's start marks where
            // the new declaration is inserted.
            SourceRange range = variable.Range.Clone();
            document.DeleteText(range);
            DC.TextExpansions.Insert(document, range.Start, newVariable, false, true);
        }
        #endregion
    }
}
