/*
 * Decides whether a this qualifier can be dropped from a member access without changing what the
 * name binds to. IsAvailable rejects cases one at a time: indexers, this not being the source of
 * its parent, code in InitializeComponent, unresolved targets, and Handles-clause expressions. It
 * also rejects extension methods, constructors, same-named locals or member initializers anywhere
 * in the enclosing member, VB GetType calls, and keyword names. The declaration comes from the
 * resolve result's mapping when one is supplied, and from a direct GetDeclaration lookup
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class RemoveRedundantThisQualifierHelper : ContentAvailabilityHelperBase
    {
        // ------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IThisReferenceExpression theThis = element as IThisReferenceExpression;
            if (theThis == null)
                return false;
            IElement theExpression = theThis.Parent;
            if (theExpression == null)
                return false;
            // Exclude indexers like Cell[0]. Here 'Cell' is not a reference to a property - instead we're actually referring to the default indexer property, which must be invoked on a Table instance.
            if (theExpression is IIndexerExpression)
                return false;
            IWithSource withSource = theExpression as IWithSource;
            if (withSource == null)
                return false;
            // this must be the qualifier of its parent, as in this.count; when this is passed as
            // an argument, as in Foo(this), the check fails.
            if (withSource.Source != theThis)
                return false;
            // Accesses inside an InitializeComponent method keep their qualifier.
            if (IsInitializeComponent(theThis.ParentMethod))
                return false;
            IElement source = null;
            // When a resolve result is supplied, only its mapping is consulted; a missing entry
            // leaves source null and rejects, with no fallback to GetDeclaration.
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping rdm = resolveResult.GetReferenceDeclarationMapping();
                if (rdm != null)
                    source = rdm[theExpression];
            }
            else
            {
                source = theExpression.GetDeclaration(false);
            }
            if (source == null)
                return false;
            // ---------- Ensure we're not next to a local variable declaration of the same name.
            // This covers shadowing.
            IMemberElement member = theThis.ParentMember;
            if (member == null)
                return false;
            if (member is IMethodElement)
            {
                IExpressionCollection handlesExpressions = (member as IMethodElement).HandlesExpressions;
                if (handlesExpressions != null)
                {
                    // An expression in a Handles clause whose source is this, such as Handles
                    // Me.Click, is left alone.
                    foreach (IExpression expr in handlesExpressions)
                        if (expr is IWithSource && ((IWithSource)expr).Source == theThis)
                            return false;
                }
            }
            // An extension method needs an explicit receiver, so a call on this cannot lose its
            // qualifier.
            if (source is IMethodElement && (source as IMethodElement).IsExtensionMethod())
                return false;
            if (source is IMethodElement && (source as IMethodElement).IsConstructor)
                return false;
            bool caseSensitive = IsCaseSensitive(theExpression);
            // Any local declaration or member initializer anywhere under the member with a
            // matching name blocks removal, even one in an unrelated scope. Case sensitivity
            // follows the language, so in VB a local named Count blocks Me.count.
            Type[] types = new Type[] { typeof(ILocalDeclaration), typeof(IMemberInitializerExpression) };
            IEnumerable<IElement> childLocalDeclarations = SourceModelUtils.GetElementEnumerator(member, new ElementTypeFilter(types));
            foreach (IElement local in childLocalDeclarations)
                if (SourceModelUtils.NamesMatch(local.Name, theExpression.Name, caseSensitive))
                    return false;
            // ------------------------------
            if (ParserServices.LanguageService.IsBasic && source.FullName == "System.Object.GetType")
                return false;
            // A member whose name is a keyword keeps its qualifier, since the bare name would read
            // as the keyword.
            if (ParserServices.LanguageService.IsKeyword(theExpression.Name))
                return false;
            return true;
        }
    }
}
