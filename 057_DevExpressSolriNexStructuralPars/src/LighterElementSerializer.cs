/*
 * Converts a tree of code-model elements to and from a compact binary form using BinaryWriter and
 * BinaryReader. Serialize writes each element as a header (element type as a 16-bit value, then
 * its name), then a payload chosen by element type, then a count-prefixed list of children.
 * Deserialize reads the same layout back and builds Common* objects. The private helpers come in
 * matching pairs, and each pair must read fields in exactly the order the other writes them,
 * because the stream has no field tags to realign on. Nested elements such as parameters, types
 * and constraints are written through the public Serialize call, so each carries its own header
 * and children.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Holds no state, so one instance can serialize and deserialize any number of trees, provided
	/// each reader is given bytes produced by Serialize.
	/// </summary>
	public class LighterElementSerializer
	{
		#region Serialize Helpers
		/// <summary>
		/// Writes the common header that starts every non-null element. A null name is written as
		/// an empty string so ReadString always finds a string, which means a null name comes back
		/// as "" after a round trip.
		/// </summary>
		private void SerializeSignature (BinaryWriter writer, IElement element)
		{
			SerializeElementType (writer, element.ElementType);
			if (element.Name != null)
				writer.Write (element.Name);
			else
				writer.Write (string.Empty);
		}
		/// <summary>
		/// The type is stored as a 16-bit integer, so it is read back with ReadInt16 and the enum
		/// values must fit in that range.
		/// </summary>
		private void SerializeElementType (BinaryWriter writer, LanguageElementType elementType)
		{
			writer.Write ((short)elementType);
		}
		/// <summary>
		/// Layout is an Int32 count followed by each child written recursively; DeserializeChildren
		/// reads the count first to know how many nested elements follow.
		/// </summary>
		private void SerializeChildren (BinaryWriter writer, IElementCollection children)
		{
			int lCount = children.Count;
			writer.Write (lCount);
			for (int i = 0; i < lCount; ++ i)
				Serialize (writer, children[i]);
		}
		/// <summary>
		/// Same count-then-items layout as children; each parameter goes through Serialize, so it
		/// gets its own header, payload and child list.
		/// </summary>
		private void SerializeParameters (BinaryWriter writer, IParameterElementCollection parameters)
		{
			int lCount = parameters.Count;
			writer.Write (lCount);
			for (int i = 0; i < lCount; ++ i)
				Serialize (writer, parameters[i]);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reverses SerializeElementType; the value read decides which branch of Deserialize
		/// handles the rest of the element.
		/// </summary>
		private LanguageElementType DeserializeElementType (BinaryReader reader)
		{
			return (LanguageElementType)reader.ReadInt16 ();
		}
		/// <summary>
		/// Every child's bytes are consumed even when Deserialize returns null for an Unknown
		/// marker, so the stream stays in step. Such null entries are skipped, and the resulting
		/// child list can be shorter than the count that was read.
		/// </summary>
		private void DeserializeChildren (BinaryReader reader, IElement result)
		{
			int lCount = reader.ReadInt32 ();
			for (int i = 0; i < lCount; ++ i)
			{
				IElement lChildElement = Deserialize (reader);
				if (lChildElement != null)
					result.Children.Add (lChildElement);
			}
		}
		/// <summary>
		/// Used for element types that have no payload, so the reader is not touched and the next
		/// bytes belong to the children list.
		/// </summary>
		private CommonElement DeserializeCommonElement (LanguageElementType elementType, string name, BinaryReader reader)
		{
			return new CommonElement (name, elementType);
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Always writes exactly one byte, with 0 when the element is not a member, so the reader
		/// can consume a fixed-size field without knowing whether a visibility was really present.
		/// </summary>
		private void SerializeVisibilityElement (BinaryWriter writer, IMemberElement baseElement)
		{
			if (baseElement != null)
				writer.Write ((byte)baseElement.Visibility);
			else
				writer.Write ((byte)0);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reads the single byte written by SerializeVisibilityElement; a byte of 0 becomes
		/// MemberVisibility value 0.
		/// </summary>
		private void DeserializeVisibility (BinaryReader reader, CommonVisibilityElement result)
		{
			result.Visibility = (MemberVisibility)reader.ReadByte ();
		}
		/// <summary>
		/// Handles enum elements, whose payload is only the visibility byte.
		/// </summary>
		private CommonElement DeserializeVisibilityElement (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonVisibilityElement result = new CommonVisibilityElement (name, elementType);
			DeserializeVisibility (reader, result);
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Anonymous methods and lambdas store only their parameter list, with no visibility,
		/// return type or type parameters.
		/// </summary>
		private void SerializeAnonymousMethod (BinaryWriter writer, IWithParameters baseElement)
		{
			SerializeParameters (writer, baseElement.Parameters);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Entries that do not come back as CommonParameter (including null markers) are still
		/// fully read, so later fields line up; they are just not added.
		/// </summary>
		private void DeserializeParameters (BinaryReader reader, IParameterSetter result)
		{
			int lCount = reader.ReadInt32 ();
			for (int i = 0; i < lCount; ++ i)
			{
				CommonParameter lParameter = Deserialize (reader) as CommonParameter;
				if (lParameter != null)
					result.AddParameter (lParameter);				
			}
		}
		/// <summary>
		/// Pairs with SerializeAnonymousMethod: reads the parameter list and nothing else before
		/// the children.
		/// </summary>
		private CommonElement DeserializeAnonymousMethod (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonAnonymousMethod result = new CommonAnonymousMethod (name, elementType);
			DeserializeParameters (reader, result);
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Count-prefixed list; each type parameter is written through Serialize, so its
		/// constraints follow as its own payload.
		/// </summary>
		private void SerializeTypeParameters (BinaryWriter writer, ITypeParameterCollection typeParameters)
		{
			int lCount = typeParameters.Count;
			writer.Write (lCount);
			for (int i = 0; i < lCount; ++ i)
				Serialize (writer, typeParameters[i]);

		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// As with parameters, entries that are not CommonTypeParameter are read and then dropped,
		/// keeping the stream position correct.
		/// </summary>
		private void DeserializeTypeParameters (BinaryReader reader, CommonElementWithTypeParameters result)
		{
			int lCount = reader.ReadInt32 ();
			for (int i = 0; i < lCount; ++ i)
			{
				CommonTypeParameter lTypeParameter = Deserialize (reader) as CommonTypeParameter;
				if (lTypeParameter != null)
					result.TypeParameters.Add (lTypeParameter);				
			}
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Payload order is visibility byte, parameter list, return type element, type parameter
		/// list. For a method "Foo" with no parameters returning a type reference "int" that has no
		/// children, with no type parameters and no children, the bytes are: Int16 Method, string
		/// "Foo", visibility byte, Int32 0, Int16 TypeReferenceExpression, string "int", Int32 0,
		/// Int32 0, Int32 0.
		/// </summary>
		private void SerializeMethod (BinaryWriter writer, IMethodElement baseElement)
		{
			SerializeVisibilityElement (writer, baseElement);
			SerializeParameters (writer, baseElement.Parameters);		
			Serialize (writer, baseElement.Type);
			SerializeTypeParameters(writer, baseElement.TypeParameters);
		}
		
		/// <summary>
		/// Uses exactly the method layout so that Deserialize can read delegates with
		/// DeserializeMethod; a delegate therefore comes back as a CommonMethod whose element type
		/// is Delegate.
		/// </summary>
		private void SerializeDelegate (BinaryWriter writer, IDelegateElement baseElement)
		{
			SerializeVisibilityElement (writer, baseElement);
			SerializeParameters (writer, baseElement.Parameters);		
			Serialize (writer, baseElement.Type);
			SerializeTypeParameters(writer, baseElement.TypeParameters);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reads in the order written by SerializeMethod and SerializeDelegate; changing either
		/// writer without changing this reader shifts every later field.
		/// </summary>
		private CommonElement DeserializeMethod (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonMethod result = new CommonMethod (name, elementType);
			DeserializeVisibility (reader, result);
			DeserializeParameters (reader, result);
			// A null type was written as a bare Unknown marker and comes back as null; an element
			// that is not a type reference is also turned into null by the cast, but its bytes are
			// already consumed.
			ITypeReferenceExpression lType = Deserialize (reader) as ITypeReferenceExpression;
			result.Type = lType;
			DeserializeTypeParameters (reader, result);
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Same as the method layout minus the type parameter list, which DeserializeProperty
		/// relies on by not reading one.
		/// </summary>
		private void SerializeProperty (BinaryWriter writer, IPropertyElement baseElement)
		{
			SerializeVisibilityElement (writer, baseElement);
			SerializeParameters (writer, baseElement.Parameters);		
			Serialize (writer, baseElement.Type);
		}
		#endregion

		#region Serialize Helpers
		/// <summary>
		/// Events share the property layout, so Deserialize routes both through
		/// DeserializeProperty.
		/// </summary>
		private void SerializeEvent (BinaryWriter writer, IEventElement baseElement)
		{
			SerializeVisibilityElement (writer, baseElement);
			SerializeParameters (writer, baseElement.Parameters);		
			Serialize (writer, baseElement.Type);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reads visibility, parameters and type for both properties and events; the result is a
		/// CommonMemberWithParameters whose element type keeps them apart.
		/// </summary>
		private CommonElement DeserializeProperty (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonMemberWithParameters result = new CommonMemberWithParameters (name, elementType);
			DeserializeVisibility (reader, result);
			DeserializeParameters (reader, result);
			ITypeReferenceExpression lType = Deserialize (reader) as ITypeReferenceExpression;
			result.Type = lType;
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Writes a visibility byte (0 when the element is not an IMemberElement) followed by the
		/// type element, a fixed two-part layout that DeserializeField reads back.
		/// </summary>
		private void SerializeField (BinaryWriter writer, IElement baseElement)
		{
			//	Treat this uniformly for all typed fields (variables, fields, constants, etc.)			
			IMemberElement lMemberElement = baseElement as IMemberElement;
			SerializeVisibilityElement (writer, lMemberElement);
			IHasType lHasTypeElement = baseElement as IHasType;
			Serialize (writer, lHasTypeElement.Type);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Mirrors SerializeField: visibility byte, then the type element.
		/// </summary>
		private CommonElement DeserializeField (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonField result = new CommonField (name, elementType);
			DeserializeVisibility (reader, result);
			ITypeReferenceExpression lType = Deserialize (reader) as ITypeReferenceExpression;
			result.Type = lType;
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Parameters carry no visibility byte; the payload is only the type element, which
		/// DeserializeParameter reads back.
		/// </summary>
		private void SerializeParameter (BinaryWriter writer, IParameterElement baseElement)
		{
			Serialize (writer, baseElement.Type);			
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// The result must be a CommonParameter so DeserializeParameters accepts it when reading a
		/// parameter list.
		/// </summary>
		private CommonElement DeserializeParameter (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonParameter result = new CommonParameter (name, elementType);
			ITypeReferenceExpression lType = Deserialize (reader) as ITypeReferenceExpression;
			result.Type = lType;
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Local declarations store only their type, with no visibility byte.
		/// </summary>
		private void SerializeLocalDeclaration (BinaryWriter writer, IHasType element)
		{
			Serialize (writer, element.Type);			
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reads the single type element written by SerializeLocalDeclaration.
		/// </summary>
		private CommonElement DeserializeLocalDeclaration (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonVariableDeclarationStatement result = new CommonVariableDeclarationStatement (name, elementType);
			ITypeReferenceExpression lType = Deserialize (reader) as ITypeReferenceExpression;
			result.Type = lType;
			return result;
		}
		#endregion

		#region Serialize Helpers
		/// <summary>
		/// Type references have no payload; their name in the header and their children, both
		/// written by Serialize, carry all their data.
		/// </summary>
		private void SerializeTypeReference (BinaryWriter writer, ITypeReferenceExpression element)
		{
			//	Nothing to do here
		}
		#endregion
		
		#region Deserialize Helpers
		/// <summary>
		/// No payload to read; the name from the header becomes the reference's text and children
		/// follow in Deserialize.
		/// </summary>
		private CommonElement DeserializeTypeReference (LanguageElementType elementType, string name, BinaryReader reader)
		{
			return new CommonTypeReferenceElement (name, elementType);
		}
		#endregion

		#region Serialize Helpers
		/// <summary>
		/// Count-prefixed list of constraint elements, each written with its own header and
		/// children.
		/// </summary>
		private void SerializeConstraints (BinaryWriter writer, ITypeParameterConstraintCollection constraints)
		{
			int lCount = constraints.Count;
			writer.Write (lCount);
			for (int i = 0; i < lCount; ++ i)
				Serialize (writer, constraints[i]);
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// The only payload of a type parameter is its constraint list.
		/// </summary>
		private void SerializeTypeParameter (BinaryWriter writer, ITypeParameter element)
		{
			SerializeConstraints (writer, element.Constraints);
		}
		#endregion
		#region Deserialize Helpers

		/// <summary>
		/// Entries that are not CommonConstraint are read and dropped so the position in the stream
		/// stays correct.
		/// </summary>
		private void DeserializeConstraints (BinaryReader reader, CommonTypeParameter result)
		{
			int lCount = reader.ReadInt32 ();
			for (int i = 0; i < lCount; ++ i)
			{
				CommonConstraint lConstraint = Deserialize (reader) as CommonConstraint;
				if (lConstraint != null)
					result.Constraints.Add (lConstraint);				
			}
		}
		/// <summary>
		/// The result must be a CommonTypeParameter so DeserializeTypeParameters adds it to its
		/// owner.
		/// </summary>
		private CommonElement DeserializeTypeParameter (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonTypeParameter result = new CommonTypeParameter (name, elementType);
			DeserializeConstraints (reader, result);
			return result;
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Constraints have no payload beyond the header and children.
		/// </summary>
		private void SerializeConstraint (BinaryWriter writer, ITypeParameterConstraint element)
		{
			//	Nothing to do here
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Returns a CommonConstraint so DeserializeConstraints will keep it.
		/// </summary>
		private CommonElement DeserializeConstraint (LanguageElementType elementType, string name, BinaryReader reader)
		{
			return new CommonConstraint (name, elementType);
		}
		#endregion
		#region Serialize Helpers
		/// <summary>
		/// Type declarations store a visibility byte and their type parameters; their members are
		/// written afterwards as ordinary children.
		/// </summary>
		private void SerializeTypeDeclaration (BinaryWriter writer, ITypeElement element)
		{
			SerializeVisibilityElement (writer, element);
			SerializeTypeParameters (writer, element.TypeParameters);
		}
		#endregion
		#region Deserialize Helpers
		/// <summary>
		/// Reads in the same order as SerializeTypeDeclaration: visibility, then type parameters.
		/// </summary>
		private CommonElement DeserializeTypeDeclaration (LanguageElementType elementType, string name, BinaryReader reader)
		{
			CommonTypeDeclaration result = new CommonTypeDeclaration (name, elementType);
			DeserializeVisibility (reader, result);
			DeserializeTypeParameters (reader, result);
			return result;
		}
		#endregion
		#region AddChildren
		/// <summary>
		/// Adds each element of the collection to result's children and makes result its parent
		/// through IElementModifier.
		/// </summary>
		private void AddChildren (IElement result, IElementCollection children)
		{
			int lChildrenCount = children.Count;
			for (int i = 0; i < lChildrenCount; ++ i)
			{
				result.Children.Add (children[i]);
				IElementModifier childElement = children[i] as IElementModifier;
				childElement.SetParent (result);
			}
		}
		#endregion
		/// <summary>
		/// Writes one element and, recursively, all of its children and nested parts in depth-first
		/// order.
		/// </summary>
		public void Serialize (BinaryWriter writer, IElement element)
		{
			// A null element is written as only the Unknown type marker, with no name and no child
			// count; Deserialize stops reading at that marker and returns null.
			if (element == null)
				SerializeElementType (writer, LanguageElementType.Unknown);
			else
			{
				SerializeSignature (writer, element);
				// Each case must choose the same payload layout as the matching case in
				// Deserialize, or every byte after this element is misread.
				switch (element.ElementType)
				{
					case LanguageElementType.Class:
					case LanguageElementType.Interface:
					case LanguageElementType.Struct:
					case LanguageElementType.Enum:
					case LanguageElementType.Module:
					case LanguageElementType.Union:
					case LanguageElementType.ElaboratedTypeReference:
					case LanguageElementType.ManagedClass:
					case LanguageElementType.ManagedStruct:
					case LanguageElementType.InterfaceClass:
					case LanguageElementType.InterfaceStruct:
					case LanguageElementType.ValueClass:
					case LanguageElementType.ValueStruct:
					case LanguageElementType.TypeDeclaration:
						SerializeTypeDeclaration (writer, element as ITypeElement);
						break;
					case LanguageElementType.EnumElement:
						SerializeVisibilityElement (writer, element as IMemberElement);
						break;
					case LanguageElementType.Method:
					case LanguageElementType.MethodPrototype:
						SerializeMethod (writer, element as IMethodElement);
						break;
					case LanguageElementType.AnonymousMethodExpression:
					case LanguageElementType.LambdaExpression:                    
						SerializeAnonymousMethod (writer, element as IWithParameters);
						break;					
					case LanguageElementType.Delegate:
						SerializeDelegate (writer, element as IDelegateElement);
						break;
					case LanguageElementType.Property:
                        SerializeProperty (writer, element as IPropertyElement);
                        break;
					case LanguageElementType.Event:
						SerializeEvent(writer, element as IEventElement);
						break;
					case LanguageElementType.Variable:
					case LanguageElementType.Const:
					case LanguageElementType.InitializedVariable:
						SerializeField (writer, element);
						break;
					case LanguageElementType.Parameter:
					case LanguageElementType.ExtensionMethodParam:
					case LanguageElementType.LambdaImplicitlyTypedParam:
						SerializeParameter (writer, element as IParameterElement);
						break;
					case LanguageElementType.BitFieldVolatile:
					case LanguageElementType.BitFieldConst:
					case LanguageElementType.ImplicitVariable:
					case LanguageElementType.QueryIdent:
						SerializeLocalDeclaration (writer, element as IHasType);
						break;
					case LanguageElementType.TypeReferenceExpression:
					case LanguageElementType.QualifiedTypeReferenceExpression:
					case LanguageElementType.FunctionPointerTypeReference:
						SerializeTypeReference (writer, element as ITypeReferenceExpression);
						break;
					case LanguageElementType.ClassTypeParameterConstraint:
					case LanguageElementType.StructTypeParameterConstraint:
					case LanguageElementType.NamedTypeParameterConstraint:
					case LanguageElementType.NewTypeParameterConstraint:
						SerializeConstraint (writer, element as ITypeParameterConstraint);
						break;
					case LanguageElementType.TypeParameter:
					case LanguageElementType.ClassTemplateParameter:
					case LanguageElementType.NamedTemplateParameter:
					case LanguageElementType.NestedTemplateParameter:
						SerializeTypeParameter (writer, element as ITypeParameter);
						break;
					// These types, like the default case, have no payload; only the header and
					// children are written.
					case LanguageElementType.Block:
					case LanguageElementType.DeleteExpression:
					case LanguageElementType.PointerElementReference:
					case LanguageElementType.QualifiedNestedReference:
					case LanguageElementType.QualifiedNestedTypeReference:
					case LanguageElementType.BitFieldVariable:
					case LanguageElementType.DefaultValueExpression:
					case LanguageElementType.NullCoalescingExpression:
					case LanguageElementType.QualifiedAliasExpression:
					case LanguageElementType.UsingDeclaration:
					case LanguageElementType.AccessDeclaration:
					case LanguageElementType.CppQualifiedElementReference:
					case LanguageElementType.GenericModifier:
					case LanguageElementType.AncestorTypeReference:					
					case LanguageElementType.MemberInitializerExpression:
					case LanguageElementType.FromExpression:
					case LanguageElementType.ManagedObjectCreationExpression:
					case LanguageElementType.ObjectInitializerExpression:
					case LanguageElementType.ParametrizedObjectCreationExpression:
					case LanguageElementType.ParametrizedArrayCreateExpression:
						break;
					default:
						break;
				}
				// Children are written after the payload for every non-null element, including
				// types with no payload.
				SerializeChildren (writer, element.Children);
			}
		}
		/// <summary>
		/// Reads one element in the layout written by Serialize and returns it as a new Common*
		/// object, or null when the stream holds the Unknown marker.
		/// </summary>
		public IElement Deserialize (BinaryReader reader)
		{
			CommonElement result = null;
			LanguageElementType elementType = DeserializeElementType (reader);
			// The Unknown marker is followed by nothing, so returning here leaves the reader at
			// the start of the next item.
			if (elementType == LanguageElementType.Unknown)
				return null;
			// Elements written with a null name come back with an empty string here.
			string name = reader.ReadString ();
			switch (elementType)
			{					
				case LanguageElementType.Class:
				case LanguageElementType.Interface:
				case LanguageElementType.Struct:
				case LanguageElementType.Enum:
				case LanguageElementType.Module:
				case LanguageElementType.Union:
				case LanguageElementType.ElaboratedTypeReference:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
				case LanguageElementType.ValueClass:
				case LanguageElementType.ValueStruct:
				case LanguageElementType.TypeDeclaration:
					result = DeserializeTypeDeclaration (elementType, name, reader);
					break;
				case LanguageElementType.EnumElement:
					result = DeserializeVisibilityElement (elementType, name, reader);
					break;
				case LanguageElementType.Method:
				case LanguageElementType.MethodPrototype:
				// Delegates were written in the method layout and so are read as CommonMethod.
				case LanguageElementType.Delegate:
					result = DeserializeMethod (elementType, name, reader);
					break;
				case LanguageElementType.AnonymousMethodExpression:
				case LanguageElementType.LambdaExpression:
					result = DeserializeAnonymousMethod (elementType, name, reader);
					break;
				case LanguageElementType.Property:
				// Events were written in the property layout and share its reader.
				case LanguageElementType.Event:
					result = DeserializeProperty (elementType, name, reader);
					break;
				case LanguageElementType.Variable:
				case LanguageElementType.Const:
				case LanguageElementType.InitializedVariable:
					result = DeserializeField (elementType, name, reader);
					break;
				case LanguageElementType.Parameter:
				case LanguageElementType.ExtensionMethodParam:
				case LanguageElementType.LambdaImplicitlyTypedParam:
					result = DeserializeParameter (elementType, name, reader);
					break;
				case LanguageElementType.BitFieldVolatile:
				case LanguageElementType.BitFieldConst:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.QueryIdent:
					result = DeserializeLocalDeclaration (elementType, name, reader);
					break;
				case LanguageElementType.TypeReferenceExpression:
				case LanguageElementType.QualifiedTypeReferenceExpression:
				case LanguageElementType.FunctionPointerTypeReference:
					result = DeserializeTypeReference (elementType, name, reader);
					break;
				case LanguageElementType.ClassTypeParameterConstraint:
				case LanguageElementType.NamedTypeParameterConstraint:
				case LanguageElementType.StructTypeParameterConstraint:
				case LanguageElementType.NewTypeParameterConstraint:
					result = DeserializeConstraint (elementType, name, reader);
					break;
				case LanguageElementType.NamedTemplateParameter:
				case LanguageElementType.ClassTemplateParameter:
				case LanguageElementType.NestedTemplateParameter:
				case LanguageElementType.TypeParameter:
					result = DeserializeTypeParameter (elementType, name, reader);
					break;
				// These types, like the default case, have no payload, so only the children list
				// follows the header.
				case LanguageElementType.Block:
				case LanguageElementType.DefaultValueExpression:
				case LanguageElementType.DeleteExpression:
				case LanguageElementType.PointerElementReference:
				case LanguageElementType.QualifiedNestedReference:
				case LanguageElementType.QualifiedNestedTypeReference:
				case LanguageElementType.NullCoalescingExpression:
				case LanguageElementType.QualifiedAliasExpression:
				case LanguageElementType.UsingDeclaration:
				case LanguageElementType.AccessDeclaration:
				case LanguageElementType.CppQualifiedElementReference:
				case LanguageElementType.TypeParameterConstraint:
				case LanguageElementType.BitFieldVariable:
				case LanguageElementType.GenericModifier:
				case LanguageElementType.AncestorTypeReference:
				case LanguageElementType.MemberInitializerExpression:
				case LanguageElementType.FromExpression:
				case LanguageElementType.ManagedObjectCreationExpression:
				case LanguageElementType.ObjectInitializerExpression:
				case LanguageElementType.ParametrizedObjectCreationExpression:
				case LanguageElementType.ParametrizedArrayCreateExpression:
					result = DeserializeCommonElement (elementType, name, reader);
					break;
				default:
					result = DeserializeCommonElement (elementType, name, reader);
					break;
			}
			// Children are always read after the payload, matching the order in Serialize.
			if (result != null)
				DeserializeChildren (reader, result);
			return result;
		}
	}		
}
