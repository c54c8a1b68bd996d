/*
 * Rewrites a query expression by running an ordered set of translation rules over a clone of it.
 * Translate strips support elements from the clone, then applies each rule in turn until that rule
 * supports no element left in the tree, splicing every rule result into its parent. The
 * transparent identifier binder then processes the result and is cleared afterwards, even after an
 * exception.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
	using System;
	using System.ComponentModel;
	using DevExpress.SolriNex.Diagnostics.General;
		
	public class QueryExpressionTranslator {
		private bool _SimplifySelectExpressions;
		private QueryTranslationRuleCollection _Rules;
		private TransparentIdentifierBinder _IteratorBinder;
		
		public QueryExpressionTranslator() {
			// Select simplification is off only when the language service reports Basic.
			_SimplifySelectExpressions = !ParserServices.LanguageService.IsBasic;

			_IteratorBinder = new TransparentIdentifierBinder();
			_Rules = LoadTranslationRules();
		}
		
		private QueryTranslationRuleCollection LoadTranslationRules() {
			QueryTranslationRuleCollection result = new QueryTranslationRuleCollection();
			result.Add(new AggregateQueryRule(this));
			result.Add(new SplitFromDeclarationsRule(this));
			result.Add(new SplitLetDeclarationsRule(this));
			result.Add(new RepalceContinuationsRule(this));
			// These two rules are added only for C#, so there they run after the continuation rule
			// and before the final rule.
			if (ParserServices.LanguageService.IsCSharp) {
				result.Add(new ExplicitRangeVariableTypeRule(this));
				result.Add(new DegenerateRule(this));
			}
			result.Add(new FromLetWhereJoinOrderbyRule(this));
			return result;
		}
		
		/// <summary>
		/// Splices newElement in place of oldElement through the detail-node or node list that
		/// holds it, unpacking an ElementList into its nodes; a null, unchanged or parentless old
		/// element is left alone, so a replaced root reaches the caller only through the ref
		/// parameter.
		/// </summary>
		private void RepalceNodeIfNeeded(LanguageElement oldElement, LanguageElement newElement) {
			if ((oldElement == null) || (oldElement == newElement)) 
				return;
			LanguageElement parent = oldElement.Parent;
			if (parent == null)
				return;
			if (oldElement.IsDetailNode) {
				if (newElement is ElementList)
					parent.ReplaceDetailNode(oldElement, LanguageElementCollection.FromNodeList(newElement.Nodes));
				else
					parent.ReplaceDetailNode(oldElement, newElement);
			}
			else {
				if (newElement is ElementList)
					parent.ReplaceNode(oldElement, LanguageElementCollection.FromNodeList(newElement.Nodes));
				else
					parent.ReplaceNode(oldElement, newElement);
			}
		}
		
		private bool ApplyRule(QueryTranslationRule rule, NodeList nodes) {
			if (nodes == null || nodes.Count == 0)
				return false;
			int count = nodes.Count;
			NodeList copy = new NodeList();
			for (int i = 0; i < count; i++)
				copy.Add(nodes[i]);
			for (int i = 0; i < count; i++) {
				LanguageElement child = copy[i] as LanguageElement;
				if (child != null) {
					LanguageElement replacement = child;
					// Stops after the first child where the rule fired, so each call makes at most
					// one rewrite; ApplyRuleRecursively loops for the rest.
					if (ApplyRule(rule, ref replacement)) {
						RepalceNodeIfNeeded(child, replacement);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// A supported element is rewritten directly; otherwise the search goes depth-first,
		/// through detail nodes before ordinary nodes.
		/// </summary>
		private bool ApplyRule(QueryTranslationRule rule, ref LanguageElement element) {
			if (element == null)
				return false;
			if (rule.Supports(element)) {
				element = rule.Execute(element);
				return true;
			}
			return ApplyRule(rule, element.DetailNodes) || ApplyRule(rule, element.Nodes);
		}

		private LanguageElement ApplyRuleRecursively(QueryTranslationRule rule, LanguageElement element) {
			if (rule == null || element == null)
				return element;
			// Makes one rewrite per pass, restarting from the current root, until the rule
			// supports no element in the tree.
			do {				
			} while (ApplyRule(rule, ref element));
			return element;
		}
		
		private LanguageElement ApplyRecursively(QueryTranslationRuleCollection rules, LanguageElement node) {
			if (rules == null || node == null)
				return node;
			for (int i = 0, count = rules.Count; i < count; i++) {
				node = ApplyRuleRecursively(rules[i], node);
			}
			return node;
		}
		
		private void CleanUpFromSupportElements(LanguageElement element) {
			if (element == null)
				return;
			LanguageElementCollection supportElements = new LanguageElementCollection();
			// Support elements are gathered first and removed afterwards, so the tree is not
			// changed while it is being enumerated.
			foreach(SupportElement spportElement in new ElementEnumerable(element, typeof(SupportElement), true)) {
				supportElements.Add(spportElement);
			}
			int count = supportElements.Count;
			for(int i = 0; i < count; i++) {
				LanguageElement child = supportElements[i];
				if (child != null && child.Parent != null) {
					if (child.IsDetailNode)
						child.Parent.RemoveDetailNode(child);
					else
						child.Parent.RemoveNode(child);
				}
			}
		}
        
		public LanguageElement Translate(QueryExpression query) {
			if (query == null)
				return query;
			LanguageElement result = query.Clone() as LanguageElement;
			CleanUpFromSupportElements(result);

			try {
				result = ApplyRecursively(_Rules, result);
				_IteratorBinder.ProcessTransparentIdentifiers(result);
			}
			catch (System.Exception ex) {
				Log.SendException(ex);
			}
			finally {
				// Clearing here keeps binder state from one query out of the next.
				_IteratorBinder.Clear();
			}			
			return result;
		}
		
		/// <summary>
		/// Not part of the API. Exposed for internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement Translate(QueryExpression query, QueryTranslationRule rule) {
			// Applies only the given rule to a clone, with no support-element cleanup and no
			// binder pass; a null query or rule returns query as given.
			if (query == null || rule == null)
				return query;
			
			LanguageElement result = query.Clone() as LanguageElement;

			return ApplyRuleRecursively(rule, result);			
		}
		
		
		internal bool SimplifySelectExpressions { 
			get { return _SimplifySelectExpressions; } 
			set { _SimplifySelectExpressions = value; }
		}
		
		internal TransparentIdentifierBinder IteratorBinder {
		    get { return _IteratorBinder; }
		}
	}
}
