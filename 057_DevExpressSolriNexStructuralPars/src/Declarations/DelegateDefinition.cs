/*
 * Models a delegate declaration as a member with parameters that also answers the ITypeElement
 * questions, so type queries can treat it like a type. Its only members, Invoke, BeginInvoke and
 * EndInvoke, are not stored. DelegateMethods builds fresh prototypes from MemberType and the
 * parameters on every read, and both Members and FindMembers go through that property. Ancestry is
 * decided by name alone: Is and DescendsFrom compare strings against the delegate's own full name
 * and three fixed base names, and the resolver overloads ignore the resolver. Base-type and
 * descendant queries return null or empty arrays.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A delegate type: its return type is the member type, its parameters are those of the
	/// methods it stands for. A delegate has no members of its own but the methods Invoke,
	/// BeginInvoke and EndInvoke, and no ancestors but System.MulticastDelegate.
	/// </summary>
	[Serializable]
	public class DelegateDefinition : MemberWithParameters, IDelegateElement
	{
		/// <summary>
		/// These are the full names a delegate always descends from. DescendsFrom compares against
		/// them exactly, so a short name such as MulticastDelegate does not match.
		/// </summary>
		const string STR_MulticastDelegate = "System.MulticastDelegate";
		const string STR_Delegate = "System.Delegate";
		const string STR_Object = "System.Object";

		public DelegateDefinition()
		{
		}
		public DelegateDefinition(string name)
			: base(name)
		{
		}
		public DelegateDefinition(string memberType, string name)
			: base(memberType, name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DelegateDefinition result = new DelegateDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Delegate; }
		}
		public override int GetImageIndex()
		{
			return 11;
		}
		public string FullName
		{
			get { return GetFullName(); }
		}

		#region Methods
		/// <summary>
		/// Returns a separate copy of the parameter at index, so the generated methods never share
		/// Param nodes with the delegate or with each other; an entry that is not a Param gives
		/// null.
		/// </summary>
		Param CloneParameter(int index)
		{
			Param parameter = Parameters[index] as Param;
			return parameter == null ? null : (Param)parameter.Clone();
		}
		/// <summary>
		/// Setting the parent lets each generated method reach the delegate through its parent
		/// chain, even though no stored member list here holds it.
		/// </summary>
		MethodPrototype CreateMethod(string memberType, string name)
		{
			MethodPrototype method = new MethodPrototype(memberType, name);
			method.Visibility = MemberVisibility.Public;
			method.IsVirtual = true;
			method.SetParent(this);
			return method;
		}
		/// <summary>
		/// The methods of the delegate type: Invoke with the delegate's signature, and the
		/// asynchronous pair BeginInvoke and EndInvoke.
		/// </summary>
		public IElementCollection DelegateMethods
		{
			// The methods are built anew on each read, so every call returns new objects and edits
			// to them are not kept. For a delegate int D(int a, ref int b), this yields Invoke(int
			// a, ref int b) returning int, BeginInvoke(int a, ref int b, AsyncCallback callback,
			// Object object) returning IAsyncResult, and EndInvoke(ref int b, IAsyncResult result)
			// returning int.
			get
			{
				IElementCollection result = new IElementCollection();
				MethodPrototype invoke = CreateMethod(MemberType, "Invoke");
				MethodPrototype beginInvoke = CreateMethod("System.IAsyncResult", "BeginInvoke");
				MethodPrototype endInvoke = CreateMethod(MemberType, "EndInvoke");
				for (int i = 0; i < ParameterCount; i++)
				{
					invoke.AddParameter(CloneParameter(i));
					beginInvoke.AddParameter(CloneParameter(i));
					// EndInvoke takes only the out and ref parameters; by-value parameters go to
					// Invoke and BeginInvoke only.
					Param parameter = Parameters[i] as Param;
					if (parameter != null && (parameter.IsOutParam || parameter.IsReferenceParam))
						endInvoke.AddParameter(CloneParameter(i));
				}
				// These are appended after the delegate's own parameters, so the callback and
				// state object always come last, as does EndInvoke's result parameter.
				beginInvoke.AddParameter(new Param("System.AsyncCallback", "callback"));
				beginInvoke.AddParameter(new Param("System.Object", "object"));
				endInvoke.AddParameter(new Param("System.IAsyncResult", "result"));
				result.Add(invoke);
				result.Add(beginInvoke);
				result.Add(endInvoke);
				return result;
			}
		}
		#endregion

		#region ITypeElement
		/// <summary>
		/// A delegate derives from System.MulticastDelegate, which the source does not name.
		/// </summary>
		ITypeReferenceExpression ITypeElement.PrimaryAncestor
		{
			get { return null; }
		}
		ITypeReferenceExpressionCollection ITypeElement.SecondaryAncestors
		{
			get { return new TypeReferenceExpressionCollection(); }
		}
		/// <summary>
		/// The delegate's methods.
		/// </summary>
		IMemberElementCollection ITypeElement.Members
		{
			get
			{
				// Wraps the generated methods in a new member collection; as with DelegateMethods,
				// each read yields fresh objects.
				MemberElementCollection result = new MemberElementCollection();
				result.AddRange(DelegateMethods);
				return result;
			}
		}
		bool ITypeElement.IsTypeParameter
		{
			get { return false; }
		}
		/// <summary>
		/// The base type, System.MulticastDelegate, is not declared in the source.
		/// </summary>
		ITypeElement ITypeElement.GetBaseType()
		{
			return null;
		}
		ITypeElement ITypeElement.GetBaseType(ISourceTreeResolver resolver)
		{
			return null;
		}
		ITypeElement[] ITypeElement.GetBaseTypes()
		{
			return new ITypeElement[0];
		}
		ITypeElement[] ITypeElement.GetBaseTypes(ISourceTreeResolver resolver)
		{
			return new ITypeElement[0];
		}
		/// <summary>
		/// A delegate type is sealed: nothing descends from it.
		/// </summary>
		ITypeElement[] ITypeElement.GetDescendants()
		{
			return new ITypeElement[0];
		}
		ITypeElement[] ITypeElement.GetDescendants(IElement scope)
		{
			return new ITypeElement[0];
		}
		ITypeElement[] ITypeElement.GetDescendants(ISourceTreeResolver resolver)
		{
			return new ITypeElement[0];
		}
		ITypeElement[] ITypeElement.GetDescendants(ISourceTreeResolver resolver, IElement scope)
		{
			return new ITypeElement[0];
		}
		/// <summary>
		/// True for the delegate's own full name and for its ancestors.
		/// </summary>
		public override bool Is(string fullTypeName)
		{
			// For a delegate whose full name is N.D, Is("N.D"), Is("System.Delegate") and
			// Is("System.Object") are true, and any other name is false.
			return fullTypeName == FullName || DescendsFrom(fullTypeName);
		}
		public override bool Is(ITypeElement type)
		{
			// Reference identity short-circuits; otherwise the check falls back to comparing the
			// other type's full name string.
			return type != null && (ReferenceEquals(type, this) || Is(type.FullName));
		}
		public override bool Is(Type type)
		{
			// Reflection writes nested types as Outer+Inner; replacing '+' with '.' gives the
			// dotted form, so A.B+D is compared as A.B.D.
			return type != null && Is(type.FullName.Replace('+', '.'));
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			// The resolver is ignored, since ancestry here is decided by names alone.
			return Is(fullTypeName);
		}
		bool ITypeElement.Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return Is(type);
		}
		bool ITypeElement.Is(ISourceTreeResolver resolver, Type type)
		{
			return Is(type);
		}
		public bool DescendsFrom(string fullTypeName)
		{
			return fullTypeName == STR_MulticastDelegate || fullTypeName == STR_Delegate || fullTypeName == STR_Object;
		}
		bool ITypeElement.DescendsFrom(ITypeElement type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		bool ITypeElement.DescendsFrom(Type type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		bool ITypeElement.DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
		{
			return DescendsFrom(fullTypeName);
		}
		bool ITypeElement.DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		bool ITypeElement.DescendsFrom(ISourceTreeResolver resolver, Type type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		IMemberElement ITypeElement.FindMember(string name)
		{
			IMemberElementCollection members = ((ITypeElement)this).FindMembers(name);
			return members.Count == 0 ? null : members[0];
		}
		/// <summary>
		/// searchInAncestors has no effect; lookup covers only the generated methods.
		/// </summary>
		IMemberElement ITypeElement.FindMember(string name, bool searchInAncestors)
		{
			return ((ITypeElement)this).FindMember(name);
		}
		IMemberElement ITypeElement.FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			IMemberElementCollection members = ((ITypeElement)this).FindMembers(name, filter, searchInAncestors);
			return members.Count == 0 ? null : members[0];
		}
		IMemberElementCollection ITypeElement.FindMembers(string name)
		{
			return ((ITypeElement)this).FindMembers(name, null, false);
		}
		IMemberElementCollection ITypeElement.FindMembers(ISourceTreeResolver resolver, string name)
		{
			return ((ITypeElement)this).FindMembers(name, null, false);
		}
		IMemberElementCollection ITypeElement.FindMembers(string name, bool searchInAncestors)
		{
			return ((ITypeElement)this).FindMembers(name, null, searchInAncestors);
		}
		/// <summary>
		/// This is a linear, exact, case-sensitive match among the three generated methods, and a
		/// null filter accepts all. So FindMembers("Invoke") gives one method, and an unknown name
		/// gives an empty collection.
		/// </summary>
		IMemberElementCollection ITypeElement.FindMembers(string name, IElementFilter filter, bool searchInAncestors)
		{
			MemberElementCollection result = new MemberElementCollection();
			foreach (IElement method in DelegateMethods)
				if (method.Name == name && (filter == null || filter.Apply(method)))
					result.Add(method);
			return result;
		}
		#endregion
	}
}
