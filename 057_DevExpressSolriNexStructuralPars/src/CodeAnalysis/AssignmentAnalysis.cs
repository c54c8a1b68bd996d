using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public class AssignmentAnalysis {
		/// <summary>
		/// Detects variable assignments in a code element that contains it and returns the result.
		/// By default flow breaks are taken into account.
		/// </summary>		
		public static AssignmentAnalysisResult Detect(LanguageElement element, string refName){
			return Detect(element, refName, true);
		}
		/// <summary>
		/// Detects real variable assignment to a given variable within a scope of a specified element.
		/// Returns a resulting state specifying its usage.
		/// </summary>		
		public static AssignmentAnalysisResult Detect(LanguageElement element, string refName, bool considerFlowBreaks){
			PGConstructor constructor = new PGConstructor();
			// An element that yields no node is reported as neither referenced nor assigned.
			PGNode node = constructor.GetPGNodeFromElement(null, element);
			if (node == null)
				return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
			ReturnState reason;
			// Only the result is returned. The return reason is dropped.
			return node.GetDetectionResult(refName, considerFlowBreaks, out reason);
		}
		/// <summary>
		/// Detects variable assignments within a collection of code elements.
		/// </summary>		
		public static AssignmentAnalysisResult Detect(ArrayList nodes, string refName){
			return Detect(nodes, refName, true);
		}
		/// <summary>
		/// Detects real variable assignment to a given variable within a collection of code elements.
		/// Returns a resulting state specifying its usage.
		/// </summary>		
		public static AssignmentAnalysisResult Detect (ArrayList nodes, string refName, bool considerFlowBreaks){
			PGConstructor constructor = new PGConstructor();
			PGNodeCollection parentNode = constructor.GetPGNodeCollectionFromElementNodes(null, nodes);
			return parentNode.Detect(refName, considerFlowBreaks);
		}

		/// <summary>
		/// Checks whether a value of a parameter may be returned.
		/// </summary>		
		public static bool ParamererCanBeReturn(Param param){
			// Out parameters always count, because the callee must assign them. Value parameters
			// never do.
			if (param == null) 
				return false;
			Method method = param.GetParentMethod();
			if (method == null)
				return false;
			if (param.IsOutParam)
				return true;
			if (!param.IsReferenceParam && !param.IsOutParam)
				return false;
			// For ref parameters, the whole method is analysed with flow breaks considered. An
			// untouched or possibly assigned ref parameter still carries a value back to the
			// caller.
			switch (Detect(method, param.Name)) {
				case AssignmentAnalysisResult.NotReferencedAndNotAssigned:
				case AssignmentAnalysisResult.PossiblyAssigned:
				case AssignmentAnalysisResult.AssignedOnly:
				case AssignmentAnalysisResult.FirstUseIsAssignment:
				case AssignmentAnalysisResult.AssignedBeforeReferenced: return true;
				default: return false;
			}
		}
    }
}
