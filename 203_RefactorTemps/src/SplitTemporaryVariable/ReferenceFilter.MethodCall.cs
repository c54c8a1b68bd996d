using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
	public partial class ReferenceFilter
	{
		/// <summary>
		/// The other arguments of the call that an out or ref argument (the active assignment)
		/// belongs to are read before the call writes the variable, so they keep the old one.
		/// </summary>
		private void FilterReferencesInParentMethodCall(LanguageElement activeAssignment, ArrayList referenceDescriptions)
		{
			if(!(activeAssignment is ArgumentDirectionExpression) || referenceDescriptions == null)
				return;
			ExpressionCollection arguments = InformationUtils.GetArguments(activeAssignment.Parent);
			if(arguments == null)
				return;
			for(int index = 0; index < referenceDescriptions.Count; index++)
			{
				ReferenceDescription item = referenceDescriptions[index] as ReferenceDescription;
				if(item == null || item.Reference == null || activeAssignment.Range.Contains(item.Reference.Range))
					continue;
				if(InformationUtils.ElementInArguments(item.Reference, arguments))
					item.MakeReplacement = false;
			}
		}
	}
}
