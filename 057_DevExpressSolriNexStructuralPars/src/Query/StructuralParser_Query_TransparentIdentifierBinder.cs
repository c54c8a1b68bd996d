/*
 * Tracks transparent identifiers created while translating query expressions. RegisterIterator and
 * BindIdentifier record a name bound to an anonymous type whose members are the bound names; a
 * member that is already bound is attached as a nested type. ProcessTransparentIdentifiers finds
 * the lambdas with a parameter named after a binding. It first expands splittable bindings inside
 * their object initializers, then qualifies bare member references with the chain of enclosing
 * transparent names. _Bindings is the shared state, and Clear empties it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class TransparentIdentifierBinder
	{
		/// <summary>
		/// Maps each transparent name to the AnonymousType holding its members;
		/// TransparentLambdasFilter reads this same table.
		/// </summary>
		Hashtable _Bindings;
		public TransparentIdentifierBinder()
		{
			_Bindings = new Hashtable();
		}

		private string GetTransparentIdentifierName(int number)
		{
			// For 2 this gives "<<:fictive2:>>", which is not a legal identifier and so cannot
			// clash with a user's range variable.
			return string.Format("<<:fictive{0}:>>", number);
		}

		LambdaExpression[] CollectTransparentLambdas(LanguageElement element, Hashtable bindings)
		{
			ArrayList list = new ArrayList();
			IElementFilter filter = new TransparentLambdasFilter(bindings);
			// The filter never skips children, so lambdas nested inside a matched lambda are
			// collected too.
			foreach(LambdaExpression lambda in new ElementEnumerable(element, filter, true))
				list.Add(lambda);
			return (LambdaExpression[])list.ToArray(typeof(LambdaExpression));
		}

		ReferenceExpressionBase[] CollectReferences(LanguageElement e)
		{
			if(e == null)
				return null;
			ArrayList list = new ArrayList();
			Type[] referenceExpressionTypes = new Type[] {typeof(ElementReferenceExpression), typeof(MethodReferenceExpression)};
			foreach(ReferenceExpressionBase child in new ElementEnumerable(e, referenceExpressionTypes, true))
				if((child is MethodReferenceExpression) || (child.Level == 1))
					list.Add(child);
			return (ReferenceExpressionBase[])list.ToArray(typeof(ReferenceExpressionBase));
		}

		bool LambdaContainsParameter(LambdaExpression expr, string name)
		{
			int count = expr.ParameterCount;
			for(int i = 0; i < count; i++)
			    if(expr.Parameters[i].Name == name)
					return true;
			return false;
		}

		QualifiedElementReference AddQualifier(QualifiedElementReference expr, string qualifierName)
		{
			QualifiedElementReference qualifierExpr = new QualifiedElementReference(qualifierName);
			expr.Qualifier = qualifierExpr;
			return qualifierExpr;
		}

		/// <summary>
		/// Swaps the reference for a qualified copy in its parent, then walks up from the member's
		/// parent, prefixing each level's name until it reaches scopeName. For member b inside
		/// &lt;&lt;:fictive1:&gt;&gt;, nested in &lt;&lt;:fictive0:&gt;&gt;, with scope
		/// &lt;&lt;:fictive0:&gt;&gt;, b becomes
		/// &lt;&lt;:fictive0:&gt;&gt;.&lt;&lt;:fictive1:&gt;&gt;.b.
		/// </summary>
		void BuildQualifier(string scopeName, LanguageElement member, ReferenceExpressionBase reference)
		{
			if(member == null || reference == null)
				return;
			QualifiedElementReference qualifierExpr = reference.CreateQualifiedElementReference();
			LanguageElement parent = reference.Parent;
			if(parent != null)
			{
				if(reference.IsDetailNode)
					reference.Parent.ReplaceDetailNode(reference, qualifierExpr);
				else
					reference.Parent.ReplaceNode(reference, qualifierExpr);
			}
			for(LanguageElement c = member.Parent; c != null; c = c.Parent)
			{
				qualifierExpr = AddQualifier(qualifierExpr, c.Name);
				bool finish = c.Name == scopeName; 
				if(finish) return;
			}
		}

		/// <summary>
		/// The leftmost name of the reference is looked up in the anonymous type bound to each
		/// lambda parameter. Each parameter whose type has that member becomes the outermost
		/// qualifier.
		/// </summary>
		void BuildQualifier(LambdaExpression expr, ReferenceExpressionBase reference, Hashtable bindings)
		{
			ReferenceExpressionBase startElement = QualifiedExpressionHelper.GetStartElement(reference) as ReferenceExpressionBase;
			if(startElement == null)
				return;
			int count = expr.ParameterCount;
			for(int i = 0; i < count; i++)
			{
				string parameterName = expr.Parameters[i].Name;
				AnonymousType type = bindings[parameterName] as AnonymousType;
				if(type != null)
				{
					LanguageElement member = type.FindChildByName(startElement.Name);
					if(member != null)
					    BuildQualifier(parameterName, member, startElement);
				}
			}
		}

		void AddNecesseryQualifiers(LambdaExpression expr, Hashtable bindings)
		{
			if(expr == null || bindings == null)
				return;
			ReferenceExpressionBase[] children = CollectReferences(expr);
			if(children == null)
				return;
			int count = children.Length;
			for(int i = 0; i < count; i++)
			{
				ReferenceExpressionBase child = children[i];
				LanguageElement startElement = QualifiedExpressionHelper.GetStartElement(child);
				// References that already start with a lambda parameter need no qualifier and are
				// left alone.
				if(!LambdaContainsParameter(expr, startElement.Name))
					BuildQualifier(expr, child, bindings);
			}
		}

		/// <summary>
		/// Builds one initializer per AnonymousMethod member, each qualified by the name: members a
		/// and b under t give t.a and t.b. Nested anonymous-type members are not included.
		/// </summary>
		LanguageElementCollection SplitAnonymousTypeReference(string qualifier, AnonymousType type)
		{
			if(ParserServices.StringService.IsNullOrEmpty(qualifier) || type == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			int count = type.NodeCount;
			for(int i = 0; i < count; i++)
			{
				AnonymousMethod method = type.Nodes[i] as AnonymousMethod;
				if(method != null)
				{
					ElementReferenceExpression reference = new ElementReferenceExpression(qualifier);
					result.Add(new QualifiedElementReference(reference, method.Name, SourceRange.Empty));
				}
			}
			return result;
		}

		/// <summary>
		/// Only a lambda whose first node creates an object with an initializer is examined. A
		/// plain reference to a binding marked SplitOnMembers is replaced there by that binding's
		/// member accesses, e.g. new { t, c } with t binding a and b becomes new { t.a, t.b, c }.
		/// </summary>
		void SplitAnonymousTypes(LambdaExpression expr, Hashtable bindings)
		{
			if(expr == null || expr.NodeCount == 0 || bindings == null)
				return;
			ObjectCreationExpression ob = expr.Nodes[0] as ObjectCreationExpression;
			if(ob == null)
				return;
			ObjectInitializerExpression init = ob.ObjectInitializer;
			if(init == null)
				return;
			for(int i = 0; i < init.Initializers.Count; i++)
			{
				ElementReferenceExpression reference = init.Initializers[i] as ElementReferenceExpression;
				if(reference != null)
				{
					AnonymousType type = bindings[reference.Name] as AnonymousType;
					if(type != null && type.SplitOnMembers)
					{
						LanguageElementCollection newInitializers = SplitAnonymousTypeReference(reference.Name, type);
						if(newInitializers != null && newInitializers.Count > 0)
						    {
							    int index = init.Initializers.IndexOf(reference);
							    // The expanded members go in at the reference's position so their
							    // order matches the bundled type. They take its place among the
							    // detail nodes first, so Initializers, which attaches only what is
							    // not there yet, adds each of them once.
							    init.ReplaceDetailNode(reference, newInitializers);
							    init.Initializers.RemoveAt(index);
							    init.Initializers.InsertRange(index, newInitializers);
						    }
					}
				}
			}
		}


		/// <summary>
		/// Returns names, name ranges and types in parallel arrays of equal length. Method calls
		/// and method references, even inside parentheses, are skipped. For in and query-identifier
		/// declarations the values come from the query identifier; for other declarations the type
		/// stays null.
		/// </summary>
		string[] GetDeclarationNames(LanguageElementCollectionBase declarations, out SourceRange[] nameRanges, out TypeReferenceExpression[] types)
		{
			types = new TypeReferenceExpression[] {};
			nameRanges = new SourceRange[] {};
			if(declarations == null) return new string[0];
			ArrayList nameList = new ArrayList();
			ArrayList nameRangeList = new ArrayList();
			ArrayList typesList = new ArrayList();
			for(int i = 0; i < declarations.Count; i++)
			{
				LanguageElement declaration = ((NodeList)declarations)[i] as LanguageElement;
				if(declaration != null && IsSimpleDeclaration(declaration))
				{
					string name = declaration.Name;
					SourceRange nameRange = declaration.NameRange;
					TypeReferenceExpression always = null;
					if(declaration is InExpression)
					{
						InExpression inExpr = (InExpression)declaration;
						name = inExpr.QueryIdent.Name;
						nameRange = inExpr.QueryIdent.NameRange;
						always = inExpr.QueryIdent.MemberTypeReference;
					}
					else if(declaration is QueryIdent)
					{
						QueryIdent ident = (QueryIdent)declaration;
						name = ident.Name;
						nameRange = ident.NameRange;
						always = ident.MemberTypeReference;
					}
					nameList.Add(name);
					nameRangeList.Add(nameRange);
					typesList.Add(always);
				}
			}
			nameRanges = (SourceRange[])nameRangeList.ToArray(typeof(SourceRange));
			types = (TypeReferenceExpression[])typesList.ToArray(typeof(TypeReferenceExpression));
			return (string[])nameList.ToArray(typeof(string));
		}

		internal AnonymousType FindAnonymousType(string name)
		{
			if(name == null)
				return null;
			return _Bindings[name] as AnonymousType;
		}

		/// <summary>
		/// Tries 0, 1, 2 and so on, returning the first unbound name. A name is reserved only when
		/// bound, so two calls with no bind between them return the same name.
		/// </summary>
		public string GetUniqueTransparentIdentifierName()
		{
			string transparentName = string.Empty;
			const int maxTransparentIdentifierCount = 100000;
			for(int i = 0; i < maxTransparentIdentifierCount; i++)
			{
				transparentName = GetTransparentIdentifierName(i);
				if(!_Bindings.ContainsKey(transparentName))
					return transparentName;
			}
			System.Diagnostics.Debug.Fail("Error: the transparent identifier name is not unique.");
			return transparentName;
		}

		public string RegisterIterator(LanguageElementCollectionBase declarations, out TypeReferenceExpression itType, out SourceRange nameRange)
		{
			return RegisterIterator(declarations, false, out itType, out nameRange);
		}

		bool IsSimpleDeclaration(LanguageElement element)
		{
			ParenthesizedExpression parExpr = element as ParenthesizedExpression;
			if(parExpr != null)
		        return IsSimpleDeclaration(parExpr.Expression);
			return !(element is MethodReferenceExpression || element is MethodCallExpression);
		}

		/// <summary>
		/// If exactly one simple name results, it becomes the iterator itself and its range and
		/// type are reported. Otherwise a fresh transparent name is bound to all the names and
		/// returned with an empty range and a null type. Empty input returns the fresh name
		/// unbound.
		/// </summary>
		public string RegisterIterator(LanguageElementCollectionBase declarations, bool canSplitIterator, out TypeReferenceExpression itType, out SourceRange nameRange)
		{
			nameRange = SourceRange.Empty;
			itType = null;
			string transparentName = GetUniqueTransparentIdentifierName();
			if(declarations == null || declarations.Count == 0) return transparentName;
			SourceRange[] ranges;
			TypeReferenceExpression[] types;
			string[] names = GetDeclarationNames(declarations, out ranges, out types);
			if(names.Length == 1)
			{
				nameRange = ranges[0];
				itType = types[0];
				return names[0];
			}
			BindIdentifier(transparentName, canSplitIterator, names);
			return transparentName;
		}

		public void BindIdentifier(string name, params string[] memberNames)
		{
			BindIdentifier(name, false, memberNames);
		}
			
		/// <summary>
		/// A second binding of the same name is ignored. Members equal to the name itself, compared
		/// case-insensitively, are skipped. A member that is already bound nests as its anonymous
		/// type, which is the chain BuildQualifier later walks. Any other member becomes an
		/// AnonymousMethod.
		/// </summary>
		public void BindIdentifier(string name, bool canSplitIterator, params string[] memberNames)
		{
			if(name == null || name.Length == 0 || memberNames == null)
				return;
			if(_Bindings.Contains(name))
				return;
			AnonymousType type = new AnonymousType(name);
			type.SplitOnMembers = canSplitIterator;
			_Bindings.Add(name, type);
			for(int i = 0; i < memberNames.Length; i++)
			{
				string memberName = memberNames[i];
				if(string.Compare(memberName, name, true) != 0)
				{
					AnonymousType memberType = FindAnonymousType(memberName);
					if(memberType != null)
						type.AddNode(memberType);
					else
					{
                  AnonymousMethod method = new AnonymousMethod(memberName);
						type.AddNode(method);
					}
				}
			}
		}

		/// <summary>
		/// The lambda list is gathered once, before any rewriting. Every lambda is split before any
		/// is qualified.
		/// </summary>
		public void ProcessTransparentIdentifiers(LanguageElement element)
		{
			if(element == null)
				return;
			LambdaExpression[] lambdas = CollectTransparentLambdas(element, _Bindings);
			if(lambdas == null)
				return;
			for(int i = 0; i < lambdas.Length; i++)
				SplitAnonymousTypes(lambdas[i], _Bindings);
			for(int i = 0; i < lambdas.Length; i++)
			{
				AddNecesseryQualifiers(lambdas[i], _Bindings);
			}
		}

		public void Clear()
		{
			_Bindings.Clear();
		}
	}

	/// <summary>
	/// Accepts only lambdas with a parameter named after a key in the shared bindings table.
	/// </summary>
	internal class TransparentLambdasFilter : ElementFilterBase
	{
		Hashtable _Identifiers;

		public TransparentLambdasFilter(Hashtable identifiers) : base()
		{
			_Identifiers = identifiers;
		}

		private bool HasTransparentIdentifier(ILambdaExpression expr)
		{
			if(expr == null) 
				return false;
			IParameterElementCollection parameters = expr.Parameters;
			if(parameters == null)
				return false;
			int count = parameters.Count;
			for(int i = 0; i < count; i++)
				if(_Identifiers.Contains(parameters[i].Name))
					return true;
			return false;
		}

		#region IElementFilter implementation

		public override bool Apply(IElement element)
		{
			return element is ILambdaExpression && HasTransparentIdentifier((ILambdaExpression)element);
		}

		public override bool SkipChildren(IElement element)
		{
			return false;
		}

		#endregion
	}
}
