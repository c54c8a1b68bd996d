using System;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for reflection (SolriNex.Reflection): values of members that a type
	/// keeps to itself.
	/// </summary>
	public sealed class ReflectionServices : Service
	{
		const BindingFlags NonPublicInstance = BindingFlags.Instance | BindingFlags.NonPublic;

		internal ReflectionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Reflection"; }
		}

		/// <summary>
		/// The value of the object's non-public property or field of that name (one of its base
		/// types may declare it).
		/// </summary>
		public object GetNonPublicValue(object instance, string memberName)
		{
			for (Type type = instance.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(memberName, NonPublicInstance | BindingFlags.DeclaredOnly);
				if (property != null)
					return property.GetValue(instance, null);
				FieldInfo field = type.GetField(memberName, NonPublicInstance | BindingFlags.DeclaredOnly);
				if (field != null)
					return field.GetValue(instance);
			}
			throw new MissingMemberException(instance.GetType().FullName, memberName);
		}
	}
}
