/*
 * Shows a titled two-column grid of preview thumbnails that can be filled from another thread and
 * tapped to run a callback with the item's tag. Add queues items under a lock and only Calculate
 * moves them into the drawn list. Each PreviewItem likewise holds a new image until its own
 * Calculate promotes it, so drawing sees changes only at Calculate time. Calculate, Draw and
 * MouseUp walk the items with the same layout: items alternate left and right, and each row is as
 * tall as its taller item plus the spacing. While waiting, the title slides back and forth, and
 * items without an image show an animated wait icon.
 */
namespace Controls
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using System.Drawing;
	using Helpers;

	/// <summary>
	/// One grid entry: a name, a tag handed to the click callback, and a preview image set through
	/// a staging field.
	/// </summary>
	public class PreviewItem
	{
		private bool _isChange;
		private bool _IsWait = true;

		public int waitPos;
		public void IncWaitPos()
		{
			if (IsWait)
			{
				_isChange = true;
				waitPos++;
				if (waitPos > 7) waitPos = 0;
			}
		}

		/// <summary>
		/// Read-and-clear flag: it returns true once after any number of changes, then false until
		/// the next change.
		/// </summary>
		public bool IsChange
		{
			get
			{
				if (_isChange)
				{
					_isChange = false;
					return true;
				}
				return false;
			}
		}
		public bool IsWait
		{
			// Waiting ends as soon as an image has been promoted, regardless of the flag.
			get { return _PrevImg == null && _IsWait; }
			set
			{
				_isChange = true;
				_IsWait = value;
			}
		}


		Image _TempImg;
		Image _PrevImg;
		public Image PrevImg
		{
			get { return _PrevImg; }
			// The setter only stages the image; PrevImg keeps returning the old one until
			// Calculate runs.
			set { _TempImg = value; }
		}

		public void Calculate()
		{
			// A null staged value is ignored, so setting null cannot remove an image already
			// shown.
			if (_TempImg != null)
			{
				_isChange = true;
				_PrevImg = _TempImg;
				_TempImg = null;
			}
		}

		string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		object _Tag;
		public object Tag
		{
			get { return _Tag; }
			set { _Tag = value; }
		}
	}
	public class ListPreview : IScrollComponent
	{
		List<PreviewItem> _itemsTmp = new List<PreviewItem>();
		List<PreviewItem> _items = new List<PreviewItem>();
		public List<PreviewItem> Items
		{
			get
			{
				while (_itemsTmp.Count > 0) System.Threading.Thread.Sleep(10);
				return _items;
			}

		}

		Rectangle _location;
		Bitmap _back = new Bitmap(1, 1);
		int _wait_x;
		int _wait_y;
		int _old_y;
		int _old_x;
		int _name_heigh;
		int _name_width;

		/// <summary>
		/// Gap between cells and rows, and also added under the title.
		/// </summary>
		int _spaces = 8;
		/// <summary>
		/// Height given to an item that has no image yet; the wait icon is centred in a box of this
		/// height.
		/// </summary>
		int _defailtHeigh = ScreenManager.Size(200);
		ActionDelegate _onClick;
		bool _isPushed;
		bool _ClearList;
		bool _isWait = true;

		string _name;
		string _value;
		Font _NameFont;
		Brush _NameBrush;
		Brush _ShadowBrush;

		List<Bitmap> _waitList;
		/// <summary>
		/// Title position in 64ths of the free width: 0 is left, 32 centred, 64 right.
		/// </summary>
		byte _NamePos;

		int _img_width = ScreenManager.Size(200);
		public int ImgWidth
		{
			get { return _img_width; }
		}

		uint time;
		/// <summary>
		/// Direction of the title slide, +1 or -1.
		/// </summary>
		int mul = 1;
		public ListPreview()
		{
			_name = "";
			_value = "";
			_isPushed = false;
			_location = new Rectangle();
		}

		public bool IsWait
		{
			get { return _isWait; }
			set { _isWait = value; }
		}
		public void ClearList()
		{
			// Only sets a flag; Calculate empties the list before merging pending items, so items
			// added after this call survive.
			_ClearList = true;
		}
		public void Add(PreviewItem newItem)
		{
			lock (_itemsTmp)
			{
				_itemsTmp.Add(newItem);
			}
		}
		public ActionDelegate onClick
		{
			set { _onClick = value; }
		}
		public string Name
		{
			get { return _name; }
			set
			{

				_name = value;
				// Before Initialize the font is null, so the width is measured in Initialize
				// instead.
				if (_NameFont != null)
				{
					Graphics g = Graphics.FromImage(_back);
					SizeF sizeString = g.MeasureString(l10n.GetString(_name), _NameFont);
					g.Dispose();
					_name_width = (int)(sizeString.Width);
				}
			}

		}
		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
			}
		}
		public Rectangle location
		{
			set
			{
				_location = value;
				// Fits two columns plus borders and spacing; a width of 400 gives (400-8-8)/2 =
				// 192. The width only ever shrinks and does not grow back for a wider location.
				if ((_location.Width - 8 - _spaces) / 2 < _img_width)
					_img_width = (_location.Width - 8 - _spaces) / 2;
			}
			get { return _location; }
		}

		public void MouseDown(int x, int y, int y_dislocation)
		{
			_old_y = y;
			_old_x = x;
			_isPushed = true;
		}

		public void MouseMove(int x, int y, int y_dislocation)
		{
			// A move of more than ScreenManager.Size(20) on either axis turns the press into a
			// drag, so no click fires on release.
			if (Math.Abs(y - _old_y) > ScreenManager.Size(20) ||
				Math.Abs(x - _old_x) > ScreenManager.Size(20))
				_isPushed = false;
		}

		public void MouseUp(int x, int y, int y_dislocation)
		{
			try
			{
				PreviewItem item = null;

				if (_isPushed && _onClick != null)
				{
					// Uses the x of the press with the y of the release.
					Point lastDown = new Point(_old_x, y);
					// Same walk as Draw: the first row starts under the title, cells alternate
					// left and right, and the row advances by its taller cell after each right
					// cell.
					int name_dx = _name_heigh + _spaces + location.Y;
					bool x_flag = false;
					int maxHeigh = 0;
					Rectangle currentRect = new Rectangle();
					// Cell width includes the 4-pixel border.
					currentRect.Width = _img_width + 4;
					foreach (PreviewItem iter in _items)
					{
						currentRect.Y = name_dx + y_dislocation;
						if (!x_flag)
							currentRect.X = _location.X;
						else
							currentRect.X = _location.X + _location.Width - _img_width - 4;

						if (iter.IsWait || iter.PrevImg == null)
						{
							if (_defailtHeigh + _spaces > maxHeigh)
								maxHeigh = _defailtHeigh + _spaces;
							currentRect.Height = _defailtHeigh + 4;
						}
						else
						{
							if (iter.PrevImg.Width != _img_width)
							{
								int h = _img_width * iter.PrevImg.Height / iter.PrevImg.Width;
								if (h + _spaces > maxHeigh)
									maxHeigh = h + _spaces;
								currentRect.Height = h + 4;
							}
							else
							{
								if (iter.PrevImg.Height + _spaces > maxHeigh)
									maxHeigh = iter.PrevImg.Height + _spaces;
								currentRect.Height = iter.PrevImg.Height + 4;
							}
						}
						if (currentRect.Contains(lastDown))
						{
							item = iter;
							break;
						}
						if (x_flag && maxHeigh > 0)
						{
							name_dx += maxHeigh;
							maxHeigh = 0;
						}
						x_flag = !x_flag;
					}

					if (item != null)
					{
						Loger.WriteToLog("List prevew click: " + Name);
						if (SettingManager.ViboEffect)
							SystemManager.Vibrate();
						_onClick(item.Tag);
					}
				}
				_isPushed = false;
			}
			catch (Exception exc)
			{
				SlideController.StopAnimation();
				Loger.WriteToLog(exc);
				Application.Exit();
			}
		}

		static Pen BlackPen = new Pen(Color.Black);
		static Pen GrayPen = new Pen(Color.Gray);
		static Pen NamePen = new Pen(Color.Gray);
		Rectangle CropRectangle = new Rectangle();

		void DrawName(Graphics g, string name, int x_pos, int y_pos, int maxLenght)
		{
			CropRectangle.X = x_pos;
			CropRectangle.Y = y_pos;
			CropRectangle.Height = _defailtHeigh;
			CropRectangle.Width = maxLenght;
			if (!String.IsNullOrEmpty(name))
			{
				g.DrawString(name, _NameFont, _NameBrush, CropRectangle);
			}
		}

		public void Draw(PaintEventArgs e, int y_dislocation)
		{
			Graphics g = e.Graphics;
			// A width of 400, a title 80 wide and a position of 32 give 320*32/64 = 160, which
			// centres the title.
			int name_dx = (_location.Width - _name_width) * _NamePos / 64;
			if (Helpers.SettingManager.TextShadow)
				g.DrawString(l10n.GetString(_name), _NameFont, _ShadowBrush,
					_location.X + name_dx + ScreenManager.Size(2), _location.Y + y_dislocation + ScreenManager.Size(2));
			g.DrawString(l10n.GetString(_name), _NameFont, _NameBrush, _location.X + name_dx, _location.Y + y_dislocation);

			// Lines run on each side of the title at half its band height, leaving a gap of
			// ScreenManager.Size(4).
			g.DrawLine(NamePen, _location.X, _location.Y + y_dislocation + _name_heigh / 2,
				_location.X + name_dx - ScreenManager.Size(4), _location.Y + y_dislocation + _name_heigh / 2);
			g.DrawLine(NamePen, _location.X + name_dx + _name_width + ScreenManager.Size(4), _location.Y + y_dislocation + _name_heigh / 2,
				_location.X + _location.Width , _location.Y + y_dislocation + _name_heigh / 2);

			int name_dx2 = _name_heigh + _spaces + _location.Y;
			bool x_flag = false;
			int maxHeigh = 0;
			int x_pos = _location.X;
			foreach (PreviewItem iter in _items)
			{
				// Stops at the first row whose top falls below the clip height; later items lie
				// lower still.
				if (name_dx2 + y_dislocation > e.ClipRectangle.Height)
					break;

				if (!x_flag)
					x_pos = _location.X;
				else
					x_pos = _location.X + _location.Width - _img_width - 4;
				// Skips placeholders whose box lies wholly above the visible area after scrolling.
				if (name_dx2 + y_dislocation + _defailtHeigh + 3 >= 0)
				{
					if (iter.IsWait || iter.PrevImg == null)
					{
						DrawName(g, iter.Name,
							x_pos + 6, name_dx2 + y_dislocation + 6, _img_width - 12);

						g.DrawRectangle(BlackPen, x_pos, name_dx2 + y_dislocation, _img_width + 3, _defailtHeigh + 3);
						g.DrawRectangle(GrayPen, x_pos + 1, name_dx2 + 1 + y_dislocation, _img_width + 1, _defailtHeigh + 1);
					}

					if (iter.IsWait)
					{
						AlphaAPI.DrawImageTransparent(g, _waitList[iter.waitPos], new Point(x_pos + 2 + _wait_x, name_dx2 + 2 + _wait_y + y_dislocation));
					}
				}
				if (iter.PrevImg != null)
				{
					if (_img_width == iter.PrevImg.Width)
					{
						int height = iter.PrevImg.Height;
						if (height + _spaces > maxHeigh)
							maxHeigh = height + _spaces;
						if (name_dx2 + y_dislocation + height + 3 >= 0)
						{
							g.DrawRectangle(BlackPen, x_pos, name_dx2 + y_dislocation, _img_width + 3, height + 3);
							g.DrawRectangle(GrayPen, x_pos + 1, name_dx2 + 1 + y_dislocation, _img_width + 1, height + 1);
							g.DrawImage(iter.PrevImg, x_pos + 2, name_dx2 + 2 + y_dislocation);
						}
					}
					else
					{
						// Scales to the column width and keeps the aspect ratio: a 400x300 image
						// in a 192 column is 144 high, so its row with 8 spacing takes 152.
						int height = _img_width * iter.PrevImg.Height / iter.PrevImg.Width;
						if (height + _spaces > maxHeigh)
							maxHeigh = height + _spaces;
						if (name_dx2 + y_dislocation + height + 3 >= 0)
						{
							g.DrawRectangle(BlackPen, x_pos, name_dx2 + y_dislocation, _img_width + 3, height + 3);
							g.DrawRectangle(GrayPen, x_pos + 1, name_dx2 + 1 + y_dislocation, _img_width + 1, height + 1);
							g.DrawImage(iter.PrevImg, new Rectangle(x_pos + 2, name_dx2 + 2 + y_dislocation, _img_width, height), new Rectangle(0, 0, iter.PrevImg.Width, iter.PrevImg.Height), GraphicsUnit.Pixel);
						}
					}
				}
				else
				{
					// An item without an image still reserves the default height in its row.
					if (_defailtHeigh + _spaces > maxHeigh)
						maxHeigh = _defailtHeigh + _spaces;
				}
				if (x_flag && maxHeigh > 0)
				{
					name_dx2 += maxHeigh;
					maxHeigh = 0;
				}
				x_flag = !x_flag;
			}
		}

		public void RedrawAll(PaintEventArgs e, int y_dislocation)
		{
			Draw(e, y_dislocation);
		}

		public bool Calculate()
		{
			int h = _name_heigh + _spaces;
			bool x_flag = false;
			bool isChange = false;
			int maxHeigh = 0;
			// Clearing comes before merging so queued items land in the emptied list.
			if (_ClearList)
			{
				_items.Clear();
				_ClearList = false;
				isChange = true;
			}

			// This lock pairs with the one in Add, which may run on another thread.
			lock (_itemsTmp)
			{
				foreach (PreviewItem item in _itemsTmp)
				{
					_items.Add(item);
					isChange = true;
				}
				_itemsTmp.Clear();
			}

			bool doWaitChange = false;
			if (time == 0)
				time = SystemManager.GetTickCount();
			else
			{
				uint new_time = SystemManager.GetTickCount();
				// Animations step only after more than 100 ms; the first call only starts the
				// timer.
				if (new_time - time > 100)
				{
					doWaitChange = true;
					isChange = true;
					time = new_time;
				}
			}
			if (_isWait)
			{
				if (doWaitChange)
				{
					// The byte steps from 0 to 64 and back; reversing exactly at 0 and 64 keeps it
					// from wrapping.
					_NamePos += (byte)mul;
					if (_NamePos == 64 || _NamePos == 0) mul = -mul;
				}
			}
			else
			{
				// When not waiting, the title is centred.
				_NamePos = 32;
			}

			foreach (PreviewItem item in _items)
			{
				// Promotes staged images before measuring, so the height already uses the new
				// image.
				item.Calculate();
				isChange |= item.IsChange;

				if (item.IsWait)
				{
					if (doWaitChange)
						item.IncWaitPos();
				}
				if (item.PrevImg == null)
				{
					if (_defailtHeigh + _spaces > maxHeigh)
						maxHeigh = _defailtHeigh + _spaces;
				}
				else
				{
					if (item.PrevImg.Width != _img_width)
					{
						int heigh = _img_width * item.PrevImg.Height / item.PrevImg.Width;
						if (heigh + _spaces > maxHeigh)
							maxHeigh = heigh + _spaces;
					}
					else
					{
						if (item.PrevImg.Height + _spaces > maxHeigh)
							maxHeigh = item.PrevImg.Height + _spaces;
					}
				}
				if (x_flag && maxHeigh > 0)
				{
					h += maxHeigh;
					maxHeigh = 0;
				}
				x_flag = !x_flag;
			}
			// With an odd item count the last row is never closed in the loop, so its height is
			// added here.
			if (maxHeigh > 0)
			{
				h += maxHeigh;
			}
			// Any height change is reported as a change, even if nothing else changed.
			if (h != location.Height)
			{
				_location.Height = h;
				return true;
			}
			return isChange;
		}

		public void Initialize()
		{
			_NameFont = SkinManager.Parametrs[ControlsType.Names].Font;
			_NameBrush = SkinManager.Parametrs[ControlsType.Names].Brush;
			_ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;
			_transpColor = SkinManager.TransparentColor;
			_waitList = SkinManager.GetWatingList();
			NamePen = new Pen(SkinManager.Parametrs[ControlsType.Names].Color, ScreenManager.Size(4));

			// Centres the wait icon in a placeholder of column width by default height, using the
			// width current when Initialize runs.
			_wait_x = (_img_width - _waitList[0].Width) / 2;
			_wait_y = (_defailtHeigh - _waitList[0].Height) / 2;
			Graphics g = Graphics.FromImage(_back);
			SizeF sizeString = g.MeasureString(l10n.GetString(_name), _NameFont);
			g.Dispose();
			// Title band height is the text height plus spacing; the control starts as just this
			// band plus spacing, and Calculate adds the rows.
			_name_heigh = (int)(sizeString.Height) + _spaces;
			_name_width = (int)sizeString.Width;
			_location.Height = _name_heigh + _spaces;
		}

		Color _transpColor;
		internal void Add(Catalog.Model.Content newContent)
		{
			// The tag is the content itself, so a click hands the content to the callback.
			PreviewItem item = new PreviewItem();
			item.Tag = newContent;
			item.Name = newContent.Name;
			Add(item);
		}
	}
}
