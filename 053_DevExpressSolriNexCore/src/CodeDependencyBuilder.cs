/*
 * Builds a tree of CodeDependency nodes for a code element, using one shared Hashtable so that no
 * element gets two nodes. For the Local target, Build walks backward from the element through
 * earlier siblings and then parents, stopping at the enclosing method or property. On the way it
 * looks for assignments or initializations of the same name. The subtree of each such statement is
 * scanned for references to other names that resolve to a local declaration. Each of those
 * references becomes a child dependency and is built the same way, so the tree follows data flow
 * back through locals.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public class CodeDependencyBuilder
	{
		private CodeDependencyBuilder()
		{
		}
		#region Intermodule Internal Methods	
		/// <summary>
		/// References with the element's own name are skipped, as are those whose declaration lies
		/// inside the parent dependency's element, before a child is built. Every node is then
		/// descended into, so references nested deeper inside an expression are found too.
		/// </summary>
		static private void BuildLocalDependenciesFromNodes(Hashtable table, NodeList nodes, LanguageElement element, CodeDependencyTargets target, CodeDependency parent)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement node = nodes[i] as LanguageElement;
				if (node is ElementReferenceExpression)
				{
					if (!(node.Name == element.Name))
					{
						LanguageElement dep = SourceModelUtils.FindLocalDeclaration(node);
						if ((dep != null) && !parent.Element.Contains(dep))
							Build(table, node, target, parent);
					}
				}
				CollectDependencies(table, node, element, target, parent);
			}
		}		
		static private void CollectDependencies(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent)
		{
			if ((current != null) && (element != null)) 
			{	
				BuildLocalDependenciesFromNodes(table, current.DetailNodes, element, target, parent);
				BuildLocalDependenciesFromNodes(table, current.Nodes, element, target, parent);
			}
		}	
		static private void ProcessElement(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent)
		{	
			if ((current != null) && (element != null))
			{
				if (current is Assignment)
				{
					Assignment assignment = current as Assignment;
					if ((assignment.LeftSide is ElementReferenceExpression) && (assignment.LeftSide.Name == element.Name)) 
					{
						CollectDependencies(table, current, element, target, parent);
						return;
					}
				}	
				else if (current is AssignmentExpression) 
				{
					AssignmentExpression assignmentExpression = current as AssignmentExpression;
					if ((assignmentExpression.LeftSide is ElementReferenceExpression) && (assignmentExpression.LeftSide.Name == element.Name)) 
					{
						CollectDependencies(table, current, element, target, parent);
						return;
					}
				}
				else if (current is InitializedVariable && current.Name == element.Name)
					CollectDependencies(table, current, element, target, parent);
			}
		}
		/// <summary>
		/// Stops when the declaring Variable or Param with the element's name is reached, or at a
		/// Method or Property boundary. Otherwise each step moves to the previous sibling, or to
		/// the parent when there is none.
		/// </summary>
		static private void BuildLocalDependencies(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent)
		{
			if ((current == null) || (element == null)) 
				return;
			if ((current is Variable) || (current is Param))
			{
				if (current.Name == element.Name)
				{
					ProcessElement(table, current, element, target, parent);
					return;
				}
			}
			LanguageElement prev = current.PreviousSibling;
			if (prev == null)
				prev = current.Parent;			
			if (prev == null)
				return;			
			ProcessElement(table, prev, element, target, parent);						
			if ((prev is Variable) || (prev is Param))
				if (prev.Name == element.Name)		
					return;							
			if (prev is Method || prev is Property)
				return;												
			BuildLocalDependencies(table, prev, element, target, parent);
		}		
		/// <summary>
		/// Returns null for an element already in the table. Otherwise the new node is linked under
		/// its parent before its own dependencies are searched.
		/// </summary>
		static private CodeDependency Build(Hashtable table, LanguageElement element, CodeDependencyTargets target, CodeDependency parent)
		{
			if (table != null)
				if (table.ContainsKey(element))
					return null;											
			table.Add(element, element);
			CodeDependency dependency = new CodeDependency(element);
			dependency.SetParent(parent);
			if (parent != null)
				parent.DirectDependencies.Add(dependency);					
			if (target == CodeDependencyTargets.Local)
				BuildLocalDependencies(table, element, element, target, dependency);
			return dependency;
		}
		public static CodeDependency Build(LanguageElement element, CodeDependencyTargets target)
		{
			if (element == null)
				return null;							
			Hashtable visited = new Hashtable();
			return Build(visited, element, target, null);
		}
		#endregion
	}
}
