/*
 * Draws a vertical list of skinned rows, one per string, with a marker on the selected row, and
 * selects the row under a tap. Initialize loads the skin pictures for the current width and list
 * and sets the height, so the location and List must be set before it. Setting List resets the
 * selection to none. A press cancelled by vertical movement does nothing; otherwise the release
 * picks a row from its offset and calls the change callback with the control itself.
 */
namespace Controls
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using System.Drawing;
	using Helpers;
	using Microsoft.WindowsMobile.Status;

	internal class ListSelect : IScrollComponent
	{
		Rectangle _location;
		Bitmap _back;
		Bitmap _on_img;
		Bitmap _left;
		Bitmap _right;
		int _old_y;
		int _index;

		int _heigh;
		int _name_dy;
		int _spaces = Helpers.ScreenManager.Size(8);

		ActionDelegate _onChange;

		bool _isPushed;

		List<String> _list;
		string _name;
		Font _NameFont;
		Brush _NameBrush;
		Brush _ShadowBrush;

		public string Name
		{
			set { _name = value; }
		}
		public int SelectIndex
		{
			get { return _index; }
			set
			{
				_index = value;
				// Indexes past the end are clamped to the last row.
				if (_index >= _list.Count)
					_index = _list.Count - 1;
			}
		}
		public ActionDelegate onChange
		{
			set { _onChange = value; }
		}

		public string SelectName
		{
			get
			{
				// -1 means nothing is selected.
				if (_index < 0) return "none";
				return _list[_index];
			}
		}
		public List<String> List
		{
			get { return _list; }
			set
			{
				_list = value;
				_index = -1;
			}
		}

		public ListSelect()
		{
			_isPushed = false;
			_location = new Rectangle();
		}

		public Rectangle location
		{
			set { _location = value; }
			get { return _location; }
		}

		public void MouseDown(int x, int y, int y_dislocation)
		{
			_old_y = y;
			_isPushed = true;
		}

		public void MouseMove(int x, int y, int y_dislocation)
		{
			// Only vertical movement beyond ScreenManager.Size(20) cancels the tap.
			if (Math.Abs(y - _old_y) > ScreenManager.Size(20))
				_isPushed = false;
		}

		public void MouseUp(int x, int y, int y_dislocation)
		{
			try
			{
				if (_isPushed)
				{
					if (Helpers.SettingManager.ViboEffect)
						SystemManager.Vibrate();

					// Row pitch is row height plus spacing; with 40-pixel rows and 8 spacing, a
					// tap 100 pixels below the top gives 100/48 = row 2, and a tap in the gap
					// under a row still picks that row.
					SelectIndex = (int)(y - _location.Y - y_dislocation) / (_heigh + _spaces);
					Loger.WriteToLog("List select: " + _name + " = " + SelectName);
					if (_onChange != null)
						_onChange(this);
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

		public void RedrawAll(PaintEventArgs e, int y_dislocation)
		{
			Draw(e, y_dislocation);
		}
		public void Draw(PaintEventArgs e, int y_dislocation)
		{
			Graphics g = e.Graphics;
			for (int i = 0; i < _list.Count; i++)
			{
				g.DrawImage(_back, _location.X + _left.Width, _location.Y + y_dislocation + (_heigh + _spaces) * i);
				if (Helpers.SettingManager.TextShadow)
					g.DrawString(l10n.GetString(_list[i]), _NameFont, _ShadowBrush,
						_location.X + _left.Width + ScreenManager.Size(2), _name_dy + ScreenManager.Size(2) + _location.Y + y_dislocation + (_heigh + _spaces) * i);

				g.DrawString(l10n.GetString(_list[i]), _NameFont, _NameBrush,
					_location.X + _left.Width, _name_dy + _location.Y + y_dislocation + (_heigh + _spaces) * i);

				AlphaAPI.DrawImageTransparent(g, _left, new Point(0, _location.Y + y_dislocation + (_heigh + _spaces) * i));
				AlphaAPI.DrawImageTransparent(g, _right, new Point(_location.Width - _right.Width, _location.Y + y_dislocation + (_heigh + _spaces) * i));
			}
			if (_index > -1)
			{
				// The marker sits just left of the right cap and is centred vertically in the
				// selected row.
				AlphaAPI.DrawImageTransparent(g, _on_img, new Point(_location.Width - _right.Width - _on_img.Width, _location.Y + y_dislocation + (_heigh + _spaces) * _index + (_heigh - _on_img.Height) / 2));
			}
		}
		public bool Calculate()
		{
			// Nothing animates here, so it never reports a change.
			return false;
		}

		public void Initialize()
		{
			_NameFont = SkinManager.Parametrs[ControlsType.Names].Font;
			_NameBrush = SkinManager.Parametrs[ControlsType.Names].Brush;
			_ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;

			_left = SkinManager.GetPicture(PictureType.ListButtonLeft);
			_right = SkinManager.GetPicture(PictureType.ListButtonRight);
			// The centre piece is sized to fill the width left between the two caps.
			_back = SkinManager.GetPicture(PictureType.ListButtonCenter, _location.Width - _left.Width - _right.Width);
			// Height covers every row and the gaps between them: 3 rows of 40 with 8 spacing give
			// 3*48-8 = 136.
			_location.Height = (_back.Height + _spaces) * _list.Count - _spaces;

			_heigh = _back.Height;
			_on_img = SkinManager.GetPicture(PictureType.ListSelectOn);

			Graphics g = Graphics.FromImage(_back);
			SizeF sizeString = g.MeasureString("Test", _NameFont);
			g.Dispose();
			// Centres text vertically in a row, measured once from a sample string since every row
			// uses the same font.
			_name_dy = (_back.Height - (int)(sizeString.Height)) / 2;
		}
	}
}
