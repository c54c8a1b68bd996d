namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The kind of type a member is generated for: a class member has a body, an interface member
	/// only its signature.
	/// </summary>
	public enum CodeGenerationContext
	{
		Class,
		Struct,
		Interface
	}
}
