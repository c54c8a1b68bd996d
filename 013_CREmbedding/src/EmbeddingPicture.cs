/*
 * A picture button control draws itself through one shared painter, choosing the image by its
 * Index and its current ButtonState. Every instance joins one static registry when constructed,
 * and checking any instance unchecks all the others, which gives radio-button behaviour. Mouse
 * enter and leave switch between the hot-tracked and normal variants of the current checked state,
 * and a mouse press checks the button. EmbeddingPictureCollection is a typed list used for the
 * registry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace CR_Embedding
{
	public class EmbeddingPicture : System.Windows.Forms.UserControl
	{
		static RadioPicturePainter _RadioPicturePainter = new RadioPicturePainter(31, 20, "SelectionEmbeddingStylesGrid.bmp");
		/// <summary>
		/// The registry is static, so the radio group spans every instance in the process, not just
		/// the buttons on one form.
		/// </summary>
		static EmbeddingPictureCollection _KnownButtons = new EmbeddingPictureCollection();
		int _Index;
		bool _Checked;
		ButtonState _ButtonState;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EmbeddingPicture()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Registering here lets SetChecked find this button when a sibling becomes checked.
			_KnownButtons.Add(this);
		}

		public void PaintButton(System.Drawing.Graphics graphics)
		{
			_RadioPicturePainter.Paint(graphics, _Index, _ButtonState);
		}
		#region Overrides

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			PaintButton(e.Graphics);
		}
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
			if (_Checked)
				_ButtonState = CR_Embedding.ButtonState.SelectedHotTrack;
			else
				_ButtonState = CR_Embedding.ButtonState.NotSelectedHotTrack;
			Invalidate();
		}
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_Checked)
				_ButtonState = CR_Embedding.ButtonState.Selected;
			else
				_ButtonState = CR_Embedding.ButtonState.NotSelected;
			Invalidate();
		}
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Pressing an already checked button changes nothing, because the Checked setter
			// returns early, so a button cannot be unchecked by clicking it.
			Checked = true;
		}

		#endregion Overrides

		#region Disposable Stuff

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// RadioPicture
			// 
			this.Name = "RadioPicture";
			this.Size = new System.Drawing.Size(31, 20);

		}
		#endregion
		#endregion Disposable Stuff


		#region Private

		private void SetChecked(bool value)
		{
			_Checked = value;
			SetButtonState();
			if (!_Checked) return;
			// Each sibling's setter skips buttons that are already unchecked, and setting false
			// returns at the early exit above, so the loop never recurses back into this button.
			foreach (EmbeddingPicture button in _KnownButtons)
				if (button != this)
					button.Checked = false;
		}
		bool HotTracking
		{
			get
			{
				return _ButtonState == ButtonState.SelectedHotTrack
					||
					_ButtonState == ButtonState.NotSelectedHotTrack;
			}
		}
		/// <summary>
		/// Keeps the hot-track part of the state and swaps only the selected part; for example
		/// NotSelectedHotTrack becomes SelectedHotTrack when checked while the mouse is over the
		/// button.
		/// </summary>
		void SetButtonState()
		{
			if (_Checked)
			{
				if (HotTracking)
					_ButtonState = CR_Embedding.ButtonState.SelectedHotTrack;
				else
					_ButtonState = CR_Embedding.ButtonState.Selected;
			}
			else
			{
				if (HotTracking)
					_ButtonState = CR_Embedding.ButtonState.NotSelectedHotTrack;
				else
					_ButtonState = CR_Embedding.ButtonState.NotSelected;
			}
		}
		#endregion

		#region Properties

		public bool Checked
		{
			get { return _Checked; }
			set
			{
				if (_Checked == value) return;
				SetChecked(value);
				Invalidate();
			}
		}
		public int Index
		{
			get { return _Index; }
			set
			{
				if (_Index == value) return;
				_Index = value;
				Invalidate();
			}
		}
		public ButtonState ButtonState
		{
			get { return _ButtonState; }
			set
			{
				if (_ButtonState == value) return;
				_ButtonState = value;
			}
		}

		#endregion
	}
	public class EmbeddingPictureCollection : CollectionBase
	{
		public int Add(EmbeddingPicture embeddingPicture) { return List.Add(embeddingPicture); }
		public int IndexOf(EmbeddingPicture embeddingPicture)
		{
			// Compares references, so only the very same control instance matches.
			for (int index = 0; index < List.Count; index++)
				if (this[index] == embeddingPicture)
					return index;
			return -1;
		}
		public void Insert(int index, EmbeddingPicture embeddingPicture) { List.Insert(index, embeddingPicture); }
		public void Remove(EmbeddingPicture embeddingPicture) { List.Remove(embeddingPicture); }
		#region Find
		public EmbeddingPicture Find(EmbeddingPicture embeddingPicture)
		{
			foreach (EmbeddingPicture embeddingPictureInList in this)
			{
				if (embeddingPictureInList == embeddingPicture)
					return embeddingPictureInList;
			}
			return null;
		}
		/// <summary>
		/// Works because Find returns the matching instance itself, or null when there is none.
		/// </summary>
		public bool Contains(EmbeddingPicture embeddingPicture) { return Find(embeddingPicture) != null; }
		#endregion Find
		#region Indexer
		public EmbeddingPicture this[int index]
		{
			get { return (EmbeddingPicture)List[index]; }
			set { List[index] = value; }
		}
		#endregion Indexer
	}
}
