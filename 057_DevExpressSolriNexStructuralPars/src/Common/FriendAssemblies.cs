using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Common.Collections
{
	/// <summary>
	/// The assemblies a project declares as friends (InternalsVisibleTo), and the attribute
	/// arguments whose names could not be worked out yet.
	/// </summary>
	public class FriendAssemblies
	{
		readonly List<string> _Names = new List<string>();
		readonly ArrayList _UnresolvedExpressions = new ArrayList();

		/// <summary>
		/// Adds a friend assembly once; names are compared without regard to case.
		/// </summary>
		public void Add(string assemblyName)
		{
			if (String.IsNullOrEmpty(assemblyName))
				return;
			foreach (string name in _Names)
				if (String.Compare(name, assemblyName, StringComparison.OrdinalIgnoreCase) == 0)
					return;
			_Names.Add(assemblyName);
		}
		public void AddUnresolved(IExpression expression)
		{
			if (expression != null && !_UnresolvedExpressions.Contains(expression))
				_UnresolvedExpressions.Add(expression);
		}
		public string[] FriendAssembliesNames
		{
			get { return _Names.ToArray(); }
		}
		public IList UnresolvedExpressions
		{
			get { return _UnresolvedExpressions; }
		}
	}
}
