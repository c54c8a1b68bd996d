/*
 * Provides a rename refactoring for grammar symbols in .atg files. The rename is offered on a
 * factor (a use of a symbol) or on a definition (a parser rule, token alias or token declaration).
 * GetDeclaration maps a factor to its definition by searching the same source file by exact name.
 * GetRangesToRename then gathers the name range of every matching factor in that file, followed by
 * the definition ranges. All lookups are confined to the file that holds the element under the
 * cursor.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
namespace Refactor_Renaming {
    ///<summary>
    /// Renames an AtgRule instance (definition or factor) in an .atg file.
    ///</summary>
    public class RenameAtgRuleRefactoring : BaseRenameRefactoring {
        /// <summary>
        /// True only for the three definition kinds that declare a grammar symbol: parser rules,
        /// token aliases and token declarations; factors and every other kind return false.
        /// </summary>
        private bool IsAtgDefinition(LanguageElement element) {
            if (element == null) {
                return false;
            }
            switch (element.ElementType) {
                case LanguageElementType.AtgParserRule:
                case LanguageElementType.AtgTokenAlias:
                case LanguageElementType.AtgTokenDeclaration:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Factors are the uses of a symbol inside rule bodies; together with the definitions they
        /// are the elements on which the rename is offered.
        /// </summary>
        private bool IsAtgRenamableElement(LanguageElement element) {
            if (element == null) {
                return false;
            }
            return element.ElementType == LanguageElementType.AtgFactor || IsAtgDefinition(element);
        }
        /// <summary>
        /// Uses a plain == comparison, so matching is exact and case-sensitive; a null or empty
        /// name on either side never matches, so unnamed elements are never collected.
        /// </summary>
        private bool ElementNameIsMatching(LanguageElement element, string name) {
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(name)) {
                return false;
            }
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(element.Name)) { 
                return false;
            }
            return element.Name == name;
        }
        /// <summary>
        /// Returns the first parser rule in the file whose name equals elementName, or null,
        /// searching only this file; GetTokenDeclaration and GetTokenAliasDeclaration below follow
        /// the same pattern for their kinds.
        /// </summary>
        private LanguageElement GetParserRule(SourceFile fileNode, string elementName) {
            if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(elementName)) {
                return null;
            }
            foreach (AtgParserRule parserRule in new ElementEnumerable(fileNode, LanguageElementType.AtgParserRule, true)) {
                if (ElementNameIsMatching(parserRule, elementName)) {
                    return parserRule;
                }
            }
            return null;
        }
        private LanguageElement GetTokenDeclaration(SourceFile fileNode, string elementName) {
            if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(elementName)) {
                return null;
            }
            foreach (AtgTokenDeclaration tokenDeclaration in new ElementEnumerable(fileNode, LanguageElementType.AtgTokenDeclaration, true)) {
                if (ElementNameIsMatching(tokenDeclaration, elementName)) {
                    return tokenDeclaration;
                }
            }
            return null;
        }
        private LanguageElement GetTokenAliasDeclaration(SourceFile fileNode, string elementName) {
            if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(elementName)) {
                return null;
            }
            foreach (AtgTokenAlias tokenAlias in new ElementEnumerable(fileNode, LanguageElementType.AtgTokenAlias, true)) {
                if (ElementNameIsMatching(tokenAlias, elementName)) {
                    return tokenAlias;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends only the name range of every factor in the file named name, not the factor's
        /// whole extent; null arguments or an empty name leave the collection unchanged.
        /// </summary>
        private void GetAtgReferences(FileSourceRangeCollection collection, SourceFile fileNode, string name) {
            if (collection == null || fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(name)) {
                return;
            }
            foreach (AtgFactor factor in new ElementEnumerable(fileNode, LanguageElementType.AtgFactor, true)) {
                if (ElementNameIsMatching(factor, name)) {
                    collection.Add(new FileSourceRange(fileNode, factor.NameRange));
                }
            }
        }
        /// <summary>
        /// The rename is offered whenever the element under the cursor is a factor or a definition,
        /// with no check of the selection or of whether a matching declaration exists.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            LanguageElement element = context.Element;
            return IsAtgRenamableElement(element);
        }
        protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
            LanguageElement element = context.Element;
            if (element == null) {
                return null;
            }
            // A definition is its own declaration; only factors go on to search the file by name.
            if (IsAtgDefinition(element)) {
                return element;
            }
            SourceFile fileNode = element.FileNode;
            if (fileNode == null) {
                return null;
            }
            string name = element.Name;
            LanguageElement declaration = null;
            // Lookup order sets priority: if a parser rule and a token share a name, the parser
            // rule is returned and the token kinds are not consulted here.
            declaration = GetParserRule(fileNode, name);
            if (declaration != null) {
                return declaration;
            }
            declaration = GetTokenDeclaration(fileNode, name);
            if (declaration != null) {
                return declaration;
            }
            declaration = GetTokenAliasDeclaration(fileNode, name);
            if (declaration != null) {
                return declaration;
            }
            return null;
        }
        protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
            LanguageElement element = context.Element;
            if (element == null) {
                return null;
            }
            SourceFile fileNode = element.FileNode;
            if (fileNode == null) {
                return null;
            }
            FileSourceRangeCollection collection = new FileSourceRangeCollection();
            string name = element.Name;
            // Factor uses go in first; for a factor named Expr in a file with two Expr uses and a
            // rule Expr, this adds both factor name ranges and then the rule's name range below.
            GetAtgReferences(collection, fileNode, name);
            LanguageElement referencedElement = GetDeclaration(context, isPreview);
            if (referencedElement != null) {
                // For parser rules, only the declaration that GetDeclaration returned is added.
                if (referencedElement is AtgParserRule) {
                    collection.Add(new FileSourceRange(fileNode, referencedElement.NameRange));
                }
                else {
                    // Token definitions are looked up again by name rather than taken from
                    // referencedElement, so an alias and a token declaration that share the name
                    // both get their ranges added, even when the cursor is on one of them.
                    AtgTokenAlias tokenAlias = GetTokenAliasDeclaration(fileNode, name) as AtgTokenAlias;
                    AtgTokenDeclaration tokenDeclaration = GetTokenDeclaration(fileNode, name) as AtgTokenDeclaration;
                    if (tokenAlias != null) { 
                        collection.Add(new FileSourceRange(fileNode, tokenAlias.NameRange));
                        // An alias contributes two ranges, its name and its alias text, so both
                        // are rewritten.
                        collection.Add(new FileSourceRange(fileNode, tokenAlias.AliasRange));
                    }
                    if (tokenDeclaration != null) { 
                        collection.Add(new FileSourceRange(fileNode, tokenDeclaration.NameRange));
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Offered only for documents whose language ID is Plain Text.
        /// </summary>
        public override bool LanguageSupported(string languageID) {
            return languageID == "Plain Text";
        }
        public override string Name {
            get { return "Rename ATG"; }
        }
        public override string Caption {
            get { return "Rename ATG"; }
        }
        public override string Description {
            get { return "Rename ATG"; }
        }
    }
}
