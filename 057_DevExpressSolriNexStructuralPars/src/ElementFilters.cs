/*
 * Each test is written once as a static predicate or lambda, and a single shared PredicateFilter
 * instance wraps it for callers that need an ElementFilterBase. The filters are built when the
 * class is first used and returned as the same objects every time. PredicateFilter rejects null
 * before calling the predicate. The public predicates, called directly, also return false for
 * null, because is and as tests fail on null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The common tests on declarations, as predicates (IsType, IsMember, ...) and as filters
	/// (Type, Method, ...) to search with. A member here is a member of a type: a method,
	/// property, event or field, not a type, a local or a parameter; a method is neither a
	/// constructor nor a destructor.
	/// </summary>
	public static class ElementFilters
	{
		class PredicateFilter : ElementFilterBase
		{
			readonly Func<IElement, bool> _Predicate;

			public PredicateFilter(Func<IElement, bool> predicate)
			{
				_Predicate = predicate;
			}
			public override bool Apply(IElement element)
			{
				return element != null && _Predicate(element);
			}
		}

		static readonly ElementFilterBase _Type = new PredicateFilter(IsType);
		static readonly ElementFilterBase _Namespace = new PredicateFilter(element => element is INamespaceElement);
		static readonly ElementFilterBase _Member = new PredicateFilter(IsMember);
		static readonly ElementFilterBase _Method = new PredicateFilter(IsMethod);
		static readonly ElementFilterBase _Constructor = new PredicateFilter(IsConstructor);
		/// <summary>
		/// Unlike Constructor, Destructor has no named predicate; its test exists only in this
		/// lambda.
		/// </summary>
		static readonly ElementFilterBase _Destructor = new PredicateFilter(element => element is IMethodElement && ((IMethodElement)element).IsDestructor);
		static readonly ElementFilterBase _Property = new PredicateFilter(IsProperty);
		static readonly ElementFilterBase _Event = new PredicateFilter(IsEvent);
		static readonly ElementFilterBase _Field = new PredicateFilter(element => element is IBaseVariable && ((IBaseVariable)element).IsField);
		static readonly ElementFilterBase _Local = new PredicateFilter(IsLocal);
		static readonly ElementFilterBase _PublicParameterLessMethod = new PredicateFilter(IsPublicParameterLessMethod);

		public static bool IsType(IElement element)
		{
			return element is ITypeElement;
		}
		public static bool IsTypeOrNamespace(IElement element)
		{
			return element is ITypeElement || element is INamespaceElement;
		}
		public static bool IsMember(IElement element)
		{
			// Nested types implement IMemberElement too, so they are excluded first. Then
			// variables that are locals or parameters are dropped, which leaves fields and members
			// that are not variables.
			if (!(element is IMemberElement) || element is ITypeElement)
				return false;
			IBaseVariable variable = element as IBaseVariable;
			return variable == null || !(variable.IsLocal || variable.IsParameter);
		}
		public static bool IsMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			// Type initializers count as constructors, not methods: a static constructor fails
			// IsMethod and passes IsConstructor.
			return method != null && !method.IsConstructor && !method.IsDestructor && !method.IsTypeInitializer;
		}
		public static bool IsConstructor(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && (method.IsConstructor || method.IsTypeInitializer);
		}
		public static bool IsProperty(IElement element)
		{
			return element is IPropertyElement;
		}
		public static bool IsEvent(IElement element)
		{
			return element is IEventElement;
		}
		public static bool IsLocal(IElement element)
		{
			return element is IBaseVariable && ((IBaseVariable)element).IsLocal;
		}
		public static bool IsExternMember(IElement element)
		{
			// IsMember runs first, so the cast is only reached for an IMemberElement.
			return IsMember(element) && ((IMemberElement)element).IsExtern;
		}
		public static bool IsNonPrivateMember(IElement element)
		{
			return IsMember(element) && ((IMemberElement)element).Visibility != MemberVisibility.Private;
		}
		/// <summary>
		/// A reference to void (void, Void, System.Void).
		/// </summary>
		public static bool IsVoidTypeRef(IElement typeReference)
		{
			if (typeReference == null)
				return false;
			string name = typeReference.Name;
			// The reference's Name is compared exactly, so VOID, or a qualified name other than
			// System.Void, returns false.
			return name == "void" || name == "Void" || name == "System.Void";
		}
		static bool IsPublicParameterLessMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			// IsMethod passing means method is non-null, and a null Parameters collection counts
			// as no parameters.
			return IsMethod(element) && method.Visibility == MemberVisibility.Public && (method.Parameters == null || method.Parameters.Count == 0);
		}

		public static ElementFilterBase Type
		{
			get { return _Type; }
		}
		public static ElementFilterBase Namespace
		{
			get { return _Namespace; }
		}
		public static ElementFilterBase Member
		{
			get { return _Member; }
		}
		public static ElementFilterBase Method
		{
			get { return _Method; }
		}
		public static ElementFilterBase Constructor
		{
			get { return _Constructor; }
		}
		public static ElementFilterBase Destructor
		{
			get { return _Destructor; }
		}
		public static ElementFilterBase Property
		{
			get { return _Property; }
		}
		public static ElementFilterBase Event
		{
			get { return _Event; }
		}
		public static ElementFilterBase Field
		{
			get { return _Field; }
		}
		public static ElementFilterBase Local
		{
			get { return _Local; }
		}
		public static ElementFilterBase PublicParameterLessMethod
		{
			get { return _PublicParameterLessMethod; }
		}
	}
}
