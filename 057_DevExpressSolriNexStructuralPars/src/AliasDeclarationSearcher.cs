/*
 * Finds references to a using-alias. A candidate must be a reference expression with the alias's
 * name, must not be the alias's own name inside an alias namespace reference, and must resolve to
 * an alias declaration equal to the target while alias resolution is forced on. Two alias
 * declarations are equal when their alias names, the file names of their aliased expressions and
 * the first name ranges of those expressions all agree.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class AliasDeclarationSearcher : SearcherBase
	{
		public AliasDeclarationSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(declaration == null || element == null)
				return false;
			if(!(element is IReferenceExpression))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
            // Inside an alias namespace reference, the candidate is skipped if it is that
            // reference's name expression or starts at the same range, so the alias definition is
            // not reported as a use of itself.
            INamespaceReference ns = element.Parent as INamespaceReference;
            if (ns != null && ns.IsAlias) 
            {
                IExpression expression = ns.NameExpression;
                if (expression == element) 
                    return false;
                SourceRange left = expression.FirstNameRange;
                SourceRange right = element.FirstNameRange;
                if (left == right) 
                    return false;
            }

			string fullSignature = string.Empty;
			if(element is IReferenceExpression)
				fullSignature = ((IReferenceExpression) element).FullSignature;
			if(fullSignature == null || fullSignature.Length == 0)
				return false;
			// Alias resolution is switched on only for this lookup and put back in finally, so the
			// shared resolver options keep the caller's value even if resolving throws.
			bool resolveAliases = Resolver.Options.ResolveAliases;
			Resolver.Options.ResolveAliases = true;
			try
			{
				IElement refDeclaration = Resolver.ResolveFirst(element, fullSignature);
				if(!(refDeclaration is IAliasDeclaration))
					return false;
				return DeclarationsMatch(declaration, refDeclaration);
			}
			finally
			{
				Resolver.Options.ResolveAliases = resolveAliases;
			}
		}
		/// <summary>
		/// Identity here is positional: the same alias name, the same file name and the same first
		/// name range of the aliased expression; null or empty range lists never match.
		/// </summary>
		protected override bool DeclarationsMatch(IElement first, IElement second)
		{
			IAliasDeclaration fiirstAlias = first as IAliasDeclaration;
			IAliasDeclaration secondAlias = second as IAliasDeclaration;
			if(fiirstAlias == null || secondAlias == null
				|| fiirstAlias.AliasName != secondAlias.AliasName)
			{
				return false;
			}

			IExpression fExpr =  fiirstAlias.Expression;
			IExpression sExpr = secondAlias.Expression;

			if(fExpr == null || sExpr == null || fExpr.FirstFile == null || sExpr.FirstFile == null)
				return false;

			if(fExpr.FirstFile.Name != sExpr.FirstFile.Name)
				return false;

			if(fExpr.NameRanges == null || sExpr.NameRanges == null)
				return false;

			if(fExpr.NameRanges.Count == 0 || sExpr.NameRanges.Count == 0)
				return false;

			if(fExpr.NameRanges[0] != sExpr.NameRanges[0])
				return false;

			return true;
		}

		public override bool Supports(IElement declaration)
		{
            INamespaceReference ns = declaration as INamespaceReference;
            // Both alias namespace references and alias declarations are handled here.
            if (ns != null && ns.IsAlias) 
                return true; 
			return declaration is IAliasDeclaration;
		}
	}
}
