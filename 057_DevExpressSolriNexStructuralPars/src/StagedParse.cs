/*
 * Defines three serializable node lists that give typed, interface-based access to their items, a
 * static ElementConverter that turns IElement descriptions into LanguageElement nodes, and an
 * address-of expression node that owns one operand. In ElementConverter, Build hands the element
 * to BuildElement, which tries namespace, type, member and type reference in that order. When
 * member nodes are requested, members built from the element's direct children are then attached.
 * The Set helpers copy base types, access flags, type references and parameters onto each new
 * node. LiteAddressOfExpression keeps its operand's parent link in step through construction,
 * cloning and ReadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using EnvDTE;
using VSLangProj;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Items that are not ITypeParameter stay in the list but read as null through the
	/// ITypeParameterCollection indexer.
	/// </summary>
	[Serializable]
	class LiteTypeParameterCollection : NodeList, ITypeParameterCollection, ISerializableCollection
	{
		/// <summary>
		/// Hands the base class a new empty list of this same collection type.
		/// </summary>
		protected override NodeList CreateInstance()
		{
			return new LiteTypeParameterCollection();
		} //CreateInstance
		#region ISerializableCollection Members

		/// <summary>
		/// Fixed tag that ISerializableCollection uses to report which kind of list this is.
		/// </summary>
		public CollectionType CollectionType { get { return CollectionType.TypeParameterCollection; } }

		#endregion
		#region ITypeParameterCollection Members

		int ITypeParameterCollection.IndexOf(ITypeParameter t)
		{
			return base.IndexOf(t);
		} //IndexOf

		/// <summary>
		/// Scans in index order and returns the first ITypeParameter whose Name equals name under
		/// case-sensitive string equality. Items that are not ITypeParameter are skipped, and null
		/// is returned when nothing matches.
		/// </summary>
		ITypeParameter ITypeParameterCollection.Find(string name)
		{
			// Count is read once before the loop.
			int count = Count;
			for(int i = 0; i < count; ++i)
			{
				ITypeParameter item = this[i] as ITypeParameter;
				if(item != null && item.Name == name)
					return item;
			}
			return null;
		}

		ITypeParameter ITypeParameterCollection.this[int index]
		{
			get { return this[index] as ITypeParameter; }
		}

		#endregion
	} //LiteTypeParameterCollection

	/// <summary>
	/// Works like the type parameter list, but its items are viewed as IXmlAttributeDeclaration,
	/// and an item of any other type reads as null through the indexer.
	/// </summary>
	[Serializable]
	class LiteXmlAttributeDeclarationCollection : NodeList, IXmlAttributeDeclarationCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteXmlAttributeDeclarationCollection();
		} //CreateInstance
		#region ISerializableCollection Members
		public CollectionType CollectionType { get { return CollectionType.XmlAttributeDeclarationCollection; } }

		#endregion
		#region IXmlAttributeDeclarationCollection Members

		int IXmlAttributeDeclarationCollection.IndexOf(IXmlAttributeDeclaration e)
		{
			return base.IndexOf(e);
		} //IndexOf

		IXmlAttributeDeclaration IXmlAttributeDeclarationCollection.this[int index]
		{
			get { return this[index] as IXmlAttributeDeclaration; }
		}
		#endregion
	} //LiteXmlAttributeDeclarationCollection

	/// <summary>
	/// Same pattern for IXmlContentParticle items.
	/// </summary>
	[Serializable]
	class LiteXmlContentParticleCollection : NodeList, IXmlContentParticleCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteXmlContentParticleCollection();
		} //CreateInstance
		#region ISerializableCollection Members
		public CollectionType CollectionType { get { return CollectionType.XmlContentParticleCollection; } }

		#endregion
		#region IXmlContentParticleCollection Members

		int IXmlContentParticleCollection.IndexOf(IXmlContentParticle e)
		{
			return base.IndexOf(e);
		} //IndexOf

		IXmlContentParticle IXmlContentParticleCollection.this[int index]
		{
			get { return this[index] as IXmlContentParticle; }
		}
		#endregion
	} //LiteXmlContentParticleCollection

	/// <summary>
	/// IElement to LanguageElement
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ElementConverter
	{
		/// <summary>
		/// Placeholder type name passed to the Method, Property and Param constructors;
		/// SetTypeReference then attaches the real type when one is known.
		/// </summary>
		private const string STR_Void = "Void";
		/// <summary>
		/// Parameter name that ExcludeValueParameter strips from property parameter lists.
		/// </summary>
		private const string STR_Value = "value";

		/// <summary>
		/// All members are static, so the private constructor blocks instances.
		/// </summary>
		private ElementConverter() { }

#region Lite Object Building
		/// <summary>
		/// Copies the primary ancestor and then each secondary ancestor, in order, as newly built
		/// type references. A null argument or a null secondary list stops the copy at that point.
		/// </summary>
		private static void SetBaseTypes(TypeDeclaration type, ITypeElement element)
		{
			if(type is null || element is null)
				return;
			if(element.PrimaryAncestor != null)
				type.PrimaryAncestorType = BuildTypeReference(element.PrimaryAncestor);
			if(element.SecondaryAncestors is null)
				return;
			int count = element.SecondaryAncestors.Count;
			for(int i = 0; i < count; ++i)
			{
				ITypeReferenceExpression reference = element.SecondaryAncestors[i];
				type.AddSecondaryAncestorType(BuildTypeReference(reference));
			}
		}

		/// <summary>
		/// Resets the node's access specifiers to a new AccessSpecifiers object, then copies the
		/// visibility and the six modifier flags from member. A null argument leaves the node
		/// unchanged.
		/// </summary>
		private static void SetAccessModifiers(AccessSpecifiedElement access, IMemberElement member)
		{
			if(access is null || member is null)
				return;
			access.SetAccessSpecifiers(new AccessSpecifiers());
			access.SetVisibility(member.Visibility);
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
		}
		/// <summary>
		/// Overload for Get and Set accessors: it assigns Visibility directly and does not reset
		/// any specifier object first.
		/// </summary>
		private static void SetAccessModifiers(Accessor access, IMemberElement member)
		{
			if(access is null || member is null)
				return;
			access.Visibility = member.Visibility;
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
		}
		/// <summary>
		/// The built reference is both the member's type and one of its detail nodes, so it becomes
		/// part of the node tree as well as a property value.
		/// </summary>
		private static void SetTypeReference(Member member, ITypeReferenceExpression type)
		{
			if(type is null || member is null)
				return; 
			TypeReferenceExpression reference = BuildTypeReference(type);
			if(type == null)
				return;
			member.MemberTypeReference = reference;
			member.AddDetailNode(reference);
		}
		/// <summary>
		/// The same collection is stored as the parameter list and also added as detail nodes.
		/// </summary>
		private static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters)
		{
			if(member is null || parameters is null)
				return;
			member.SetParameters(parameters);
			member.AddDetailNodes(parameters);
		}
		/// <summary>
		/// Always returns a collection, which is empty for null input. Unlike BuildParameters, it
		/// adds each BuildParameter result as returned, without a null check.
		/// </summary>
		private static LanguageElementCollection GetParameters(IParameterElementCollection parameters)
		{
			LanguageElementCollection list = new LanguageElementCollection();
			if(parameters is null) return list;
			for(int i = 0; i < parameters.Count; ++i)
				list.Add(BuildParameter(parameters[i]));
			return list;
		}
		/// <summary>
		/// Empty for null or empty input. When a language service is registered and reports the
		/// name as built-in, its simple form is returned; otherwise the name comes back unchanged.
		/// </summary>
		private static string GetSimpleTypeName(string typeName)
		{
			if(typeName is null || typeName == string.Empty)
				return string.Empty;
			if(ParserServices.HasLanguageService)
			{
				ILanguageService languageService = ParserServices.LanguageService;
				if(languageService.IsBuiltInType(typeName))
					return languageService.GetSimpleTypeName(typeName);
			}
			return typeName;
		}
		/// <summary>
		/// Keeps only Param items whose Name is not exactly "value" and drops any other item type.
		/// For example, (index, value) becomes (index). parameters must not be null, because Count
		/// is read directly.
		/// </summary>
		private static LanguageElementCollection ExcludeValueParameter(LanguageElementCollection parameters)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			for(int i = 0; i < parameters.Count; ++i)
			{
				Param item = parameters[i] as Param;
				if(item != null && item.Name != STR_Value)
					result.Add(item);
			}
			return result;
		}
#endregion

		/// <summary>
		/// The first builder that returns non-null wins, so an element whose ElementType is
		/// Namespace never reaches the type or member builders. Kinds that none of them handle and
		/// that are not ITypeReferenceExpression give null.
		/// </summary>
		private static LanguageElement BuildElement(IElement element)
		{
			if(element == null)
				return null;
			LanguageElement result = BuildNamespace(element);
			if(result != null)
				return result;
			result = BuildType(element);
			if(result != null)
				return result;
			result = BuildMember(element);
			if(result != null)
				return result;
			ITypeReferenceExpression type = element as ITypeReferenceExpression;
			if(type != null)
				return BuildTypeReference(type);
			return null;
		}

		/// <summary>
		/// Chosen by ElementType alone; only the name is copied.
		/// </summary>
		private static LanguageElement BuildNamespace(IElement element)
		{
			if(element is null || element.ElementType != LanguageElementType.Namespace)
				return null;
			return new Namespace(element.Name);
		}
		/// <summary>
		/// Dispatches on ElementType and casts to the matching interface. An element whose
		/// ElementType does not match its actual interface throws InvalidCastException here.
		/// </summary>
		private static LanguageElement BuildType(IElement element)
		{
			if(element == null)
				return null;
			switch(element.ElementType)
			{
				case LanguageElementType.Class:
					return BuildClass((IClassElement)element);
				case LanguageElementType.Module:
					return BuildModule((IModuleElement)element);
				case LanguageElementType.Interface:
					return BuildInterface((IInterfaceElement)element);
				case LanguageElementType.Enum:
					return BuildEnumeration((IEnumerationElement)element);
				case LanguageElementType.Struct:
					return BuildStruct((IStructElement)element);
			}
			return null;
		} //BuildType

		/// <summary>
		/// Classes get base types and access flags. Modules below get access flags only.
		/// </summary>
		private static LanguageElement BuildClass(IClassElement element)
		{
			if(element == null)
				return null;
			Class result = new Class(element.Name);
			SetBaseTypes(result, element);
			SetAccessModifiers(result, element);
			return result;
		} //BuildClass

		private static LanguageElement BuildModule(IModuleElement element)
		{
			if(element is null)
				return null;
			Module result = new Module(element.Name);
			SetAccessModifiers(result, element);
			return result;
		} //BuildModule

		private static LanguageElement BuildInterface(IInterfaceElement element)
		{
			if(element is null)
				return null;
			Interface result = new Interface(element.Name);
			SetBaseTypes(result, element);
			SetAccessModifiers(result, element);
			return result;
		} //BuildInterface

		private static LanguageElement BuildEnumeration(IEnumerationElement element)
		{
			if(element is null)
				return null;
			Enumeration result = new Enumeration(element.Name);
			SetBaseTypes(result, element);
			SetAccessModifiers(result, element);
			return result;
		}
		private static LanguageElement BuildStruct(IStructElement element)
		{
			if(element is null)
				return null;
			Struct result = new Struct(element.Name);
			SetBaseTypes(result, element);
			SetAccessModifiers(result, element);
			return result;
		}
		/// <summary>
		/// Const, Variable and InitializedVariable all read the element as IFieldElement and differ
		/// only in which node class is created.
		/// </summary>
		private static LanguageElement BuildMember(IElement element)
		{
			if(element == null)
				return null;
			switch(element.ElementType)
			{
				case LanguageElementType.Const :
					return BuildConst((IFieldElement)element);
				case LanguageElementType.Method:
					return BuildMethod((IMethodElement)element);
				case LanguageElementType.Variable:
					return BuildVariable((IFieldElement)element);
				case LanguageElementType.Property:
					return BuildProperty((IPropertyElement)element);
				case LanguageElementType.Event:
					return BuildEvent((IEventElement)element);
				case LanguageElementType.InitializedVariable:
					return BuildInitializedVariable((IFieldElement)element);
				case LanguageElementType.EnumElement:
					return BuildEnumElement((IEnumElement)element);
			}
			return null;
		} //BuildMember

		/// <summary>
		/// Looks only at direct children and only at those that are IMemberElement. Child kinds
		/// that BuildMember does not handle, and null results, are skipped, and no deeper children
		/// are visited. element must be non-null.
		/// </summary>
		private static LanguageElementCollection BuildMembers(IElement element)
		{
			IElementCollection children = element.Children;
			int count = children.Count;
			LanguageElementCollection results = new LanguageElementCollection();
			for(int i = 0 ; i < count ; ++i)
			{
				IElement child = children[i];
				if(child != null)
				{
					if(child is IMemberElement)
					{
						LanguageElement result = BuildMember(child);
						if(result != null)
							results.Add(result);
					}
				}
			}
			return results;
		} //BuildMembers

		/// <summary>
		/// MethodType starts as Void. Constructors become Constructor, and otherwise a non-null
		/// element.Type makes it Function; for example, a method returning int gets Function with
		/// an int type reference. The type reference, access flags and parameters are attached
		/// afterwards.
		/// </summary>
		private static LanguageElement BuildMethod(IMethodElement element)
		{
			if(element is null)
				return null;
			string typeName = STR_Void;
			Method result = new Method(typeName, element.Name);
			result.MethodType = MethodTypeEnum.Void;
			if(element.IsConstructor)
				result.MethodType = MethodTypeEnum.Constructor;
			else if(result.IsDestructor)
				result.MethodType = MethodTypeEnum.Destructor;
			else  if(element.Type != null)
				result.MethodType = MethodTypeEnum.Function;
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetParameters(result, GetParameters(element.Parameters));
			return result;
		} //BuildMethod

		/// <summary>
		/// A Get or Set child node is added only when that accessor exists, and each takes the
		/// accessor's own access flags rather than the property's. Indexer parameters are built and
		/// then filtered so that any parameter named "value" is excluded.
		/// </summary>
		private static LanguageElement BuildProperty(IPropertyElement element)
		{
			if(element is null)
				return null;
			string typeName = STR_Void;
			Property result = new Property(typeName, element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			if(element.GetMethod != null)
			{
				Get get = new Get();
				SetAccessModifiers(get, element.GetMethod);
				result.AddNode(get);
			}
			if(element.SetMethod != null)
			{
				Set set = new Set();
				SetAccessModifiers(set, element.SetMethod);
				result.AddNode(set);
			} 
			if(element.Parameters != null)
			{
				LanguageElementCollection parameters = BuildParameters(element.Parameters);
				// BuildParameters returns non-null here because element.Parameters was checked
				// just above, which meets ExcludeValueParameter's non-null requirement.
				SetParameters(result, ExcludeValueParameter(parameters));
			}
			return result;
		} //BuildProperty

		/// <summary>
		/// Events, constants and plain variables each get a name, a type reference and access
		/// flags.
		/// </summary>
		private static LanguageElement BuildEvent(IEventElement element)
		{
			if(element is null)
				return null;
			Event result = new Event(element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			return result;
		} //BuildEvent

		private static LanguageElement BuildConst(IFieldElement element)
		{
			if(element is null)
				return null;
			Const result = new Const(element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			return result;
		} //BuildConst

		private static LanguageElement BuildInitializedVariable(IFieldElement element)
		{
			if(element is null)
				return null;
			// Initialized variables start with an empty type name instead of the "Void"
			// placeholder.
			InitializedVariable result = new InitializedVariable(string.Empty, element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			return result;
		} //BuildInitializedVariable

		private static LanguageElement BuildVariable(IFieldElement element)
		{
			if(element is null)
				return null;
			Variable result = new Variable(element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			return result;
		} //BuildVariable

		/// <summary>
		/// Enum elements carry only a name and access flags, with no type reference.
		/// </summary>
		private static LanguageElement BuildEnumElement(IEnumElement element)
		{
			if(element is null)
				return null;
			EnumElement result = new EnumElement(element.Name);
			SetAccessModifiers(result, element);
			return result;
		} //BuildEnumElement

		/// <summary>
		/// Copies direction and optionality from the source; visibility is always set to Private,
		/// whatever the source says.
		/// </summary>
		private static Param BuildParameter(IParameterElement element)
		{
			if(element is null)
				return null;
			string typeName = STR_Void;
			Param result = new Param(typeName, element.Name);
			SetTypeReference(result, element.Type);
			result.Direction = element.Direction;
			result.IsOptional = element.IsOptional;
			result.SetVisibility(MemberVisibility.Private);
			return result;
		} //BuildParameter

		/// <summary>
		/// Returns null for null input, unlike GetParameters, and leaves out null Param results.
		/// </summary>
		private static LanguageElementCollection BuildParameters(IParameterElementCollection parameters)
		{
			if(parameters is null)
				return null; 
			LanguageElementCollection results = new LanguageElementCollection();
			int count = parameters.Count;
			for(int i = 0 ; i < count ; ++i)
			{
				Param element = BuildParameter(parameters[i]);
				if(element != null)
					results.Add(element);
			}
			return results;
		} //BuildParameters

		/// <summary>
		/// Builds the reference recursively through BaseType. A reference with a base becomes
		/// either an array of type.Rank over that base or a wrapper of kind TypeReferenceType; one
		/// without a base is a named leaf. For example, int[] with BaseType int gives leaf "int"
		/// wrapped as rank 1. Type arguments are added only when IsGeneric is set, at each level
		/// separately.
		/// </summary>
		private static TypeReferenceExpression BuildTypeReference(ITypeReferenceExpression type)
		{
			if(type is null)
				return null;
			TypeReferenceExpression baseType = BuildTypeReference(type.BaseType);
			TypeReferenceExpression expr = null;
			if(baseType != null)
			{
				if(type.IsArrayType)
					expr = new TypeReferenceExpression(baseType, type.Rank);
				else
					expr = new TypeReferenceExpression(baseType, type.TypeReferenceType);
			}
			else
				expr = new TypeReferenceExpression(type.Name);
			if(!type.IsGeneric)
				return expr;
			if(expr != null)
				expr.TypeArguments = BuildTypeReferences(type.TypeArguments);
			return expr;
		} //BuildTypeReference

		/// <summary>
		/// Always returns a collection, which is empty when typeRefs is null or has no items;
		/// elements map one to one, in order.
		/// </summary>
		private static TypeReferenceExpressionCollection BuildTypeReferences(ITypeReferenceExpressionCollection typeRefs)
		{
			if(typeRefs is null || typeRefs.Count == 0)
				return new TypeReferenceExpressionCollection(); 
			TypeReferenceExpressionCollection results = new TypeReferenceExpressionCollection();
			int count = typeRefs.Count;
			for(int i = 0 ; i < count ; ++i)
				results.Add(BuildTypeReference(typeRefs[i]));
			return results;
		} //BuildTypeReferences

		/// <summary>
		/// Shortcut that builds the element together with its member nodes.
		/// </summary>
		public static LanguageElement Build(IElement element)
		{
			return Build(element, true);
		} //Build

		/// <summary>
		/// With buildNodes false, the bare element is returned, or null when nothing could be
		/// built. Otherwise members are added only when a node was built, which also guarantees
		/// element is non-null when BuildMembers reads its Children.
		/// </summary>
		public static LanguageElement Build(IElement element, bool buildNodes)
		{
			LanguageElement result = BuildElement(element);
			if(!buildNodes)
				return result;
			if(result == null)
				return null;
			LanguageElementCollection children = BuildMembers(element);
			if(children != null)
				result.AddNodes(children);
			return result;
		} //Build

	} //ElementConverter

	/// <summary>
	/// Holds one operand expression, and that operand's parent is set to this node.
	/// </summary>
	[Serializable]
	class LiteAddressOfExpression : LiteExpression, IAddressOfExpression
	{
		private LiteExpression _Expression;

		public LiteAddressOfExpression() { ; }
		public LiteAddressOfExpression(LiteExpression expression)
		{
			SetExpression(expression);
		} //ctor
		/// <summary>
		/// Visits only the operand, and nothing when there is none.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if(_Expression != null)
				visitor.Visit(_Expression);
		} //Accept

		/// <summary>
		/// Yields zero or one child.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_Expression != null)
				yield return _Expression;
		} //GetAllChildren

		/// <summary>
		/// Stores the operand and points its parent at this node; null simply clears the operand.
		/// </summary>
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		} //SetExpression

		/// <summary>
		/// Base data is copied first. The operand is then cloned with the same options, so the copy
		/// owns a separate child whose parent is the copy. A source of another type contributes
		/// only its base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteAddressOfExpression))
				return;
			LiteAddressOfExpression typedSource = (LiteAddressOfExpression) source;
			if(typedSource._Expression != null)
				SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
		} //CloneDataFrom

		/// <summary>
		/// Writes base data and then the operand; ReadData reads them in the same order, so the two
		/// must change together.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData (writer);
			Write(writer, _Expression);
		} //WriteData

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData (reader);
			// Routing through SetExpression restores the operand's parent link after
			// deserialization.
			SetExpression((LiteExpression)Read(reader));
		} //ReadData

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}//ReplaceChild

		#region ILiteElement Members

		/// <summary>
		/// Builds an empty instance and fills it through CloneDataFrom, so all copy rules live in
		/// one place.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAddressOfExpression result = new LiteAddressOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		} //Clone

		#endregion
		#region ILiteElement Members

		/// <summary>
		/// A null resolver gives null; otherwise the resolver decides what this node resolves to.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if(resolver == null) 
				return null;
			return resolver.Resolve(this);
		} //Resolve

		#endregion
		#region IAddressOfExpression Members

		public IExpression Expression { get { return _Expression; } }

		#endregion
		#region IElement Members

		public override LanguageElementType ElementType { get { return LanguageElementType.AddressOfExpression; } }

		public override int ImageIndex { get { return 102; } }
		#endregion
	} //LiteAddressOfExpression
} //Namespace
