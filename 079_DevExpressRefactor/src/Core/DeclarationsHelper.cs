/*
 * Rewrites a field declaration in the active text document. It reads the variable's name and type
 * as source text and can rename it through the "FormatFieldName" string, checking for name
 * collisions. It then rebuilds the declaration with the active language's element builder and
 * writes it back over the original. A variable that shares a declaration list is cut out of that
 * list and reinserted as its own statement, while a standalone one is overwritten in place. The
 * last name produced and the end of the last edit are kept in the static FieldName and
 * FieldEndPoint, which GetPositionPointBelow later reads to pick an insertion point.
 */
#region Using Directives

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

#endregion

namespace DevExpress.Refactor.Core {
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    #region DeclarationsHelper Class

    public class DeclarationsHelper {
        /// <summary>
        /// Starts the shared state empty, so FieldEndPoint compares equal to SourcePoint.Empty
        /// until a replacement sets it.
        /// </summary>
        static DeclarationsHelper() {
            _FieldName = string.Empty;
            _FieldEndPoint = SourcePoint.Empty;
        }

        #region Private Methods

        /// <summary>
        /// Strips square brackets from the element's name, e.g. "[Next]" becomes "Next", so a
        /// bracket-escaped identifier can go through the name format; a null element yields an
        /// empty string.
        /// </summary>
        private static string GetElementName(LanguageElement element) {
            string result = string.Empty;

            if(element == null) return result;

            result = element.Name;
            result = result.Replace("[", "").Replace("]", "");

            return result;
        }
        /// <summary>
        /// The name goes through NameCollision inside the enclosing class, interface, struct or
        /// module only when "FormatFieldName" actually changed it, so an unchanged name comes back
        /// without a collision check. A null element or empty name yields an empty string.
        /// </summary>
        private static string GetUniqueName(LanguageElement element, string name) {
            string result = string.Empty;

            if(element == null || name == string.Empty) return result;
            result = SolriNex.Strings.Get("FormatFieldName", name);
           
            if(name != result) {
                LanguageElement scope = element.GetParentClassInterfaceStructOrModule();
                result = NameCollision.GetUniqueNameInsideScope(scope, result);
            }

            return result;
        }
        /// <summary>
        /// Produces the name text for the rebuilt declaration and records it in FieldName. Without
        /// conversion, the original name plus its array modifiers is returned, while FieldName
        /// keeps the bare name. With conversion, the bracket-stripped, formatted, unique name plus
        /// modifiers is both stored and returned. A WithEvents variable gets "WithEvents " only in
        /// the returned text, never in FieldName. The declaration must be a Variable.
        /// </summary>
        private static string GetFieldName(LanguageElement declaration, bool convertName) {
            string result = string.Empty;

            if(declaration == null) return result;

            // Set before branching, so FieldName is updated on both paths.
            FieldName = declaration.Name;

            if(!convertName) {
                result = FormatNameFromArrayModifiers(declaration, FieldName);
                if(((Variable)declaration).IsWithEvents) return "WithEvents " + result;
                return result;
            }

            string elementName = GetElementName(declaration);
           
            result = GetUniqueName(declaration, elementName);
            string resultWithModifiers = FormatNameFromArrayModifiers(declaration, result);
            FieldName = resultWithModifiers;
            result = resultWithModifiers;

            if(((Variable)declaration).IsWithEvents) return "WithEvents " + result;

            return result;
        }
        /// <summary>
        /// The type is copied verbatim as source text from TypeRange. An empty range or missing
        /// document yields an empty string, which makes both builders return empty and stops
        /// ReplaceField from editing anything.
        /// </summary>
        private static string GetFieldType(LanguageElement declaration) {
            if(declaration == null) return string.Empty;

            SourceRange typeRange = ((Variable)declaration).TypeRange;
            if(typeRange == SourceRange.Empty) return string.Empty;

            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return string.Empty;

            return document.GetText(typeRange);
        }
        /// <summary>
        /// Covers the element from its start to the start of its first Comment detail node, so a
        /// comment attached to the variable is left in the text; with no such comment the whole
        /// element range is used.
        /// </summary>
        private static SourceRange GetVariableRangeWithComments(LanguageElement element) {
            if(element == null) return SourceRange.Empty;

            for(int i = 0; i < element.DetailNodeCount; i++) {
                LanguageElement le = element.DetailNodes[i] as LanguageElement;
                if (le != null && le is Comment) {
                    return new SourceRange(element.Range.Start.Line, element.Range.Start.Offset, le.Range.Start.Line, le.Range.Start.Offset);
                }
            }

            return element.Range;
        }
        /// <summary>
        /// Appends the source text of every array name modifier to the name, e.g. name "items" with
        /// modifier text "()" gives "items()". Null entries are skipped, and any null argument
        /// yields an empty string.
        /// </summary>
        private static string FormatNameFromArrayModifiers(LanguageElementCollection nameModifiers, TextDocument document, string result) {
            if (nameModifiers == null || document == null || result == null) return string.Empty;

            string modifiers = string.Empty;

            for(int i = 0; i < nameModifiers.Count; i++) {
                LanguageElement le = nameModifiers[i];
                if(le == null) continue;

                string cut = document.GetText(le.Range);
                modifiers += cut;
            }

            return string.Format("{0}{1}", result, modifiers);
        }
        /// <summary>
        /// Returns the name unchanged when there are no array modifiers or no active document.
        /// </summary>
        private static string FormatNameFromArrayModifiers(LanguageElement declaration, string name) {
            string result = name;

            if(declaration == null || name == string.Empty) return result;
            LanguageElementCollection modifiers = ((BaseVariable)declaration).ArrayNameModifiers;

            if(modifiers == null || modifiers.Count == 0) return result;
           
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return result;

            return FormatNameFromArrayModifiers(modifiers, document, result);
        }
        /// <summary>
        /// Splits the variable out of a multi-variable declaration: it finds the list's first and
        /// last variables, binds their start and end points to the document, removes the variable
        /// from the list and inserts the new declaration at the list start. It then formats the
        /// inserted text and stores the list end in FieldEndPoint.
        /// </summary>
        private static void ReplaceFieldFromDeclarationList(LanguageElement declaration, TextDocument document, string newDeclaration) {
            if(declaration == null || document == null || newDeclaration == string.Empty) return;

            LanguageElement firstVar = GetFirstVariableFromList(declaration);
            LanguageElement lastVar  = GetLastVariableFromList(declaration);

            if(firstVar == null) firstVar = declaration;
            if(firstVar == null) lastVar  = declaration;

            SourcePoint endPoint   = lastVar.Range.End;
            SourcePoint startPoint = firstVar.Range.Start;

            // The generated text carries no line terminator, so this break puts the new
            // declaration on its own line ahead of the remaining list.
            string insert = newDeclaration + "\r\n";

            // Binding lets both points move with the text that
            // RemoveVariableFromMultipleDeclaration deletes, so the insertion lands at the
            // adjusted list start and FieldEndPoint reflects the shifted end.
            startPoint.BindToCode(document);
            endPoint.BindToCode(document);

            ElementDeletion.RemoveVariableFromMultipleDeclaration(declaration);
            SourceRange insertedRange = document.InsertText(startPoint, insert);
            
            document.Format(insertedRange);
            // Releases the bindings so the stored points stop tracking later edits.
            if(startPoint.IsBoundToCode) startPoint.RemoveBinding();
            if(endPoint.IsBoundToCode) endPoint.RemoveBinding();

            FieldEndPoint = endPoint;
        }
        private static void ReplaceFieldDeclarationVariable(LanguageElement element, TextDocument document, string declaration) {
            if(element == null || document == null || declaration == string.Empty) return;

            SourceRange range = GetVariableRangeWithComments(element);

            // FieldEndPoint becomes the end of the newly written declaration text.
            FieldEndPoint = document.SetText(range, declaration).End;
        }
        /// <summary>
        /// Chooses between the list-splitting and in-place paths; nothing is edited when the
        /// generated declaration is empty or there is no active document.
        /// </summary>
        private static void ReplaceField(LanguageElement element, string declaration) {
            if(element == null || declaration == string.Empty) return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null) return;

