using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// An assembly that a reference names but that could not be opened: only the reference's
	/// names are known.
	/// </summary>
	internal class UnresolvedAssemblyInfo : IAssemblyInfo, IDisplayableItem {
		string m_Name;
		string m_FullName;

		/// <summary>
		/// A null reference (a type found through neither an assembly nor a module) gives empty
		/// names.
		/// </summary>
		public UnresolvedAssemblyInfo(AssemblyReferenceInfo assemblyRef) {
			m_Name = assemblyRef == null ? string.Empty : assemblyRef.Name;
			m_FullName = assemblyRef == null ? string.Empty : assemblyRef.FullName;
		}
		public string Name {
			get { return m_Name; }
		}
		public string FullName {
			get { return m_FullName; }
		}
		public void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? m_FullName : m_Name);
		}
		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder builder = new StringBuilder();
			BuildDisplayText(builder, options);
			return builder.ToString();
		}
	}
}
