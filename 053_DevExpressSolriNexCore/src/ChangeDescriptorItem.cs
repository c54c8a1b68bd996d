/*
 * Links one affected source file to the ChangeDescriptor that found it and carries a checked flag
 * and an optional scope element that callers set.
 */
namespace DevExpress.SolriNex.Core
{
	using SP = DevExpress.SolriNex.StructuralParser;

	public class ChangeDescriptorItem
	{
		private ChangeDescriptor _Change;
		private SP.SourceFile _FileNode;
		private SP.IElement _Scope;
		private bool _IsChecked;

		public ChangeDescriptorItem(ChangeDescriptor change, SP.SourceFile fileNode)
		{
			_Change = change;
			_FileNode = fileNode;
		}

		/// <summary>
		/// Null is ignored, so the item keeps its previous descriptor.
		/// </summary>
		internal void SetChange(ChangeDescriptor change)
		{
			if (change == null) return;

			_Change = change;
		}

		/// <summary>
		/// Two items are equal when both have files whose paths match, ignoring case; descriptors
		/// and flags are not compared.
		/// </summary>
		public bool IsEqualTo(ChangeDescriptorItem item)
		{
			if (item == null) return false;

			SP.SourceFile thisFile = FileNode;
			SP.SourceFile targetFile = item.FileNode;
			if ((thisFile == null) || (targetFile == null)) return false;

			return (string.Compare(thisFile.FilePath, targetFile.FilePath, true) == 0);
		}

		public ChangeDescriptor Change
		{
			get { return _Change; }
		}

		public SP.SourceFile FileNode
		{
			get { return _FileNode; }
		}

		public SP.IElement Scope
		{
			get { return _Scope; }
			set { _Scope = value; }
		}

		public bool IsChecked
		{
			get { return _IsChecked; }
			set { _IsChecked = value; }
		}
	}
}
