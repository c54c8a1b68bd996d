/*
 * Base for elements that come from compiled metadata rather than from source. Its serialization
 * uses its own kind numbers. Write and WriteElementType put a LiteMetaDataElementType byte before
 * each element, and the static Read and the ReadElements override read that byte back and create
 * the matching class through CreateInstance. The table from class to kind is built once, when the
 * type is first used, by creating one instance of every kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the elements read from compiled assemblies. They have no source location, and
	/// they are written with their own kind numbers (LiteMetaDataElementType), so a stream of
	/// them is read back through LiteMetaDataElement.Read.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataElement : LiteElement
	{
		/// <summary>
		/// Filled once from CreateKinds by the static initializer. GetElementKind looks up the
		/// exact runtime class, so a subclass that CreateInstance does not list has no kind of its
		/// own.
		/// </summary>
		static readonly Dictionary<Type, LiteMetaDataElementType> _Kinds = CreateKinds();

		public LiteMetaDataElement()
		{
		}

		#region Kinds
		/// <summary>
		/// Each kind must create a distinct class, because CreateKinds keys its table by the
		/// created class. The same class under two kinds would keep only the kind enumerated later.
		/// </summary>
		static LiteMetaDataElement CreateInstance(LiteMetaDataElementType kind)
		{
			switch (kind)
			{
				case LiteMetaDataElementType.NamespaceElement: return new LiteMetaDataNamespaceElement();
				case LiteMetaDataElementType.ClassElement: return new LiteMetaDataClassElement();
				case LiteMetaDataElementType.TypeParameterElement: return new LiteMetaDataTypeParameterElement();
				case LiteMetaDataElementType.ModuleElement: return new LiteMetaDataModuleElement();
				case LiteMetaDataElementType.StructElement: return new LiteMetaDataStructElement();
				case LiteMetaDataElementType.InterfaceElement: return new LiteMetaDataInterfaceElement();
				case LiteMetaDataElementType.AttributeElement: return new LiteMetaDataAttributeElement();
				case LiteMetaDataElementType.ProcedureElement: return new LiteMetaDataProcedureElement();
				case LiteMetaDataElementType.DelegateElement: return new LiteMetaDataDelegateElement();
				case LiteMetaDataElementType.PropertyElement: return new LiteMetaDataPropertyElement();
				case LiteMetaDataElementType.EnumerationElement: return new LiteMetaDataEnumerationElement();
				case LiteMetaDataElementType.ConstructorElement: return new LiteMetaDataConstructorElement();
				case LiteMetaDataElementType.DestructorElement: return new LiteMetaDataDestructorElement();
				case LiteMetaDataElementType.EnumElement: return new LiteMetaDataEnumElement();
				case LiteMetaDataElementType.EventElement: return new LiteMetaDataEventElement();
				case LiteMetaDataElementType.FieldElement: return new LiteMetaDataFieldElement();
				case LiteMetaDataElementType.FunctionElement: return new LiteMetaDataFunctionElement();
				case LiteMetaDataElementType.FunctionPrototype: return new LiteMetaDataFunctionPrototype();
				case LiteMetaDataElementType.IndexerPropertyElement: return new LiteMetaDataIndexerPropertyElement();
				case LiteMetaDataElementType.ParameterElement: return new LiteMetaDataParameterElement();
				case LiteMetaDataElementType.OptionalParameterElement: return new LiteMetaDataOptionalParameterElement();
				case LiteMetaDataElementType.ArrayTypeReferenceExpression: return new LiteMetaDataArrayTypeReferenceExpression();
				case LiteMetaDataElementType.QualifiedGenericTypeReferenceExpression: return new LiteMetaDataQualifiedGenericTypeReferenceExpression();
				case LiteMetaDataElementType.QualifiedTypeReferenceExpression: return new LiteMetaDataQualifiedTypeReferenceExpression();
				case LiteMetaDataElementType.SimpleGenericTypeReferenceExpression: return new LiteMetaDataSimpleGenericTypeReferenceExpression();
				case LiteMetaDataElementType.SimpleTypeReferenceExpression: return new LiteMetaDataSimpleTypeReferenceExpression();
				case LiteMetaDataElementType.ConstElement: return new LiteMetaDataFieldConstElement();
			}
			// None and any value without a case give null, which CreateKinds skips.
			return null;
		}
		/// <summary>
		/// Each kind that can be created, keyed by the class it creates.
		/// </summary>
		static Dictionary<Type, LiteMetaDataElementType> CreateKinds()
		{
			Dictionary<Type, LiteMetaDataElementType> kinds = new Dictionary<Type, LiteMetaDataElementType>();
			// Every enum value is tried, so each listed constructor runs once during type
			// initialization.
			foreach (LiteMetaDataElementType kind in Enum.GetValues(typeof(LiteMetaDataElementType)))
			{
				LiteMetaDataElement element = CreateInstance(kind);
				if (element != null)
					kinds[element.GetType()] = kind;
			}
			return kinds;
		}
		/// <summary>
		/// Gives None for a null element or for a class with no registered kind, so such an element
		/// is written the same way as a null one.
		/// </summary>
		internal static LiteMetaDataElementType GetElementKind(LiteElement element)
		{
			LiteMetaDataElementType kind;
			if (element == null || !_Kinds.TryGetValue(element.GetType(), out kind))
				return LiteMetaDataElementType.None;
			return kind;
		}
		#endregion

		#region Serialization
		protected override void WriteElementType(LiteElement element, BinaryWriter writer)
		{
			// The kind is narrowed to a byte, so kind values must stay within 0 to 255.
			writer.Write((byte)GetElementKind(element));
		}
		/// <summary>
		/// Children of metadata elements are metadata elements, so lists are read with their
		/// kind numbers too.
		/// </summary>
		protected override void ReadElements<T>(ref T collection, BinaryReader reader)
		{
			// Expects an Int32 count. A count of zero ends the list: nothing more is read and the
			// collection is left untouched. Otherwise a CollectionType byte follows, and then
			// count elements.
			int count = reader.ReadInt32();
			if (count == 0)
				return;
			CollectionType type = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(type) as T;
			// Read here is the static LiteMetaDataElement.Read, so each element is created from a
			// metadata kind byte rather than from the base encoding.
			for (int i = 0; i < count; i++)
				LiteElementHelper.AddElement(this, collection, Read(reader));
		}
		public static void Write(BinaryWriter writer, LiteMetaDataElement element)
		{
			if (element == null)
			{
				writer.Write((byte)LiteMetaDataElementType.None);
				return;
			}
			element.Write(writer);
		}
		/// <summary>
		/// Reads the kind, the name and the data that Write wrote; a kind of None stands for a
		/// null element.
		/// </summary>
		public static new LiteElement Read(BinaryReader reader)
		{
			// After the kind, the name is assigned before ReadData runs, so subclasses that keep
			// the name in their own field receive it first.
			LiteMetaDataElementType kind = (LiteMetaDataElementType)reader.ReadByte();
			if (kind == LiteMetaDataElementType.None)
				return null;
			LiteMetaDataElement element = CreateInstance(kind);
			element.Name = ReadElementName(reader);
			element.ReadData(reader);
			return element;
		}
		#endregion

		#region No locations
		/// <summary>
		/// Adding or removing locations does nothing, and every location query returns null or an
		/// empty value, whatever was passed in before.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
		}
		public override void RemoveLocation(SourceFile file)
		{
		}
		public override void RemoveLocationAt(int index)
		{
		}
		public override ISourceFile FirstFile
		{
			get { return null; }
		}
		public override TextRange FirstRange
		{
			get { return TextRange.Empty; }
		}
		public override TextRange FirstNameRange
		{
			get { return TextRange.Empty; }
		}
		public override ISourceFileCollection Files
		{
			get { return EmptyLiteElements.EmptyISourceFileCollection; }
		}
		public override ITextRangeCollection Ranges
		{
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		public override ITextRangeCollection NameRanges
		{
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		#endregion
	}

	/// <summary>
	/// Base of the expressions read from compiled assemblies, the type references.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataExpression : LiteMetaDataElement
	{
		public LiteMetaDataExpression()
		{
		}
		public abstract IElement Resolve(ISourceTreeResolver resolver);
		/// <summary>
		/// Metadata holds no statements.
		/// </summary>
		public bool IsStatement
		{
			get { return false; }
		}
	}
}
