using System;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions
{
	public partial class MethodRange
	{
		/// <summary>
		/// Whether the element lies in an anonymous method or lambda inside the target: a jump
		/// there leaves that body, not the target.
		/// </summary>
		private static bool IsInsideSelectedAnonymousMethodOrLambda(LanguageElement target, LanguageElement element)
		{
			for (LanguageElement parent = element.Parent; parent != null && parent != target; parent = parent.Parent)
				if (parent is AnonymousMethodExpression)
					return true;
			return false;
		}

		/// <summary>
		/// The uses of this and base inside the range other than as the qualifier of a member,
		/// which moved code receives as a parameter of the containing type; their declaration is
		/// the member whose instance they name.
		/// </summary>
		private void AddThisReferences(SourceRange range, TypeDeclaration parent)
		{
			Type[] types = new Type[] { typeof(ThisReferenceExpression), typeof(BaseReferenceExpression) };
			Member member = (_Target as Member) ?? (_Target.GetParentMethodOrAccessor() as Member);
			foreach (LanguageElement element in new ElementEnumerable(_Target, types, true))
			{
				if (!range.Contains(element.Range))
					continue;
				IHasQualifier qualified = element.Parent as IHasQualifier;
				if (qualified != null && qualified.Qualifier == element)
					continue;
				LocalReference reference = ToReference(element);
				reference.Name = ExtractMethodRefactoring.MakeUniqueName(ExtractMethodRefactoring.FormatParamName(parent.Name));
				if (member != null)
					reference.Declaration = new LocalDeclaration(member);
				reference.DeclarationParentType = parent;
				_QualifiedReferences.Add(reference);
			}
		}
	}
}
