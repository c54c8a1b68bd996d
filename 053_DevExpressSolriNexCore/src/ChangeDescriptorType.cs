namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Whether a ChangeDescriptor tells of a type or member that was created or deleted.
	/// </summary>
	public enum ChangeDescriptorType
	{
		Created,
		Deleted
	}
}
