using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// One page of the host's options (Tools | Options), read and written through the host's
	/// automation: Category and Page name the page, a property name one option on it.
	/// </summary>
	public abstract class VSSettings
	{
		protected abstract string Category { get; }
		protected abstract string Page { get; }

		Property GetProperty(string name)
		{
			return SolriNex.ApplicationObject.get_Properties(Category, Page).Item(name);
		}

		protected object GetPropertyValue(string name)
		{
			return GetProperty(name).Value;
		}
		protected void SetPropertyValue(string name, object value)
		{
			GetProperty(name).Value = value;
		}
	}
}
