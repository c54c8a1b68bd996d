using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Where a C++/CLI attribute section applies ("[assembly: ...]", "[returnvalue: ...]"); the
	/// parser names the targets it reads, the code generator the keywords it writes.
	/// </summary>
	public enum AttributeTargetType
	{
		NONE, All, Assembly, Clr, Delegate, Event, Field, Method, Module, Parameter, Property, Return, Type, TypeFile,
		ASSEMBLY = Assembly, CONSTRUCTOR = 20, CPPCLASS, DELEGATE = Delegate, ENUM = 23, EVENT = Event, FIELD = Field,
		INTERFACE = 26, METHOD = Method, MODULE = Module, PARAM = Parameter, PROPERTY = Property, RETURN = Return,
		STRUCT = 30, TYPE = Type
	}

	/// <summary>
	/// A C++/CLI attribute section, "[target: A, B(1)]": its attributes (also its detail nodes),
	/// the target it names, and the declaration it is written on (TargetNode).
	/// </summary>
	public class CppAttributeSection : SupportElement
	{
		readonly LanguageElementCollection _AttributeCollection = new LanguageElementCollection();
		AttributeTargetType _TargetType;

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CppAttributeSection; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CppAttributeSection clone = new CppAttributeSection();
			clone.CloneDataFrom(this, options);
			clone._TargetType = _TargetType;
			foreach (LanguageElement attribute in clone.DetailNodes)
				clone._AttributeCollection.Add(attribute);
			return clone;
		}
		public LanguageElementCollection AttributeCollection
		{
			get { return _AttributeCollection; }
		}
		public AttributeTargetType TargetType
		{
			get { return _TargetType; }
			set { _TargetType = value; }
		}
	}
}
