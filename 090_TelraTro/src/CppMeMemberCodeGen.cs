/*
 * Emits member declarations using double-underscore keywords. Delegates get a "__delegate" prefix,
 * and property and event methods get "__property" or "__event" before the inherited method output.
 * A Property node is split into separate get_ and set_ accessor functions. An accessor is written
 * as a prototype ending in ";" when the property's parent is an interface, and otherwise with a
 * braced, indented body taken from the accessor's child nodes. All text goes to the Code writer
 * shared with the base generator.
 */
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro
{
	public class CppMeMemberCodeGen : CppMemberCodeGen
	{
		public CppMeMemberCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		/// <summary>
		/// Writes visibility, access specifiers, then "__delegate", the member type, the name and
		/// the comma-separated parameters in parentheses, finishing the line with ";".
		/// </summary>
		protected override void GenerateDelegate(DelegateDefinition member)
		{
			CppHelperCodeGen.GenerateMemberVisibility(this.Code, member.Visibility);
			CppHelperCodeGen.GenerateAccessSpecifiers(this.Code, member.AccessSpecifiers);
			this.Code.Write("__delegate ");
			GenerateMemberType(member);
			this.Code.Write(member.Name);
			this.Code.Write("(");
			base.GenerateParameters(member.Parameters, ", ");
			this.Code.Write(")");
			this.Code.WriteLine(";");
		}

		protected virtual void GenerateEventMethod(Method method)
		{
			this.Code.Write("__event ");
			base.GenerateMethod(method);
		}

		protected virtual void GeneratePropertyMethod(Method method)
		{
			this.Code.Write("__property ");
			base.GenerateMethod(method);
		}

		/// <summary>
		/// The getter is always written before the setter, e.g. "__property int get_Count()"
		/// followed by "__property void set_Count(int value)"; either is skipped when the property
		/// lacks it.
		/// </summary>
		protected override void GenerateProperty(Property property)
		{
			GenerateGetter(property);
			GenerateSetter(property);
		}
		private void GenerateGetter(Property property)
		{
			if (property == null) return;
			if (!property.HasGetter) return;
			this.Code.Write("__property ");
			Get getter = property.Getter;
			if (getter == null) return;
			GenerateMemberType(property);
			this.Code.Write("get_");
			CppHelperCodeGen.GenerateQualifiedName(this.CodeGen, property);
			this.Code.Write("(");
			// Parameters are written only for indexed properties, so a plain getter always ends up
			// with empty parentheses.
			if (property.IsIndexed)
			{
				LanguageElementCollection parameters;
				parameters = GetParameters(getter);
				base.GenerateParameters(parameters, ", ");
			}
			this.Code.Write(")");
			if (CppHelperCodeGen.IsInterfaceParent(property.Parent)) 
			{
				this.Code.WriteLine(";");
				return;
			}
			this.Code.WriteLine();
			this.Code.WriteLine("{");
			this.Code.IncreaseIndent();
			base.GenerateElementCollection(getter.Nodes, string.Empty);
			this.Code.DecreaseIndent();
			this.Code.WriteLine("}");
		}

		private void GenerateSetter(Property property)
		{
			if (property == null) return;
			if (!property.HasSetter) return;
			Set setter = property.Setter;
			if (setter == null) return;
			this.Code.Write("__property void set_");
			CppHelperCodeGen.GenerateQualifiedName(this.CodeGen, property);
			this.Code.Write("(");
			LanguageElementCollection parameters;
			parameters = GetParameters(setter);
			base.GenerateParameters(parameters, ", ");

			// With no declared parameters the setter gets an implicit parameter of the property's
			// member type named value.
			if (parameters.Count == 0)
			{
				GenerateMemberType(property);
				this.Code.Write("value");
			}
			this.Code.Write(")");
			if (CppHelperCodeGen.IsInterfaceParent(property.Parent)) 
			{
				this.Code.WriteLine(";");
				return;
			}
			this.Code.WriteLine();
			this.Code.WriteLine("{");
			this.Code.IncreaseIndent();
			base.GenerateElementCollection(setter.Nodes, string.Empty);
			this.Code.DecreaseIndent();
			this.Code.WriteLine("}");
		}


		/// <summary>
		/// Property and event methods take their written type from the member type instead of the
		/// inherited prototype logic; other method kinds are unchanged.
		/// </summary>
		protected override void GenerateMethodPrototypeType(Method method)
		{
			switch(method.MethodType)
			{ 
				case MethodTypeEnum.Property:
				case MethodTypeEnum.Event:
					GenerateMemberType(method);
					break;
				default:
					base.GenerateMethodPrototypeType(method);
					break;
			}
		}

		protected override void GenerateMethod(Method method)
		{
			switch(method.MethodType)
			{
				case MethodTypeEnum.Property:
					GeneratePropertyMethod(method);
					break;
				case MethodTypeEnum.Event:
					GenerateEventMethod(method);
					break;
				default:
					base.GenerateMethod(method);
					break;
			}
		}
	}
}