            if(((Variable)element).IsInDeclarationList) {
                ReplaceFieldFromDeclarationList(element, document, declaration);
                return;
            }

            ReplaceFieldDeclarationVariable(element, document, declaration);
        }
        /// <summary>
        /// Only static, read-only and write-only flags come from the original; visibility is
        /// supplied by the caller and may differ.
        /// </summary>
        private static void SetVariableProperties(Variable variable, Variable declaration,  MemberVisibility visibility) {
            if(variable == null || declaration == null) return;

            variable.Visibility    = visibility;
            variable.IsStatic      = declaration.IsStatic;           
            variable.IsReadOnly    = declaration.IsReadOnly;			
            variable.IsWriteOnly   = declaration.IsWriteOnly;
        }

        /// <summary>
        /// Removes the trailing line terminator from the generated code, so callers control line
        /// breaks themselves.
        /// </summary>
        private static string GenerateElement(LanguageElement element) {
            if (element == null) return string.Empty;
            string text = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(text);
        }

        /// <summary>
        /// Reuses the original initializer's Expression object, so the initial value is carried
        /// over as written, and copies IsObjectCreationInit. Empty name or type yields an empty
        /// string.
        /// </summary>
        private static string GetInitializedVariableField(LanguageElement declaration, MemberVisibility visibility, string name, string type) {
            if(declaration == null || name == string.Empty || type == string.Empty) return string.Empty;

            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            InitializedVariable iv = builder.BuildInitializedVariable(type, name, ((InitializedVariable)declaration).Expression);
            SetVariableProperties(iv, (Variable)declaration, visibility);

            if(declaration is InitializedVariable)
                iv.IsObjectCreationInit = ((InitializedVariable)declaration).IsObjectCreationInit;

            return GenerateElement(iv);
        }
        private static string GetVariableDeclaration(LanguageElement declaration, MemberVisibility visibility, string name, string type) {
            if(declaration == null || name == string.Empty || type == string.Empty) return string.Empty;

            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            Variable variable = builder.BuildVariable(type, name);
            SetVariableProperties(variable, (Variable)declaration, visibility);

            return GenerateElement(variable);
        }
        /// <summary>
        /// The name is computed before the type, so FieldName changes even when an empty type later
        /// stops the replacement. The builder is chosen by whether the original has an initializer.
        /// </summary>
        private static string GetFieldDeclaration(LanguageElement declaration, MemberVisibility visibility, bool convertName) {
            if(declaration == null) return string.Empty;

            string name = GetFieldName(declaration, convertName);
            string type = GetFieldType(declaration);

            if(declaration is InitializedVariable)
                return GetInitializedVariableField(declaration, visibility, name, type);

            return GetVariableDeclaration(declaration, visibility, name, type);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the start of the enclosing type's code block; it stays SourcePoint.Empty for a
        /// null element or when there is no enclosing type.
        /// </summary>
        public static SourcePoint GetPositionPointType(LanguageElement element) {
            SourcePoint point = SourcePoint.Empty;

            if(element == null) return point;
            LanguageElement scope = element.GetParentClassInterfaceStructOrModule();

            if(scope != null) SolriNex.Language.GetCodeBlockStart(scope, ref point);

            return point;
        }
        /// <summary>
        /// Walks the active type's nodes from the first and stops at the first one that is not a
        /// Variable, so only the leading run of fields counts. It takes the end of the last such
        /// field, or of its last comment, and returns whichever is later of that point and
        /// FieldEndPoint. With no leading field it returns FieldEndPoint.
        /// </summary>
        public static SourcePoint GetPositionPointBelow(LanguageElement element) {
            if(element == null) return SourcePoint.Empty;

            LanguageElement result = null;

            LanguageElement scope = SolriNex.Source.ActiveClassInterfaceStructOrModule;
            for(int i = 0; i < scope.NodeCount; i++) {
                LanguageElement le  = scope.Nodes[i] as Variable;
                if(le == null) break;

                result = le;
            }

            if(result == null) return FieldEndPoint;
            
            SourceRange resultNameRange = result.Range;
            if(result is Member && ((Member)result).CommentCount > 0) {
                LanguageElement comment = ((Member)result).Comments[((Member)result).CommentCount-1];
                resultNameRange = comment.Range;
            }

            SourcePoint sp = resultNameRange.End;
            if(sp > FieldEndPoint) return sp;

            return FieldEndPoint;
        }
        /// <summary>
        /// Follows PreviousVariable to the head of the list, e.g. in "int a, b, c" starting from c
        /// it returns a; a lone variable returns itself. The element must be a Variable.
        /// </summary>
        public static LanguageElement GetFirstVariableFromList(LanguageElement element) {
            if(element == null) return null;

            Variable	result         = (Variable)element;
            Variable	nextVariable = result.PreviousVariable;
            
            while(nextVariable != null) {
                result = nextVariable;
                nextVariable = nextVariable.PreviousVariable;
            }
            
            return result;
        }

        /// <summary>
        /// Mirror of GetFirstVariableFromList, following NextVariable to the tail of the list.
        /// </summary>
        public static LanguageElement GetLastVariableFromList(LanguageElement element) {
            if(element == null) return null;

            Variable	result       = (Variable)element;
            Variable	nextVariable = result.NextVariable;
            
            while (nextVariable != null) {
                result = nextVariable;
                nextVariable = nextVariable.NextVariable;
            }
            
            return result;
        }
        public static string GetMethodName(LanguageElement variable, string prefix) {
            return GetMethodName(variable, prefix, true);
        }
        /// <summary>
        /// Formats the variable name with "PropertyNameFromField" and prepends the prefix only when
        /// addPrefix is true and the prefix is not null. It keeps only characters the active
        /// language accepts as trailing identifier characters and makes the result unique inside
        /// the enclosing type. A null variable yields "Method" without a uniqueness check.
        /// </summary>
        public static string GetMethodName(LanguageElement variable, string prefix, bool addPrefix) {
            if(variable == null) return DefaultMethodName;
            if(!addPrefix || prefix == null) prefix = string.Empty;

            string methodName          = SolriNex.Strings.Get("PropertyNameFromField", variable.Name);
            string methodNameWithFirst = string.Format("{0}{1}", prefix, methodName);

            string name = string.Empty;

            foreach(char c in methodNameWithFirst)
                if(SolriNex.Language.IsTrailingIdentifierChar(c)) name += c;

            LanguageElement scope = variable.GetParentClassInterfaceStructOrModule();
            return NameCollision.GetUniqueNameInsideScope(scope, name, true);
        }
        /// <summary>
        /// Each listed DeclarationVisibility maps to the same-named MemberVisibility; any other
        /// value falls back to Internal.
        /// </summary>
        public static MemberVisibility GetMethodVisibility(DeclarationVisibility visibility) {
            switch(visibility) {
                case DeclarationVisibility.Private :
                    return MemberVisibility.Private;

                case DeclarationVisibility.Public :
                    return MemberVisibility.Public;

                case DeclarationVisibility.Internal :
                    return MemberVisibility.Internal;

                case DeclarationVisibility.Protected :
                    return MemberVisibility.Protected;

                case DeclarationVisibility.ProtectedInternal :
                    return MemberVisibility.ProtectedInternal;

            }

            return MemberVisibility.Internal;
        }

        /// <summary>
        /// Keeps the variable's own visibility and always converts the name.
        /// </summary>
        public static void ConvertFieldDeclaration(LanguageElement declaration) {
            if(declaration == null) return;
            if(!(declaration is Variable)) return;

            ConvertFieldDeclaration(declaration, ((Variable)declaration).Visibility, true);
        }
        /// <summary>
        /// Elements that are not Variables are ignored, and an empty generated declaration leaves
        /// the document unchanged.
        /// </summary>
        public static void ConvertFieldDeclaration(LanguageElement declaration, MemberVisibility visibility, bool convertName) {
            if(declaration == null) return;
            if(!(declaration is Variable)) return;

            string result = GetFieldDeclaration(declaration, visibility, convertName);
            
            ReplaceField(declaration, result);
        }

        #endregion

        #region Static
        /// <summary>
        /// Returned by GetMethodName when no variable is given.
        /// </summary>
        private const string DefaultMethodName = "Method";

        private static string _FieldName;
        private static SourcePoint _FieldEndPoint;

        /// <summary>
        /// Static and shared by every caller; the last value written by GetFieldName stays here
        /// until the next conversion, and same-value assignments are ignored.
        /// </summary>
        public static string FieldName {
            get { return _FieldName; }
            set {
                if(_FieldName == value) return;
                _FieldName = value;
            }
        }

        /// <summary>
        /// Written by both replacement paths and read by GetPositionPointBelow, so a conversion
        /// must run before that method for the point to reflect it.
        /// </summary>
        public static SourcePoint FieldEndPoint {
            get { return _FieldEndPoint; }
            set {
                if(_FieldEndPoint == value) return;
                _FieldEndPoint = value;
            }
        }

        #endregion
    }
    #endregion
}
