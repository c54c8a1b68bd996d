using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.SolriNex.Core.Testing
{
	/// <summary>
	/// Reads the test frameworks' attributes and methods by their type names, so that the test
	/// tasks need no reference to the frameworks.
	/// </summary>
	public static class ReflectionHelper
	{
		const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		const BindingFlags AnyMember = AnyInstance | BindingFlags.Static;

		/// <summary>
		/// The value of the object's property (public or not); null when the object or the property
		/// is missing.
		/// </summary>
		public static object GetPropertyValue(object obj, string propertyName)
		{
			if (obj == null)
				return null;
			PropertyInfo property = obj.GetType().GetProperty(propertyName, AnyInstance);
			if (property == null || property.GetIndexParameters().Length > 0)
				return null;
			return property.GetValue(obj, null);
		}

		/// <summary>
		/// The property's value as T; T's default when it is missing or of another type.
		/// </summary>
		public static T GetPropertyValue<T>(object obj, string propertyName)
		{
			object value = GetPropertyValue(obj, propertyName);
			return value is T ? (T)value : default(T);
		}

		/// <summary>
		/// The first attribute of the member (its base members' too) whose type has that full name.
		/// </summary>
		public static Attribute GetAttribute(ICustomAttributeProvider member, string attributeFullName)
		{
			if (member == null)
				return null;
			foreach (object attribute in member.GetCustomAttributes(true))
				if (attribute.GetType().FullName == attributeFullName)
					return (Attribute)attribute;
			return null;
		}

		/// <summary>
		/// The first attribute of the member whose type, or a base type of it, has that full or
		/// short name.
		/// </summary>
		public static Attribute FindAttribute(ICustomAttributeProvider member, string attributeName)
		{
			if (member == null)
				return null;
			foreach (object attribute in member.GetCustomAttributes(true))
				for (Type type = attribute.GetType(); type != null && type != typeof(Attribute); type = type.BaseType)
					if (type.FullName == attributeName || type.Name == attributeName)
						return (Attribute)attribute;
			return null;
		}

		/// <summary>
		/// The methods of the object's class and its base classes that carry the attribute, those
		/// of the base classes first.
		/// </summary>
		public static MethodInfo[] GetAllMethodsWithAttribute(object obj, string attributeFullName)
		{
			List<MethodInfo> result = new List<MethodInfo>();
			if (obj == null)
				return result.ToArray();
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(AnyMember | BindingFlags.DeclaredOnly))
					if (GetAttribute(method, attributeFullName) != null)
						result.Insert(0, method);
			return result.ToArray();
		}

		/// <summary>
		/// The first method of the object's class that carries the attribute; with inherit, its
		/// base classes' methods are searched too.
		/// </summary>
		public static MethodInfo GetMethodWithAttribute(object obj, string attributeFullName, bool inherit)
		{
			if (obj == null)
				return null;
			BindingFlags flags = inherit ? AnyMember | BindingFlags.FlattenHierarchy : AnyMember | BindingFlags.DeclaredOnly;
			foreach (MethodInfo method in obj.GetType().GetMethods(flags))
				if (GetAttribute(method, attributeFullName) != null)
					return method;
			return null;
		}
	}
}
