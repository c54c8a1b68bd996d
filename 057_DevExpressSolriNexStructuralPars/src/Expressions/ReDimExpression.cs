/*
 * Models one array of a VB ReDim as an expression node that holds the array being redimensioned
 * and a list of modifier elements. The array is stored through ElementParts.ReplaceDetail. Each
 * modifier is appended to the list and also registered with AddDetailNode. Cloning and reference
 * replacement therefore walk the same two fields. The list is created on first read, so the field
 * can be null until Modifiers or AddModifier is used.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One array of a VB ReDim, "a(10, 20)": the array and its new bounds (the modifiers), both
	/// detail nodes.
	/// </summary>
	[Serializable]
	public class ReDimExpression : Expression, IReDimExpression
	{
		Expression _Expression;
		LanguageElementCollection _Modifiers;

		public ReDimExpression()
		{
		}
		public ReDimExpression(Expression expression)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ReDimExpression expression = source as ReDimExpression;
			if (expression == null)
				return;
			_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
			_Modifiers = QueryExpressionBase.CloneList(expression, this, expression._Modifiers, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
			// The result of Swap is not stored, so the field keeps pointing at the same collection
			// and any exchange must happen inside it.
			ElementParts.Swap(_Modifiers, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ReDimExpression result = new ReDimExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The array redimensioned.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
		public LanguageElementCollection Modifiers
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LanguageElementCollection();
				return _Modifiers;
			}
		}
		public void AddModifier(LanguageElement modifier)
		{
			// A null modifier is ignored, so neither the list nor the detail nodes get a null
			// entry.
			if (modifier == null)
				return;
			// Going through the Modifiers property creates the list on first use, and the next
			// line keeps the list and the detail nodes in step.
			Modifiers.Add(modifier);
			AddDetailNode(modifier);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ReDimExpression; }
		}
		ICollection IReDimExpression.Modifiers
		{
			get { return Modifiers; }
		}
		IExpression IReDimExpression.Expression
		{
			// This returns the field directly, so it stays null until an array is set.
			get { return _Expression; }
		}
	}
}
