// Stand-in for the parts of the control suite's grid that the grid fragment (part 064) builds on: the event that
// asks whether a style is saved, and the layout of a card that the card painters draw.
using System;
using System.Collections;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Serializers {
	public class CheckSerializeEventArgs : EventArgs {
		public CheckSerializeEventArgs(DictionaryEntry entry) { Entry = entry; NeedSerialize = true; }
		public DictionaryEntry Entry { get; private set; }
		public bool NeedSerialize { get; set; }
	}
	public delegate void CheckSerializeEventHandler(object sender, CheckSerializeEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo {
	public class CardViewAppearances {
		public AppearanceObject Card { get; } = new AppearanceObject();
	}
	public class CardViewInfo {
		public CardViewAppearances PaintAppearance { get; } = new CardViewAppearances();
	}
	public class CardCaptionInfo {
		public AppearanceObject PaintAppearance { get; } = new AppearanceObject();
	}
	/// <summary>
	/// Where a card lies: its bounds, the client area inside its caption and border, and its caption.
	/// </summary>
	public class CardInfo {
		public CardInfo(Rectangle bounds, Rectangle clientBounds) { Bounds = bounds; ClientBounds = clientBounds; }
		public Rectangle Bounds { get; private set; }
		public Rectangle ClientBounds { get; private set; }
		public CardCaptionInfo CaptionInfo { get; } = new CardCaptionInfo();
	}
	public class CardObjectInfoArgs : ObjectInfoArgs {
		public CardObjectInfoArgs(GraphicsCache cache, CardViewInfo viewInfo, CardInfo card) : base(cache, card.Bounds, ObjectState.Normal) { ViewInfo = viewInfo; Card = card; }
		public CardViewInfo ViewInfo { get; private set; }
		public CardInfo Card { get; private set; }
		public Rectangle CardClientBounds { get { return Card.ClientBounds; } }
	}
}
