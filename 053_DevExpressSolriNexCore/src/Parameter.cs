using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Turns the text a user gave for a parameter into its value.
	/// </summary>
	public abstract class ParameterType
	{
		public abstract object Convert(string text);
	}

	public class StringParameterType : ParameterType
	{
		public override object Convert(string text)
		{
			return text;
		}
	}

	/// <summary>
	/// Decimal or hexadecimal (0xFF) integers; text that is neither gives null.
	/// </summary>
	public class IntegerParameterType : ParameterType
	{
		public override object Convert(string text)
		{
			if (text == null)
				return null;
			text = text.Trim();
			int result;
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				if (int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
					return result;
				return null;
			}
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			return null;
		}
	}

	public class BooleanParameterType : ParameterType
	{
		public override object Convert(string text)
		{
			bool result;
			if (text != null && bool.TryParse(text.Trim(), out result))
				return result;
			return null;
		}
	}

	/// <summary>
	/// A parameter of an action, a string provider or a context: declared with a name and a type,
	/// and given a value from the text the user wrote for it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Parameter
	{
		private readonly ParameterType _Type;
		private string _Name = string.Empty;
		private string _Description = string.Empty;
		private object _DefaultValue;
		private bool _Optional = true;
		private object _Value;
		private bool _HasValue;

		public Parameter(ParameterType type)
		{
			_Type = type != null ? type : new StringParameterType();
		}

		public Parameter(ParameterType type, string name)
			: this(type)
		{
			_Name = name;
		}

		public void SetValue(string text)
		{
			_Value = _Type.Convert(text);
			_HasValue = true;
		}

		public void ClearValue()
		{
			_Value = null;
			_HasValue = false;
		}

		public override string ToString()
		{
			return _Name;
		}

		public ParameterType Type
		{
			get { return _Type; }
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		public object DefaultValue
		{
			get { return _DefaultValue; }
			set { _DefaultValue = value; }
		}
		public bool Optional
		{
			get { return _Optional; }
			set { _Optional = value; }
		}
		/// <summary>
		/// The value given, or the default while none is.
		/// </summary>
		public object Value
		{
			get { return _HasValue ? _Value : _DefaultValue; }
		}
		public string ValueAsStr
		{
			get
			{
				object value = Value;
				return value != null ? System.Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
			}
		}
		public int ValueAsInt
		{
			get
			{
				object value = new IntegerParameterType().Convert(ValueAsStr);
				return value != null ? (int)value : 0;
			}
		}
		public bool ValueAsBool
		{
			get
			{
				object value = new BooleanParameterType().Convert(ValueAsStr);
				return value != null && (bool)value;
			}
		}
		public bool HasValue
		{
			get { return _HasValue; }
		}
	}

	/// <summary>
	/// The parameters of an action, a string provider or a context. The text users write for them
	/// is a comma-separated list; an item written as name=value goes to the parameter of that name,
	/// the others go in order. Double quotes keep commas and equal signs in a value.
	/// </summary>
	public class ParameterCollection : CollectionBase
	{
		private string _All = string.Empty;
		private readonly List<Parameter> _Given = new List<Parameter>();

		public void Add(Parameter parameter)
		{
			InnerList.Add(parameter);
		}

		public void Remove(Parameter parameter)
		{
			InnerList.Remove(parameter);
		}

		/// <summary>
		/// Gives the declared parameters the values in the text; those it does not name keep their
		/// defaults. Items past the declared parameters are added as string parameters until the
		/// values are cleared.
		/// </summary>
		public void AssignValues(string parameters)
		{
			ClearValues();
			_All = parameters != null ? parameters : string.Empty;
			int position = 0;
			foreach (string item in Split(_All))
			{
				string name;
				string value;
				SplitItem(item, out name, out value);
				Parameter parameter = name != null ? this[name] : (position < Count ? this[position] : null);
				if (name == null)
					position++;
				if (parameter == null)
				{
					parameter = new Parameter(new StringParameterType(), name != null ? name : string.Empty);
					Add(parameter);
					_Given.Add(parameter);
				}
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Takes the values of a context's parameters from the text the picker holds for it.
		/// </summary>
		public void Assign(string parameters)
		{
			AssignValues(parameters);
		}

		public void ClearValues()
		{
			_All = string.Empty;
			foreach (Parameter parameter in _Given)
				InnerList.Remove(parameter);
			_Given.Clear();
			foreach (Parameter parameter in InnerList)
				parameter.ClearValue();
		}

		/// <summary>
		/// Whether a parameter has that name, or was given that value without a name.
		/// </summary>
		public bool Contains(string text)
		{
			foreach (Parameter parameter in InnerList)
				if (string.Compare(parameter.Name, text, StringComparison.OrdinalIgnoreCase) == 0 || (parameter.Name.Length == 0 && parameter.ValueAsStr == text))
					return true;
			return false;
		}

		public string GetString(string name)
		{
			Parameter parameter = this[name];
			return parameter != null ? parameter.ValueAsStr : string.Empty;
		}

		public bool GetBool(string name)
		{
			bool result;
			return bool.TryParse(GetString(name).Trim(), out result) && result;
		}

		public int GetInt(string name)
		{
			object value = new IntegerParameterType().Convert(GetString(name));
			return value != null ? (int)value : 0;
		}

		static void SplitItem(string item, out string name, out string value)
		{
			name = null;
			value = item;
			if (item.StartsWith("\""))
			{
				value = Unquote(item);
				return;
			}
			int equals = item.IndexOf('=');
			if (equals <= 0)
				return;
			name = item.Substring(0, equals).Trim();
			value = Unquote(item.Substring(equals + 1));
		}

		static string Unquote(string text)
		{
			text = text.Trim();
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
				return text.Substring(1, text.Length - 2);
			return text;
		}

		static List<string> Split(string text)
		{
			List<string> result = new List<string>();
			if (text.Trim().Length == 0)
				return result;
			StringBuilder item = new StringBuilder();
			bool quoted = false;
			foreach (char c in text)
			{
				if (c == '"')
					quoted = !quoted;
				if (c == ',' && !quoted)
				{
					result.Add(item.ToString().Trim());
					item.Length = 0;
					continue;
				}
				item.Append(c);
			}
			result.Add(item.ToString().Trim());
			return result;
		}

		public Parameter this[int index]
		{
			get { return (Parameter)InnerList[index]; }
		}

		public Parameter this[string name]
		{
			get
			{
				foreach (Parameter parameter in InnerList)
					if (string.Compare(parameter.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						return parameter;
				return null;
			}
		}

		/// <summary>
		/// The whole text the values were last given from.
		/// </summary>
		public string All
		{
			get { return _All; }
		}
	}
}
