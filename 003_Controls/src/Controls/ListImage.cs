/*
 * Draws one preview image as a component inside a scrolling view, or, until an image arrives, a
 * square placeholder with the selected content's name and an animated wait icon. The location
 * setter derives the image width and the horizontal offset, and Initialize loads the skin font and
 * wait frames and sets the first height. Calculate advances the wait animation on a timer and
 * keeps the height matched to the image, and Draw paints at the current scroll offset. Initialize
 * needs the location set first, because the wait icon offset comes from the image width.
 */
namespace Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;
	using Helpers;

	internal class ListImage : IScrollComponent
	{
		List<Bitmap> _waitList;
		Rectangle _location;


		Image _img = null;
		string _name;
		Font _NameFont;
		Brush _NameBrush;
		bool _IsWait = true;

		int _wait_x;
		int _img_width;
		int _x_pos;

		public ListImage()
		{
			_name = "";
			_location = new Rectangle();
		}

		int waitPos;
		/// <summary>
		/// Cycles through eight wait frames, 0 to 7, wrapping back to 0.
		/// </summary>
		void IncWaitPos()
		{
			waitPos++;
			if (waitPos > 7) waitPos = 0;
		}
		public Image PreviewImage
		{
			get { return _img; }
			set { _img = value; }
		}
		public bool IsWait
		{
			// An assigned image ends the wait state whatever flag was set.
			get { return _img == null && _IsWait; }
			set { _IsWait = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public int ImageWidth
		{
			get { return _img_width; }
			set
			{
				_img_width = value;
				// Recentres the image box, which is 4 pixels wider than the image because of its
				// two-pixel border.
				_x_pos = (_location.Width - _img_width - 4) / 2;
			}
		}

		Rectangle CropRectangle = new Rectangle();
		void DrawName(Graphics g, string name, int x_pos, int y_pos, int maxLenght)
		{
			CropRectangle.X = x_pos;
			CropRectangle.Y = y_pos;
			CropRectangle.Height = maxLenght;
			CropRectangle.Width = maxLenght;
			if (!String.IsNullOrEmpty(name))
			{
				g.DrawString(name, _NameFont, _NameBrush, CropRectangle);
			}
		}

		public Rectangle location
		{
			set
			{
				_location = value;
				// The image is narrower than the control by ScreenManager.Size(80) and centred;
				// for a width of 480 and a scaled margin of 80 it is 400 wide at an offset of
				// (480-400-4)/2 = 38.
				_img_width = _location.Width - Helpers.ScreenManager.Size(80);
				_x_pos = (_location.Width - _img_width - 4) / 2;
			}
			get { return _location; }
		}

		public void MouseDown(int x, int y, int y_dislocation)
		{

		}

		public void MouseMove(int x, int y, int y_dislocation)
		{

		}

		public void MouseUp(int x, int y, int y_dislocation)
		{

		}

		static Pen BlackPen = new Pen(Color.Black);
		static Pen GrayPen = new Pen(Color.Gray);
		static Pen NamePen = new Pen(Color.Gray);
		public void Draw(PaintEventArgs e, int y_dislocation)
		{
			Graphics g = e.Graphics;

			int y_pos = _location.Y;
			int x_pos = _location.X + _x_pos;

			// The placeholder frame is square, image width by image width, since no image height
			// is known yet.
			if (IsWait || _img == null)
			{
				DrawName(g, Helpers.SettingManager.SelectedContent.Name,
					x_pos + 8, y_pos + y_dislocation + 8, _img_width - 14);

				g.DrawRectangle(BlackPen, x_pos, y_pos + y_dislocation, _img_width + 3, _img_width + 3);
				g.DrawRectangle(GrayPen, x_pos + 1, y_pos + 1 + y_dislocation, _img_width + 1, _img_width + 1);
			}
			if (IsWait)
			{
				// The same offset serves for x and y because the placeholder is square.
				AlphaAPI.DrawImageTransparent(g, _waitList[waitPos], new Point(x_pos + 2 + _wait_x, y_pos + 2 + _wait_x + y_dislocation));
			}
			if (_img != null)
			{
				if (_img_width == _img.Width)
				{
					int height = _img.Height;
					g.DrawRectangle(BlackPen, x_pos, y_pos + y_dislocation, _img_width + 3, height + 3);
					g.DrawRectangle(GrayPen, x_pos + 1, y_pos + 1 + y_dislocation, _img_width + 1, height + 1);
					g.DrawImage(_img, x_pos + 2, y_pos + 2 + y_dislocation);
				}
				else
				{
					// Scales the image to the box width and keeps its aspect ratio, so a 200x150
					// image in a 400 box is drawn 300 high.
					int height = _img_width * _img.Height / _img.Width;
					g.DrawRectangle(BlackPen, x_pos, y_pos + y_dislocation, _img_width + 3, height + 3);
					g.DrawRectangle(GrayPen, x_pos + 1, y_pos + 1 + y_dislocation, _img_width + 1, height + 1);
					g.DrawImage(_img, new Rectangle(x_pos + 2, y_pos + 2 + y_dislocation, _img_width, height), new Rectangle(0, 0, _img.Width, _img.Height), GraphicsUnit.Pixel);
				}
			}
		}
		public void RedrawAll(PaintEventArgs e, int y_dislocation)
		{
			Draw(e, y_dislocation);
		}

		uint time;
		public bool Calculate()
		{
			bool isChange = false;
			// The first call only starts the timer; after that a frame advances when more than 100
			// ms have passed, and the unsigned subtraction stays correct when the tick count
			// wraps.
			if (time == 0) 
				time = SystemManager.GetTickCount();
			else
			{
				uint new_time = SystemManager.GetTickCount();
				if (new_time - time > 100)
				{
					IncWaitPos();
					isChange = true;
					time = new_time;
				}
			}
			// Height is the image or placeholder height plus 4 for the border; a changed height is
			// reported as a change even if no frame advanced.
			int h = 4;
			if (_img == null)
			{
				h += _img_width;
			}
			else
			{
				if (_img.Width != _img_width)
				{
					h += _img_width * _img.Height / _img.Width;
				}
				else
				{
					h += _img.Height;
				}
			}
			if (_location.Height != h)
			{
				_location.Height = h;
				return true;
			}
			return isChange;
		}

		public void Initialize()
		{
			_NameFont = Helpers.SkinManager.Parametrs[ControlsType.Names].Font;
			_NameBrush = Helpers.SkinManager.Parametrs[ControlsType.Names].Brush;
			_waitList = Helpers.SkinManager.GetWatingList();
			NamePen = new Pen(Helpers.SkinManager.Parametrs[ControlsType.Names].Color, ScreenManager.Size(4));
			// Centres the wait icon inside the square placeholder.
			_wait_x = (_img_width - _waitList[0].Width + 4) / 2;

			int h = 4;
			if (_img == null)
			{
				h += _img_width;
			}
			else
			{
				if (_img.Width != _img_width)
				{
					h += _img_width * _img.Height / _img.Width;
				}
				else
				{
					h += _img.Height;
				}
			}
			_location.Height = h;
		}
	}
}
