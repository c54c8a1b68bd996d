namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Finds the references within a scope to an element and, for a member, to the members it
	/// cascades to (those it overrides or implements and those that override or implement it).
	/// </summary>
	public class CascadeReferenceSearcher
	{
		public IElementCollection FindCascadeReferences(IElement scope, IElement element)
		{
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			IMemberElement member = element as IMemberElement;
			IElement[] targets = new IElement[] { element };
			if (member != null)
				targets = new CascadeMemberSearcher().FindMembers(member, scope as LanguageElement);
			foreach (IElement target in targets)
			{
				IElementCollection references = target.FindAllReferences(scope);
				if (references == null)
					continue;
				foreach (IElement reference in references)
					if (!result.Contains(reference))
						result.Add(reference);
			}
			return result;
		}
	}
}
