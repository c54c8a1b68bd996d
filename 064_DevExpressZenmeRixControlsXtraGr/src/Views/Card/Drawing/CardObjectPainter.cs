/*
 * Paints a grid card in three steps: a border in the card appearance's pen, then a fill of the
 * card's client area, then a border in the caption appearance's pen; the Office variant outlines a
 * different rectangle.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.Drawing
{
	public class CardObjectPainter : ObjectPainter
	{

		#region DrawObject

		public override void DrawObject(ObjectInfoArgs e)
		{
			// The cast throws InvalidCastException unless the args passed in are
			// CardObjectInfoArgs.
			CardObjectInfoArgs card = (CardObjectInfoArgs)e;
			AppearanceObject backApp = card.ViewInfo.PaintAppearance.Card;

			e.Cache.Paint.DrawRectangle(e.Graphics, backApp.GetBorderPen(e.Cache), card.Card.Bounds);

			card.ViewInfo.PaintAppearance.Card.FillRectangle(e.Cache, card.Card.ClientBounds);

			AppearanceObject captionApp = card.Card.CaptionInfo.PaintAppearance;
			// This border is drawn last, over the same bounds as the first one, so its strokes
			// cover that border.
			e.Cache.Paint.DrawRectangle(e.Graphics, captionApp.GetBorderPen(e.Cache), card.Card.Bounds);

		}
		#endregion

	}

	public class CardObjectOfficePainter : CardObjectPainter
	{

		#region DrawObject

		public override void DrawObject(ObjectInfoArgs e)
		{
			CardObjectInfoArgs card = (CardObjectInfoArgs)e;
			AppearanceObject backApp = card.ViewInfo.PaintAppearance.Card;
			AppearanceObject captionApp = card.Card.CaptionInfo.PaintAppearance;

			// Both borders here outline the args' CardClientBounds instead of the card's Bounds.
			Rectangle backRect = card.CardClientBounds;
			e.Cache.Paint.DrawRectangle(e.Graphics, backApp.GetBorderPen(e.Cache), backRect);
			card.ViewInfo.PaintAppearance.Card.FillRectangle(e.Cache, card.Card.ClientBounds);
			e.Cache.Paint.DrawRectangle(e.Graphics, captionApp.GetBorderPen(e.Cache), backRect);
		}
		#endregion
	}
}
