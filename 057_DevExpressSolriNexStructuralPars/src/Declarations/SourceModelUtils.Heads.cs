namespace DevExpress.SolriNex.StructuralParser
{
	public static partial class SourceModelUtils
	{
		#region Declaration heads
		/// <summary>
		/// The signature of the element: its name with its type arguments and parameter types.
		/// </summary>
		public static string GetSignaturePart(IElement element)
		{
			return LiteModelUtils.GetSignaturePart(element);
		}
		/// <summary>
		/// True when the type names an ancestor class or interfaces.
		/// </summary>
		public static bool HasAncestors(TypeDeclaration type)
		{
			return type != null && (type.PrimaryAncestorType != null || type.SecondaryAncestorTypes.Count > 0);
		}
		/// <summary>
		/// True when the member names the interface members it implements (an Implements clause).
		/// </summary>
		public static bool HasImplementExpression(Member member)
		{
			return member != null && member.ImplementsExpressions.Count > 0;
		}
		/// <summary>
		/// The end of the type's head: of its last ancestor, else of its type parameters, else of
		/// its name. Code added to the head (another ancestor) goes there.
		/// </summary>
		public static SourcePoint GetTypeHeadEndPoint(TypeDeclaration type)
		{
			if (type == null)
				return SourcePoint.Empty;
			SourcePoint result = type.NameRange.End;
			if (type.GenericModifier != null)
				result = Later(result, type.GenericModifier.Range.End);
			if (type.PrimaryAncestorType != null)
				result = Later(result, type.PrimaryAncestorType.Range.End);
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
				result = Later(result, ancestor.Range.End);
			return result;
		}
		/// <summary>
		/// The end of the member's head: of its last implemented member, else of its type, else of
		/// its parameter list, else of its name.
		/// </summary>
		public static SourcePoint GetMemberHeadEndPoint(Member member)
		{
			if (member == null)
				return SourcePoint.Empty;
			SourcePoint result = member.NameRange.End;
			MemberWithParameters withParameters = member as MemberWithParameters;
			if (withParameters != null)
				result = Later(result, withParameters.ParamCloseRange.End);
			result = Later(result, member.TypeRange.End);
			foreach (Expression implemented in member.ImplementsExpressions)
				result = Later(result, implemented.Range.End);
			return result;
		}
		static SourcePoint Later(SourcePoint point, SourcePoint other)
		{
			if (other.IsEmpty || (!point.IsEmpty && other <= point))
				return point;
			return other;
		}
		#endregion
	}
}
