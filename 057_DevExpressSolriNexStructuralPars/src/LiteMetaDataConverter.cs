/*
 * Converts type and member metadata (ITypeInfo, IMemberInfo, parameters, attributes) into a tree
 * of lite metadata elements. The public BuildNamespace and BuildTypes entry points place each
 * built type into a collector under its namespace; a nested type is hung under a chain of
 * enclosing type elements, reusing any enclosing type already in the collector.
 * BuildNamespaceChildren and BuildTypeChildren instead fill an element the caller already holds
 * with child namespaces, types and members. NewTypeReference builds type references recursively,
 * splitting plain, generic, nested and array types. Most names pass through Intern, which shares
 * the optional string storage given at construction.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser
{
	internal class LiteMetaDataConverter
	{
		/// <summary>
		/// The "value" and "pretval" names are compared in lower case by ExcludeValueParameter, so
		/// accessor parameters with these names do not make a property an indexer.
		/// </summary>
		const string STR_Value = "value";
		const string STR_PRetValue = "pretval";
		/// <summary>
		/// A field with this exact name is hidden by IsHiddenEnumElement and never becomes an enum
		/// element.
		/// </summary>
		const string STR_EnumValue = "value__";
		const string STR_Separator = ".";
		/// <summary>
		/// Used both to detect a void return type in IsVoidType and as the default return type of a
		/// delegate whose Invoke method is not found.
		/// </summary>
		const string STR_SystemVoid = "System.Void";

		/// <summary>
		/// May be null. Intern then returns strings unchanged, so a converter built with the
		/// parameterless constructor still works, only without sharing strings.
		/// </summary>
		private GlobalStringStorage _Strings;
		public LiteMetaDataConverter()
			: this(null)
		{ }
		public LiteMetaDataConverter(GlobalStringStorage storage)
		{
			this._Strings = storage;
		}
		string Intern(string s)
		{
			if (_Strings == null)
				return s;
			return _Strings.InternString(s);
		}
		/// <summary>
		/// Uses the short Name, not FullName, with the by-ref suffix and any signature part
		/// removed. A null type yields an empty string, not null.
		/// </summary>
		string GetName(ITypeInfo typeInfo)
		{
			if (typeInfo == null)
				return String.Empty;
			string name = MetaDataUtils.RemoveByRefSuffix(typeInfo.Name);
			name = SourceModelUtils.RemoveSignaturePart(name);
			return Intern(name);
		}
		/// <summary>
		/// Prefers FullName and falls back to Name when FullName is null or empty. Used for generic
		/// or nested types that have no parent reference to qualify them.
		/// </summary>
		string GetTypeRefName(ITypeInfo typeInfo)
		{
			if (typeInfo == null)
				return String.Empty;
			string name = typeInfo.FullName;
			if (name == null || name.Length == 0)
				name = typeInfo.Name;
			name = MetaDataUtils.RemoveByRefSuffix(name);
			name = SourceModelUtils.RemoveSignaturePart(name);
			return Intern(name);
		}
		/// <summary>
		/// Member names only lose their signature part. No by-ref suffix is stripped here, unlike
		/// the type overload.
		/// </summary>
		string GetName(IMemberInfo memberInfo)
		{
			if (memberInfo == null)
				return String.Empty;

			string name = memberInfo.Name;
			name = SourceModelUtils.RemoveSignaturePart(name);
			return Intern(name);
		}
		/// <summary>
		/// Keeps the whole input, namespace included; only the by-ref suffix is removed. Null or
		/// empty input returns an empty string.
		/// </summary>
		string GetSimpleTypeName(string typeName)
		{
			if (typeName == null || typeName == String.Empty)
				return String.Empty;
			typeName = MetaDataUtils.RemoveByRefSuffix(typeName);
			return Intern(typeName);
		}
		/// <summary>
		/// Walks the element-type chain from the outermost type inward, appending each level. A
		/// by-ref level is not added, but its element type is still followed. For an array of
		/// arrays of int, the list is outer array, inner array, int, which
		/// NewTypeReference(ArrayList) reads from the end.
		/// </summary>
		void GetTypeInfoList(ArrayList types, ITypeInfo typeInfo)
		{
			if (!typeInfo.IsByRef)
				types.Add(typeInfo);
			if (typeInfo.HasElementType == false || typeInfo.ElementType == null)
				return;
			GetTypeInfoList(types, typeInfo.ElementType);
		}
		LiteMetaDataMethodElement CreateConstructor(string name)
		{
			return new LiteMetaDataConstructorElement(name);
		}
		LiteMetaDataMethodElement CreateProcedure(string name)
		{
			return new LiteMetaDataProcedureElement(name);
		}
		LiteMetaDataMethodElement CreateFunction(string name, LiteMetaDataTypeReferenceExpression type)
		{
			return new LiteMetaDataFunctionElement(name, type);
		}
		LiteMetaDataMethodElement CreateDestructor(string name)
		{
			return new LiteMetaDataDestructorElement(name);
		}
		LiteMetaDataNamespaceElement CreateNamespace(string name)
		{
			return new LiteMetaDataNamespaceElement(name);
		}
		LiteMetaDataDelegateElement CreateDelegate(string name, LiteMetaDataTypeReferenceExpression type)
		{
			return new LiteMetaDataDelegateElement(name, type);
		}
		LiteMetaDataTypeParameterElement CreateTypeParameter(string name)
		{
			return new LiteMetaDataTypeParameterElement(name);
		}
		LiteMetaDataEnumerationElement CreateEnumeration(string name)
		{
			return new LiteMetaDataEnumerationElement(name);
		}
		LiteMetaDataInterfaceElement CreateInterface(string name)
		{
			return new LiteMetaDataInterfaceElement(name);
		}
		LiteMetaDataClassElement CreateClass(string name)
		{
			return new LiteMetaDataClassElement(name);
		}
		LiteMetaDataModuleElement CreateModule(string name)
		{
			return new LiteMetaDataModuleElement(name);
		}
		LiteMetaDataStructElement CreateStruct(string name)
		{
			return new LiteMetaDataStructElement(name);
		}
		LiteMetaDataEnumElement CreateEnumElement(string name)
		{
			return new LiteMetaDataEnumElement(name);
		}
		/// <summary>
		/// Only a const field keeps the value; for any other field the value argument is dropped.
		/// </summary>
		LiteMetaDataFieldElement CreateField(string name, LiteMetaDataTypeReferenceExpression type, bool isConst, object value)
		{
			if (isConst)
				return new LiteMetaDataFieldConstElement(name, type, value);
			return new LiteMetaDataFieldElement(name, type);
		}
		LiteMetaDataEventElement CreateEvent(string name, LiteMetaDataTypeReferenceExpression type)
		{
			return new LiteMetaDataEventElement(name, type);
		}
		LiteMetaDataPropertyElement CreateProperty(string name, LiteMetaDataTypeReferenceExpression type)
		{
			return CreateProperty(name, type, false);
		}
		LiteMetaDataPropertyElement CreateProperty(string name, LiteMetaDataTypeReferenceExpression type, bool isIndexer)
		{
			if (isIndexer)
				return new LiteMetaDataIndexerPropertyElement(name, type);
			return new LiteMetaDataPropertyElement(name, type);
		}
		/// <summary>
		/// Constructor and destructor elements carry no type, and Void gives a procedure without a
		/// type. Function and any other enum value fall through to a function element that keeps
		/// the return type.
		/// </summary>
		LiteMetaDataMethodElement CreateMethod(MethodTypeEnum methodType, string name, LiteMetaDataTypeReferenceExpression type)
		{
			switch (methodType)
			{
				case MethodTypeEnum.Constructor:
					return CreateConstructor(name);
				case MethodTypeEnum.Destructor:
					return CreateDestructor(name);
				case MethodTypeEnum.Void:
					return CreateProcedure(name);
				case MethodTypeEnum.Function:
				default:
					return CreateFunction(name, type);
			}
		}
		LiteMetaDataParameterElement CreateParameter(string name, LiteMetaDataTypeReferenceExpression type)
		{
			return new LiteMetaDataParameterElement(name, type);
		}
		LiteMetaDataParameterElement CreateOptionalParameter(string name, LiteMetaDataTypeReferenceExpression type, LiteExpression expression)
		{
			return new LiteMetaDataOptionalParameterElement(name, type);
		}
		LiteMetaDataAttributeElement CreateAttribute(string name, LiteMetaDataTypeReferenceExpression typeRef)
		{
			return new LiteMetaDataAttributeElement(name, typeRef);
		}
		LiteMetaDataTypeReferenceExpression CreateSimpleTypeReferenceExpression(string name)
		{
			return new LiteMetaDataSimpleTypeReferenceExpression(name);
		}
		/// <summary>
		/// typeArguments must not be null, since its Length is read. NewTypeReference only calls
		/// this with a non-empty array.
		/// </summary>
		LiteMetaDataTypeReferenceExpression CreateSimpleGenericTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression[] typeArguments)
		{
			LiteMetaDataSimpleGenericTypeReferenceExpression element = new LiteMetaDataSimpleGenericTypeReferenceExpression(name);
			for (int i = 0; i < typeArguments.Length; i++)
				element.AddTypeArgument(typeArguments[i]);
			return element;
		}
		LiteMetaDataTypeReferenceExpression CreateQualifiedTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression source)
		{
			return new LiteMetaDataQualifiedTypeReferenceExpression(name, source);
		}
		LiteMetaDataTypeReferenceExpression CreateQualifiedGenericTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression source, LiteMetaDataTypeReferenceExpression[] typeArguments)
		{
			LiteMetaDataQualifiedGenericTypeReferenceExpression element = new LiteMetaDataQualifiedGenericTypeReferenceExpression(name, source);
			for (int i = 0; i < typeArguments.Length; i++)
				element.AddTypeArgument(typeArguments[i]);
			return element;
		}
		LiteMetaDataTypeReferenceExpression CreateArrayTypeReferenceExpression(LiteMetaDataTypeReferenceExpression type, ushort rank)
		{
			return new LiteMetaDataArrayTypeReferenceExpression(type, rank);
		}
		/// <summary>
		/// The cookie is looked up by assembly name in the AssemblyReferenceManager singleton. A
		/// type with no assembly leaves the reference's cookie unchanged; type itself must not be
		/// null.
		/// </summary>
		void SetTypeAssemblyCookie(LiteMetaDataTypeReferenceExpression typeRef, ITypeInfo type)
		{
			IAssemblyInfo info = type.Assembly;
			if (info == null)
				return;
			int cookie = AssemblyReferenceManager.Instance.GetAssemblyModelCookie(info.Name);
			typeRef.TypeAssemblyCookie = cookie;
		}
		/// <summary>
		/// Builds a reference only for the innermost element of an array chain. Generic parameters
		/// use their short name, so a T stays "T"; other types use their by-ref-stripped full name.
		/// </summary>
		LiteMetaDataTypeReferenceExpression CreateTypeReference(ITypeInfo type)
		{
			if (type == null)
				return null;
			string name = null;
			if (type.IsGenericParameter)
				name = GetName(type);
			else
				name = GetSimpleTypeName(type.FullName);

			LiteMetaDataTypeReferenceExpression typeRef = CreateSimpleTypeReferenceExpression(name);
			SetTypeAssemblyCookie(typeRef, type);
			return typeRef;
		}
		/// <summary>
		/// Counts the commas after the last '['. For a name ending in "[,,]" the substring has two
		/// commas, so the rank is 3. A null type, a null or empty name, or no bracket gives rank 1.
		/// </summary>
		ushort GetArrayRank(ITypeInfo type)
		{ // object[]
			if (type == null)
				return 1;
			string name = type.Name;
			if (name == null || name.Length == 0)
				return 1;
			int indexBegin = name.LastIndexOf("[");
			if (indexBegin < 0)
				return 1;
			name = name.Substring(indexBegin);

			ushort rank = 1;
			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] == ',')
					rank++;
			}
			return rank;
		}
		/// <summary>
		/// Takes the list from GetTypeInfoList, outermost first. A one-entry list is a plain
		/// reference. Otherwise the last entry, the element type, is referenced and then wrapped
		/// once per remaining entry.
		/// </summary>
		LiteMetaDataTypeReferenceExpression NewTypeReference(ArrayList types)
		{
			if (types == null || types.Count == 0)
				return null;
			LiteMetaDataTypeReferenceExpression typeRef = null;
			if (types.Count == 1)
			{
				ITypeInfo type = (ITypeInfo)types[0];
				typeRef = CreateTypeReference(type);
				return typeRef;
			}
			// array
			ITypeInfo typeInfo = (ITypeInfo)types[types.Count - 1];
			typeRef = CreateTypeReference(typeInfo);
			for (int i = 0; i < types.Count - 1; i++)
			{
				ushort rank = GetArrayRank((ITypeInfo)types[i]);
				LiteMetaDataTypeReferenceExpression array = CreateArrayTypeReferenceExpression(typeRef, rank);
				typeRef = array;
			}
			return typeRef;
		}
		/// <summary>
		/// Matches only by name against the parent reference's type arguments. A null collection or
		/// an empty name never excludes.
		/// </summary>
		bool IsArgumentToExclude(string argumentName, ITypeReferenceExpressionCollection argumentsToExclude)
		{
			if (argumentsToExclude == null || string.IsNullOrEmpty(argumentName))
				return false;
			foreach (ITypeReferenceExpression argumentToExclude in argumentsToExclude)
			{
				if (argumentToExclude.Name == argumentName)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Drops any argument whose name matches a type argument of the parent reference, so
		/// arguments that belong to the enclosing type appear only on the parent. For
		/// Outer&lt;T&gt;.Inner&lt;U&gt; with arguments [T, U], T is skipped and only U is kept.
		/// Null references are also dropped, so the result can be empty but is never null unless
		/// types is null.
		/// </summary>
		LiteMetaDataTypeReferenceExpression[] NewTypeReferences(ITypeInfo[] types, LiteMetaDataTypeReferenceExpression baseTypeForElementsToExclude)
		{
			if (types == null)
				return null;
			ArrayList list = new ArrayList();
			int count = types.Length;
			ITypeReferenceExpressionCollection argumentsToExclude = null;
			if (baseTypeForElementsToExclude != null)
				argumentsToExclude = baseTypeForElementsToExclude.TypeArguments;
			for (int i = 0; i < count; i++)
			{
				ITypeInfo info = types[i];
				if (IsArgumentToExclude(info.Name, argumentsToExclude))
					continue; // Excluded 
				LiteMetaDataTypeReferenceExpression element = NewTypeReference(info);
				if (element != null)
					list.Add(element);
			}
			return (LiteMetaDataTypeReferenceExpression[])list.ToArray(typeof(LiteMetaDataTypeReferenceExpression));
		}
		/// <summary>
		/// Has three paths: a plain reference for non-generic, non-nested, non-array types; a
		/// reference qualified by its parent for generic or nested types; and an array chain for
		/// arrays. An array without an element type yields null.
		/// </summary>
		LiteMetaDataTypeReferenceExpression NewTypeReference(ITypeInfo typeInfo)
		{
			if (typeInfo == null)
				return null;
			if (typeInfo.IsArray == false)
			{
				LiteMetaDataTypeReferenceExpression typeRef = null;
				if (typeInfo.IsGeneric == false && typeInfo.IsNested == false)
				{
					if (typeInfo.IsGenericParameter)
						typeRef = CreateSimpleTypeReferenceExpression(GetName(typeInfo));
					else
						typeRef = CreateSimpleTypeReferenceExpression(GetSimpleTypeName(typeInfo.FullName));
					SetTypeAssemblyCookie(typeRef, typeInfo);
					return typeRef;
				}
				// The parent reference is built recursively, so a deeply nested type produces a
				// chain of qualified references. When ParentType is null, rootTypeRef is null and
				// the simple forms below are used with the full name.
				LiteMetaDataTypeReferenceExpression rootTypeRef = this.NewTypeReference(typeInfo.ParentType);
				LiteMetaDataTypeReferenceExpression[] genericTypeRefArgs = this.NewTypeReferences(typeInfo.GenericArguments, rootTypeRef);
				// If every generic argument was excluded as belonging to the parent, the type
				// falls through to the non-generic branch and is referenced without arguments.
				if (typeInfo.IsGeneric == true && genericTypeRefArgs != null && genericTypeRefArgs.Length > 0)
				{
					if (rootTypeRef != null)
						typeRef = CreateQualifiedGenericTypeReferenceExpression(GetName(typeInfo), rootTypeRef, genericTypeRefArgs);
					else
						typeRef = CreateSimpleGenericTypeReferenceExpression(GetTypeRefName(typeInfo), genericTypeRefArgs);
				}
				else
				{
					if (rootTypeRef != null)
						typeRef = CreateQualifiedTypeReferenceExpression(GetName(typeInfo), rootTypeRef);
					else
						typeRef = CreateSimpleTypeReferenceExpression(GetTypeRefName(typeInfo));
				}
				SetTypeAssemblyCookie(typeRef, typeInfo);
				return typeRef;
			}
			if (typeInfo.HasElementType)
			{
				ArrayList types = new ArrayList();
				GetTypeInfoList(types, typeInfo);
				return NewTypeReference(types);
			}
			return null;
		}
		/// <summary>
		/// A null collection is ignored, so the element keeps its existing Parameters rather than
		/// being cleared.
		/// </summary>
		void SetParameters(LiteMetaDataMethodElement element, LiteParameterElementCollection parameters)
		{
			if (element == null || parameters == null)
				return;
			element.Parameters = parameters;
		}
		void SetParameters(LiteMetaDataPropertyElement element, LiteParameterElementCollection parameters)
		{
			if (element == null || parameters == null)
				return;
			element.Parameters = parameters;
		}
		void SetSignature(LiteMetaDataMemberElement member, IMemberInfo metaMethod)
		{
		}
		/// <summary>
		/// Returns null, not an empty collection, for no parameters, so SetParameters leaves the
		/// element alone. Parameters whose conversion fails come back null from NewParameter and
		/// are skipped, so the count can be lower than the input.
		/// </summary>
		LiteParameterElementCollection GetParameters(IParameterInfo[] parameters)
		{
			if (parameters == null || parameters.Length == 0)
				return null;
			LiteParameterElementCollection elements = new LiteParameterElementCollection();
			for (int i = 0; i < parameters.Length; i++)
			{
				LiteMetaDataParameterElement element = NewParameter(parameters[i]);
				if (element != null)
					elements.Add(element);
			}
			return elements;
		}
		/// <summary>
		/// A by-ref parameter is Out only when marked out and not in. Marked both in and out, or
		/// neither, it is Ref. The ParamArray flag is only consulted for parameters that are not
		/// by-ref; everything else is In.
		/// </summary>
		ArgumentDirection GetParamDirection(IParameterInfo param)
		{
			if (MetaDataUtils.IsByRefType(param.Type))
			{
				if (param.IsIn && param.IsOut)
					return ArgumentDirection.Ref;
				else if (param.IsOut)
					return ArgumentDirection.Out;
				else
					return ArgumentDirection.Ref;
			}
			if (param.IsParamArray == true)
				return ArgumentDirection.ParamArray;
			return ArgumentDirection.In;
		}
		/// <summary>
		/// Types with an element type (arrays, by-ref and the like) are never treated as void, even
		/// when built over System.Void; only an exact full-name match counts.
		/// </summary>
		bool IsVoidType(ITypeInfo type)
		{
			if (type == null || type.HasElementType == true)
				return false;
			return type.FullName == STR_SystemVoid;
		}
		/// <summary>
		/// The kind is chosen in order: constructor first, then function when a return type exists
		/// and is not void, otherwise a void procedure. A null return type therefore gives a
		/// procedure with no type reference.
		/// </summary>
		LiteMetaDataMethodElement NewMethod(IMethodInfo method)
		{
			LiteMetaDataTypeReferenceExpression typeRef = null;
			ITypeInfo returnType = method.ReturnType;
			if (returnType != null)
				typeRef = NewTypeReference(returnType);
			string methodName = GetName(method);
			ITypeInfo methodClass = method.ParentType;
			// Constructors take the declaring type's name instead of their own metadata name, so
			// they read like source constructors.
			if (method.IsConstructor == true && methodClass != null)
				methodName = GetName(methodClass);
			MethodTypeEnum methodType = MethodTypeEnum.Void;
			if (method.IsConstructor == true)
				methodType = MethodTypeEnum.Constructor;
			else if (returnType != null && !IsVoidType(returnType))
				methodType = MethodTypeEnum.Function;
			LiteMetaDataMethodElement element = this.CreateMethod(methodType, methodName, typeRef);
			element.SetExtension(method.IsExtensionMethod);
			// Operator flags are only set for static methods. A name starting with "op_" marks a
			// class operator, and the exact names op_Implicit and op_Explicit mark cast operators.
			if (method.IsStatic)
			{
				string elementName = method.Name;
				element.IsClassOperator = elementName != null && elementName.StartsWith("op_");
				element.IsImplicitCast = elementName == "op_Implicit";
				element.IsExplicitCast = elementName == "op_Explicit";
			}			
			// The declaring type is passed so that type parameters inherited from it are excluded
			// from the method's own type parameters.
			SetTypeParameters(element, method, methodClass);
			this.SetAccessModifiers(element, method);
			this.SetAttributes(element, method);
			this.SetParameters(element, this.GetParameters(method.Parameters));
			this.SetSignature(element, method);
			return element;
		}
		/// <summary>
		/// Filters by lower-cased name, so "Value" and "value" are both removed. Entries that are
		/// not LiteMetaDataParameterElement are dropped as well. An indexer setter with (index,
		/// value) yields [index]. parameters must not be null.
		/// </summary>
		LiteParameterElementCollection ExcludeValueParameter(IParameterElementCollection parameters)
		{
			LiteParameterElementCollection list = new LiteParameterElementCollection();
			for (int i = 0; i < parameters.Count; i++)
			{
				LiteMetaDataParameterElement element = parameters[i] as LiteMetaDataParameterElement;
				if (element != null)
				{
					string name = element.Name.ToLower();
					if (name != STR_Value && name != STR_PRetValue)
						list.Add(parameters[i]);
				}
			}
			return list;
		}
		/// <summary>
		/// Decides whether the property is an indexer by looking at accessor parameters after the
		/// value parameters are removed. A plain setter with only (value) yields an empty list, so
		/// the property is not an indexer.
		/// </summary>
		LiteMetaDataPropertyElement NewProperty(IPropertyInfo property)
		{
			LiteMetaDataTypeReferenceExpression typeRef = null;
			if (property.Type != null)
				typeRef = NewTypeReference(property.Type);
			LiteMetaDataMethodElement getMethod = null;
			LiteMetaDataMethodElement setMethod = null;
			LiteMetaDataMethodElement setGetMethod = null;
			if (property.CanRead == true && property.GetMethod != null)
			{
				getMethod = NewMethod(property.GetMethod);
				if (getMethod.Parameters.Count > 0)
					setGetMethod = getMethod;
			}
			// Checked after the getter, so when both accessors have parameters the setter's list
			// is the one used.
			if (property.CanWrite == true && property.SetMethod != null)
			{
				setMethod = NewMethod(property.SetMethod);
				if (setMethod.Parameters.Count > 0)
					setGetMethod = setMethod;
			}
			LiteParameterElementCollection parameters = null;
			// Value, PRetVal arguments from CLR 2.0 
			if (setGetMethod != null)
				parameters = ExcludeValueParameter(setGetMethod.Parameters);
			bool isIndexer = parameters != null && parameters.Count > 0;
			LiteMetaDataPropertyElement element = CreateProperty(property.Name, typeRef, isIndexer);
			// The filtered list still holds the accessor's own parameter objects, so a deep clone
			// is stored on the property to keep the two from sharing them.
			if (isIndexer)
				this.SetParameters(element, (parameters.DeepClone()) as LiteParameterElementCollection);
			SetSignature(element, property);
			// Visibility, other modifiers and attributes come from the getter only. A write-only
			// property keeps the element's defaults for these.
			if (getMethod != null)
			{
				element.GetMethod = getMethod;
				SetAccessModifiers(element, property.GetMethod);
				SetAttributes(element, property.GetMethod);
			}
			if (setMethod != null)
				element.SetMethod = setMethod;
			return element;
		}
		LiteMetaDataFieldElement NewField(IFieldInfo field)
		{
			if (field == null)
				return null;
			LiteMetaDataTypeReferenceExpression typeRef = null;
			if (field.Type != null)
				typeRef = NewTypeReference(field.Type);
			LiteMetaDataFieldElement element = CreateField(field.Name, typeRef, field.IsConst, field.Value);
			SetAccessModifiers(element, field);
			SetSignature(element, field);
			return element;
		}
		/// <summary>
		/// A field is hidden if it is private or has the reserved backing name, whatever its other
		/// flags.
		/// </summary>
		bool IsHiddenEnumElement(IFieldInfo field)
		{
			return field.Visibility == Visibility.Private
					|| field.Name == STR_EnumValue;
		}
		/// <summary>
		/// Returns null for hidden fields; BuildMembers then skips them.
		/// </summary>
		LiteMetaDataEnumElement NewEnumElement(IFieldInfo field)
		{
			if (IsHiddenEnumElement(field))
				return null;
			return CreateEnumElement(field.Name);
		}
		/// <summary>
		/// Any exception while converting the type, attributes or direction is swallowed and yields
		/// null, so one bad parameter drops only that parameter.
		/// </summary>
		LiteMetaDataParameterElement NewParameter(IParameterInfo param)
		{
			LiteMetaDataTypeReferenceExpression typeRef = null;
			try
			{
				if (param.Type != null)
					typeRef = NewTypeReference(param.Type);
				LiteMetaDataParameterElement element = null;
				if (param.IsOptional != true)
				{
					element = CreateParameter(param.Name, typeRef);
				}
				else
				{
					// Optional parameters are created without a default value expression.
					element = CreateOptionalParameter(param.Name, typeRef, null);
				}
				element.Direction = this.GetParamDirection(param);
				this.SetAttributes(element, param);
				return element;
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Modifiers are first set from the event, which always means public, and then overwritten
		/// by the add accessor's. Attributes also come from the add accessor only. The remove
		/// accessor is converted but does not affect the event's modifiers.
		/// </summary>
		LiteMetaDataEventElement NewEvent(IEventInfo aEvent)
		{
			LiteMetaDataTypeReferenceExpression typeRef = this.NewTypeReference(aEvent.Type);
			LiteMetaDataEventElement element = CreateEvent(aEvent.Name, typeRef);
			SetAccessModifiers(element, aEvent);
			if (aEvent.AddMethod != null)
			{
				SetAccessModifiers(element, aEvent.AddMethod);
				this.SetAttributes(element, aEvent.AddMethod);
				element.AddMethod = NewMethod(aEvent.AddMethod);
			}
			if (aEvent.RemoveMethod != null)
			{
				element.RemoveMethod = NewMethod(aEvent.RemoveMethod);
			}
			return element;
		}
		/// <summary>
		/// Maps the five listed visibilities one to one. Any other value is returned as
		/// MemberVisibility.Illegal.
		/// </summary>
		MemberVisibility GetMemberVisibility(Visibility visibility)
		{
			MemberVisibility visible = MemberVisibility.Illegal;
			if (visibility == Visibility.Private)
				visible = MemberVisibility.Private;
			else if (visibility == Visibility.Public)
				visible = MemberVisibility.Public;
			else if (visibility == Visibility.Family)
				visible = MemberVisibility.Protected;
			else if (visibility == Visibility.FamilyOrAssembly)
				visible = MemberVisibility.ProtectedInternal;
			else if (visibility == Visibility.Assembly)
				visible = MemberVisibility.Internal;
			return visible;
		}
		/// <summary>
		/// Types have no static flag of their own; a type that is both abstract and sealed is
		/// reported as static.
		/// </summary>
		void SetAccessModifiers(LiteMetaDataMemberElement element, ITypeInfo type)
		{
			element.Visibility = this.GetMemberVisibility(type.Visibility);
			element.IsAbstract = type.IsAbstract;
			element.IsSealed = type.IsSealed;
			element.IsStatic = type.IsAbstract && type.IsSealed;
		}
		/// <summary>
		/// Both virtual and override require IsVirtual and IsHideBySig: a new slot means virtual,
		/// reusing a slot means override. A virtual method without HideBySig is marked neither.
		/// IsFinal maps to sealed.
		/// </summary>
		void SetAccessModifiers(LiteMetaDataMemberElement element, IMethodInfo method)
		{
			element.Visibility = this.GetMemberVisibility(method.Visibility);
			element.IsAbstract = method.IsAbstract;
			element.IsVirtual = method.IsVirtual && method.IsHideBySig && method.IsNewSlot;
			element.IsOverride = method.IsVirtual && method.IsHideBySig && !method.IsNewSlot;
			element.IsStatic = method.IsStatic;
			element.IsSealed = method.IsFinal;
		}
		void SetAccessModifiers(LiteMetaDataMemberElement element, IFieldInfo field)
		{
			element.Visibility = this.GetMemberVisibility(field.Visibility);
			element.IsStatic = field.IsStatic;
		}
		/// <summary>
		/// Only IsStatic is read from the event; visibility is always set to public.
		/// </summary>
		void SetAccessModifiers(LiteMetaDataMemberElement element, IEventInfo aEvent)
		{
			element.Visibility = this.GetMemberVisibility(Visibility.Public);
			element.IsStatic = aEvent.IsStatic;
		}
		/// <summary>
		/// Never returns null; no attributes yields an empty collection. Inherited attributes are
		/// not requested (false).
		/// </summary>
		LiteAttributeElementCollection GetAttributes(IAttributeSupporter meta)
		{
			ICustomAttributeInfo[] attributes = meta.GetCustomAttributes(false);
			if (attributes == null || attributes.Length == 0)
				return new LiteAttributeElementCollection();
			LiteAttributeElementCollection elements = new LiteAttributeElementCollection();
			for (int length = attributes.Length, i = 0; i < length; i++)
			{
				ICustomAttributeInfo attribute = attributes[i];
				if (attribute != null && attribute.Type != null)
				{
					ITypeInfo typeRef = attribute.Type;
					LiteMetaDataTypeReferenceExpression typeExpression = NewTypeReference(typeRef);
					// The reference name loses its last segment, so it holds only the qualifier.
					// For "System.ObsoleteAttribute" the reference keeps "System" and the element
					// is named from GetName, the type's short name. A name without a dot gets no
					// type reference at all.
					string name = typeExpression.Name;
					if (name.Contains("."))
					{
						int pos = name.LastIndexOf(".");
						name = name.Remove(pos);
						name = this.Intern(name);
						typeExpression.Name = name;
					}
					else
						typeExpression = null;
					LiteMetaDataAttributeElement element = CreateAttribute(GetName(typeRef), typeExpression);
					elements.Add(element);
				}
			}
			return elements;
		}
		void SetAttributes(LiteMetaDataMemberElement element, IAttributeSupporter meta)
		{
			LiteAttributeElementCollection attributes = GetAttributes(meta);
			if (attributes == null || attributes.Count == 0)
				return;
			element.AddAttributes(attributes);
		}
		void SetAttributes(LiteMetaDataParameterElement element, IAttributeSupporter meta)
		{
			LiteAttributeElementCollection attributes = GetAttributes(meta);
			if (attributes == null || attributes.Count == 0)
				return;
			element.AddAttributes(attributes);
		}		
		/// <summary>
		/// Removes the first matching entry from the shared list, so each parent argument excludes
		/// at most one same-named argument across all later calls with that list.
		/// </summary>
		bool HasInExcludedParams(ArrayList excludedParams, string paramName)
		{
			if ((excludedParams == null) || (paramName == null) || (paramName.Length == 0))
				return false;
			for (int i = 0; i < excludedParams.Count; i++)
			{
				ITypeInfo type = excludedParams[i] as ITypeInfo;
				if ((type == null) || (type.Name != paramName))
					continue;
				excludedParams.RemoveAt(i);
				return true;
			}
			return false;
		}
		LiteMetaDataTypeParameterElement GetTypeParameterFromTypeInfo(ITypeInfo info, ArrayList excludedParams)
		{
			if (info == null || this.HasInExcludedParams(excludedParams, info.Name))
				return null;
			return CreateTypeParameter(GetName(info));
		}
		/// <summary>
		/// Returns a fresh list each call, because HasInExcludedParams removes entries from it. A
		/// null parent or one without generic arguments gives an empty list and excludes nothing.
		/// </summary>
		ArrayList GetParamsToExclude(ITypeInfo info)
		{
			ArrayList excludedList = new ArrayList();
			if (info == null || info.GenericArguments == null || info.GenericArguments.Length == 0)
				return excludedList;
			for (int length = info.GenericArguments.Length, i = 0; i < length; i++)
				excludedList.Add(info.GenericArguments[i]);
			return excludedList;
		}
		/// <summary>
		/// Yields the element's generic arguments minus those of the parent, matched by name. For a
		/// nested Outer&lt;T&gt;.Inner&lt;U&gt; whose arguments are [T, U], the result holds only
		/// U. Non-generic input returns null.
		/// </summary>
		LiteTypeParameterCollection GetTypeParameters(IGenericsSupporter generic, ITypeInfo parent)
		{
			if (generic == null || generic.IsGeneric == false)
				return null;
			ArrayList excluded = GetParamsToExclude(parent);
			ITypeInfo[] argumnets = generic.GenericArguments;
			LiteTypeParameterCollection elements = new LiteTypeParameterCollection();
			for (int i = 0; i < argumnets.Length; i++)
			{
				LiteMetaDataTypeParameterElement typeParam = GetTypeParameterFromTypeInfo(argumnets[i], excluded);
				if (typeParam != null)
					elements.Add(typeParam);
			}
			return elements;
		}
		/// <summary>
		/// generic must not be null, since IsGeneric is read. An empty result leaves the element's
		/// TypeParameters untouched.
		/// </summary>
		void SetTypeParameters(LiteMetaDataMethodElement element, IGenericsSupporter generic, ITypeInfo parent)
		{
			if (element == null || generic.IsGeneric == false)
				return;
			LiteTypeParameterCollection args = GetTypeParameters(generic, parent);
			if (args == null || args.Count == 0)
				return;
			element.TypeParameters = args;
		}
		void SetTypeParameters(LiteMetaDataTypeElement element, IGenericsSupporter generic, ITypeInfo parent)
		{
			if (element == null || generic.IsGeneric == false)
				return;
			LiteTypeParameterCollection args = GetTypeParameters(generic, parent);
			if (args == null || args.Count == 0)
				return;
			element.TypeParameters = args;
		}
		/// <summary>
		/// The base type becomes the primary ancestor and each interface a secondary ancestor, in
		/// the order Interfaces returns them.
		/// </summary>
		void SetBaseTypes(LiteMetaDataTypeElement element, ITypeInfo type)
		{
			if (element == null || type == null)
				return;
			if (type.BaseType != null)
				element.PrimaryAncestor = this.NewTypeReference(type.BaseType);
			ITypeInfo[] interfaces = type.Interfaces;
			if (interfaces != null && interfaces.Length > 0)
			{
				for (int length = interfaces.Length, i = 0; i < length; i++)
				{
					ITypeInfo typeRef = interfaces[i];
					LiteMetaDataTypeReferenceExpression typeExpression = NewTypeReference(typeRef);
					element.AddSecondaryAncestor(typeExpression);
				}
			}
		}
		LiteMetaDataClassElement NewClass(ITypeInfo type)
		{
			LiteMetaDataClassElement element = CreateClass(GetName(type));
			SetTypeParameters(element, type, type.ParentType);
			this.SetBaseTypes(element, type);
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		/// <summary>
		/// Modules and enumerations get no type parameters or base types, only modifiers and
		/// attributes.
		/// </summary>
		LiteMetaDataModuleElement NewModule(ITypeInfo type)
		{
			LiteMetaDataModuleElement element = CreateModule(GetName(type));
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		LiteMetaDataStructElement NewStruct(ITypeInfo type)
		{
			LiteMetaDataStructElement element = CreateStruct(GetName(type));
			SetTypeParameters(element, type, type.ParentType);
			this.SetBaseTypes(element, type);
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		LiteMetaDataInterfaceElement NewInterface(ITypeInfo type)
		{
			LiteMetaDataInterfaceElement element = CreateInterface(GetName(type));
			SetTypeParameters(element, type, type.ParentType);
			this.SetBaseTypes(element, type);
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		LiteMetaDataEnumerationElement NewEnumeration(ITypeInfo type)
		{
			LiteMetaDataEnumerationElement element = CreateEnumeration(GetName(type));
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		/// <summary>
		/// Case-sensitive comparison against the exact name "Invoke".
		/// </summary>
		bool CheckInvokeMethod(IMethodInfo method)
		{
			return method != null && String.Compare(method.Name, "Invoke") == 0;
		}
		/// <summary>
		/// Return type and parameters come from the Invoke method. If no Invoke is found, or it has
		/// no return type, the delegate returns System.Void and keeps its default parameters.
		/// </summary>
		LiteMetaDataDelegateElement NewDelegate(ITypeInfo type)
		{
			if (type == null)
				return null;
			LiteMetaDataTypeReferenceExpression typeRef = CreateSimpleTypeReferenceExpression(STR_SystemVoid);
			LiteParameterElementCollection parameters = null;
			MethodPredicate invokePredicate = new MethodPredicate(CheckInvokeMethod);
			IMethodInfo method = type.FindMethod(invokePredicate);
			if (method != null)
			{
				if (method.ReturnType != null)
					typeRef = NewTypeReference(method.ReturnType);
				parameters = this.GetParameters(method.Parameters);
			}

			LiteMetaDataDelegateElement element = CreateDelegate(GetName(type), typeRef);
			if (parameters != null)
				element.Parameters = parameters;
			SetTypeParameters(element, type, type.ParentType);
			this.SetAccessModifiers(element, type);
			this.SetAttributes(element, type);
			return element;
		}
		/// <summary>
		/// Order matters. Enums and modules are tested before value types so they do not become
		/// structs, and delegates are tested before classes. Anything unmatched is still built as a
		/// class, so the result is never null for a non-null type.
		/// </summary>
		LiteMetaDataTypeElement BuildType(ITypeInfo type)
		{
			if (type.IsEnum)
				return NewEnumeration(type);
			else if (type.IsInterface)
				return NewInterface(type);
			else if (type.IsVBModule)
				return NewModule(type);
			else if (type.IsValueType)
				return NewStruct(type);
			else if (type.IsDelegate)
				return NewDelegate(type);
			else if (type.IsClass)
				return NewClass(type);
			return NewClass(type);
		}
		/// <summary>
		/// Fields of an enum become enum elements, which may be null when hidden. The field's
		/// ParentType must not be null. Member kinds not listed return null and are skipped by
		/// BuildMembers.
		/// </summary>
		LiteMetaDataMemberElement BuildMember(IMemberInfo member)
		{
			if (member == null)
				return null;
			if (member is IFieldInfo)
			{
				IFieldInfo fieldInfo = (IFieldInfo)member;
				ITypeInfo parentClass = fieldInfo.ParentType;
				if (parentClass.IsEnum)
					return NewEnumElement(fieldInfo);
				return NewField(fieldInfo);
			}
			else if (member is IMethodInfo)
				return NewMethod((IMethodInfo)member);
			else if (member is IPropertyInfo)
				return NewProperty((IPropertyInfo)member);
			else if (member is IEventInfo)
				return NewEvent((IEventInfo)member);
			return null;
		}

		/// <summary>
		/// Keeps only the text after the last dot: "System.Collections" gives "Collections". Null
		/// or empty input returns an empty string.
		/// </summary>
		string GetSimpleName(string name)
		{
			if (name == null || name.Length == 0)
				return String.Empty;
			int pos = name.LastIndexOf('.');
			if (pos < 0)
				return name;
			return name.Substring(pos + 1);
		}
		/// <summary>
		/// Child namespace elements are named by their last segment only, since they are added
		/// directly under their parent. Names that come out empty are skipped. The result is never
		/// null.
		/// </summary>
		LiteElementCollection BuildNameSpaces(string[] namespaces)
		{
			LiteElementCollection elements = new LiteElementCollection();
			if (namespaces == null || namespaces.Length == 0)
				return elements;
			for (int i = 0; i < namespaces.Length; i++)
			{
				string name = this.GetSimpleName(namespaces[i]);
				if (name == null || name.Length == 0)
					continue;
				LiteMetaDataNamespaceElement element = this.CreateNamespace(name);
				elements.Add(element);
			}
			return elements;
		}
		/// <summary>
		/// Builds each type in isolation, without a collector or parent chain. The result is never
		/// null, empty for null or empty input.
		/// </summary>
		LiteElementCollection BuildTypes(ITypeInfo[] types)
		{
			LiteElementCollection elements = new LiteElementCollection();
			if (types == null || types.Length == 0)
				return elements;
			for (int length = types.Length, i = 0; i < length; i++)
			{
				LiteMetaDataTypeElement element = this.BuildType(types[i]);
				if (element != null)
					elements.Add(element);
			}
			return elements;
		}
		LiteElementCollection BuildMembers(IMemberInfo[] members)
		{
			LiteElementCollection elements = new LiteElementCollection();
			if (members == null || members.Length == 0)
				return elements;
			for (int length = members.Length, i = 0; i < length; i++)
			{
				LiteMetaDataMemberElement element = this.BuildMember(members[i]);
				if (element != null)
					elements.Add(element);
			}
			return elements;
		}
		/// <summary>
		/// Looks for an element with the type's full name in the collector first.
		/// returnFromCollector tells the caller that an existing element was found, so the part of
		/// the tree above it is already built.
		/// </summary>
		LiteMetaDataTypeElement RequestType(IElementCollection collector, ITypeInfo type, out bool returnFromCollector)
		{
			returnFromCollector = false;
			string fullName = MetaDataUtils.GetFullTypeName(type);
			LiteElement retval = LiteModelUtils.FindElementByFullName(collector, fullName, false) as LiteElement;
			if (retval != null)
			{
				returnFromCollector = true;
				return retval as LiteMetaDataTypeElement;
			}
			return this.BuildType(type);
		}
		/// <summary>
		/// Walks outward through ParentType, building each enclosing type and adding the current
		/// child to it, until a parent already in the collector is reached or the chain ends. For
		/// A.B.C with nothing built, C goes under B and B under A, A is returned, and nameSpace is
		/// A's namespace. If B already exists, C is added to B, the loop stops, and C itself is
		/// returned.
		/// </summary>
		LiteMetaDataTypeElement BuildParentTypesChain(IElementCollection collector, ITypeInfo type, LiteMetaDataTypeElement element, out string nameSpace)
		{
			nameSpace = null;
			if (element == null || collector == null)
				return null;
			// An element that already has a parent is returned as is, with no namespace, so its
			// chain is not rebuilt.
			if (element.Parent != null)
				return element;
			ITypeInfo current = type.ParentType;
			LiteMetaDataTypeElement child = element;
			while (current != null)
			{
				nameSpace = current.Namespace;
				bool returnFromCollector = false;
				LiteMetaDataTypeElement parent = this.RequestType(collector, current, out returnFromCollector);
				if (parent == null)
					break;
				parent.AddMember(child);
				if (returnFromCollector)
					break;
				child = parent;
				current = current.ParentType;
			}
			return child;
		}
		/// <summary>
		/// Keys member children by signature; for duplicate signatures the first child is kept.
		/// Children that are not members are skipped. Returns null when the parent has no children
		/// collection.
		/// </summary>
		Hashtable HashChildren(LiteMetaDataTypeElement parent)
		{
			IElementCollection children = parent.Children;
			if (children == null)
				return null;
			Hashtable hashtable = new Hashtable();
			for (int i = children.Count, j = 0; j < i; j++)
			{
				IElement element = children[j];
				if (element == null || !(element is IMemberElement))
					continue;
				string key = SignatureBuilder.GetSignature(element);
				if (!hashtable.ContainsKey(key))
					hashtable.Add(key, element);
			}
			return hashtable;
		}
		/// <summary>
		/// Entries that are not LiteMetaDataMemberElement are skipped silently.
		/// </summary>
		void AddMembers(LiteMetaDataTypeElement parent, LiteElementCollection members)
		{
			if (parent == null || members == null)
				return;
			for (int count = members.Count, i = 0; i < count; i++)
			{
				LiteMetaDataMemberElement element = members[i] as LiteMetaDataMemberElement;
				if (element != null)
					parent.AddMember(element);
			}
		}
		void AddNamespaces(LiteMetaDataNamespaceElement parent, LiteElementCollection namespaces)
		{
			if (parent == null || namespaces == null)
				return;
			for (int i = 0; i < namespaces.Count; i++)
			{
				LiteMetaDataNamespaceElement element = namespaces[i] as LiteMetaDataNamespaceElement;
				if (element != null)
					parent.AddChild(element);
			}
		}
		void AddTypes(LiteMetaDataNamespaceElement parent, LiteElementCollection types)
		{
			if (parent == null || types == null)
				return;
			for (int i = 0; i < types.Count; i++)
			{
				LiteMetaDataTypeElement element = types[i] as LiteMetaDataTypeElement;
				if (element != null)
					parent.AddChild(element);
			}
		}
		/// <summary>
		/// Makes sure the namespace and each listed child namespace exist in the collector, then
		/// places each type. Types are placed by their own namespace, not necessarily under
		/// fullName. Returns the namespace element for fullName.
		/// </summary>
		public LiteMetaDataNamespaceElement BuildNamespace(LiteElementCollection collector, string fullName, ITypeInfo[] types, string[] childNamespaces)
		{
			if (collector == null || fullName == null)
				return null;
			LiteMetaDataNamespaceElement element = LiteModelUtils.RequestMetaDataNamespace(collector, fullName);
			if (childNamespaces != null)
			{
				for (int i = 0; i < childNamespaces.Length; i++)
				{
					LiteModelUtils.RequestMetaDataNamespace(collector, childNamespaces[i]);
				}
			}
			if (types != null)
				this.BuildTypes(collector, types);
			return element;
		}
		/// <summary>
		/// Adds to the given element directly, with no collector lookup, so calling it twice adds
		/// the children twice. Nothing happens when both arrays are null.
		/// </summary>
		public void BuildNamespaceChildren(LiteMetaDataNamespaceElement element, ITypeInfo[] types, string[] childNamespaces)
		{
			if (element == null || (types == null && childNamespaces == null))
				return;
			LiteElementCollection namespaces = this.BuildNameSpaces(childNamespaces);
			if (namespaces != null)
				this.AddNamespaces(element, namespaces);
			LiteElementCollection typeList = this.BuildTypes(types);
			if (typeList != null)
				this.AddTypes(element, typeList);
		}
		/// <summary>
		/// Nested types are built on their own and added as members of element, not placed through
		/// a collector. Null or empty arrays are skipped.
		/// </summary>
		public void BuildTypeChildren(LiteMetaDataTypeElement element, IMemberInfo[] members, ITypeInfo[] nestedTypes)
		{
			if (element == null)
				return;
			if (members != null && members.Length > 0)
			{
				LiteElementCollection memberList = this.BuildMembers(members);
				if (memberList != null)
					this.AddMembers(element, memberList);
			}
			if (nestedTypes != null && nestedTypes.Length > 0)
			{
				LiteElementCollection typeList = this.BuildTypes(nestedTypes);
				if (typeList != null)
					this.AddMembers(element, typeList);
			}
		}
		/// <summary>
		/// Always returns the type's own element, even when the element placed into the collector
		/// is the outermost enclosing type.
		/// </summary>
		public LiteMetaDataTypeElement BuildType(IElementCollection collector, ITypeInfo type)
		{
			if (collector == null || type == null)
				return null;
			LiteMetaDataTypeElement retval = this.BuildType(type);
			string nameSpaceName;
			string nameSpace = type.Namespace;
			LiteMetaDataTypeElement element = retval;
			if (type.IsNested)
			{
				element = BuildParentTypesChain(collector, type, retval, out nameSpaceName);
				// For a nested type, its own namespace wins when it is non-empty; otherwise the
				// namespace of the outermost parent visited by the chain is used.
				if (nameSpace != null && nameSpace.Length > 0)
					nameSpaceName = nameSpace;
			}
			else
				nameSpaceName = nameSpace;
			// Only an element with no parent is placed, since anything already attached is
			// reachable through its parent. A non-nested type with a null namespace is not placed
			// at all.
			if (nameSpaceName != null && element.Parent == null)
				LiteModelUtils.PlaceElementToCollector(collector, nameSpaceName, element);
			return retval;
		}
		/// <summary>
		/// Returns an empty array for null input. Types for which BuildType returns null are left
		/// out of the result.
		/// </summary>
		public LiteElement[] BuildTypes(LiteElementCollection collector, ITypeInfo[] types)
		{
			if (collector == null || types == null)
				return new LiteElement[] { };
			ArrayList result = new ArrayList();
			for (int length = types.Length, i = 0; i < length; i++)
			{
				LiteMetaDataTypeElement element = this.BuildType(collector, types[i]);
				if (element != null)
					result.Add(element);
			}
			return (LiteElement[])(result.ToArray(typeof(LiteElement)));
		}
	}
}
