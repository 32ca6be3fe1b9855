/*
 * Implements an image button drawn into its own PictureBox, which the constructor puts at the
 * front of the parent and wires to the mouse events. After the setters have run, Initialize loads
 * the bitmaps, font and position from SkinManager. The mouse handlers only change the pushed state
 * and set _isChanged. Draw repaints when that flag is set and marks _isUpdated, and Update then
 * shows the result. The click callback fires on release only if the pointer stayed near where it
 * was pressed.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.Drawing;

using Helpers;

namespace Controls
{
	public class Button : IControl, IDisposable
	{
		PictureBox _canvasForDraw;

		Rectangle _location;

		bool _isPushed;
		/// <summary>
		/// _isChanged tells Draw that the bitmap must be repainted, and _isUpdated tells Update
		/// that a repaint is waiting to be shown.
		/// </summary>
		bool _isChanged;
		bool _isUpdated;

		bool _isDisposible;

		int _x;
		int _y;

		string _name;
		string _text;
		Font _Font;
		Brush _Brush;

		ActionDelegate _onClick = null;

		PictureType _btnType;
		PictureType _btnDownType;
		PictureType _backgroundType;

		Bitmap _btn;
		Bitmap _btnDown;
		Bitmap _background;
		private Control _parentControl;

		ControlsType _type;

		public bool IsDisposible
		{
			set { _isDisposible = value; }
		}

		public string Text
		{
			set
			{
				_text = value;
			}
		}

		public string Name
		{
			set
			{
				_name = value;
			}
		}

		public PictureType Image
		{
			set
			{
				_btnType = value;
			}
		}

		public PictureType ImageDown
		{
			set
			{
				_btnDownType = value;
			}
		}

		Point _backDislocation = new Point(0, 0);
		public Point BackgroundDislocation
		{
			set { _backDislocation = value; }
		}

		public PictureType Background
		{
			set
			{
				_backgroundType = value;
			}
		}

		public ActionDelegate onClick
		{
			set { _onClick = value; }
		}

		bool _visible = true;

		public Button(Control parent, ControlsType Type)
		{
			_isDisposible = true;
			_type = Type;
			_isPushed = false;
			_isUpdated = false;
			_isChanged = true;
			_parentControl = parent;
			_canvasForDraw = new PictureBox();

			_parentControl.Controls.Add(_canvasForDraw);
			// Index 0 is the front of the parent's z-order, so the button is drawn above its
			// sibling controls.
			_parentControl.Controls.SetChildIndex(_canvasForDraw, 0);

			_canvasForDraw.MouseDown += new MouseEventHandler(MouseDown);
			_canvasForDraw.MouseMove += new MouseEventHandler(MouseMove);
			_canvasForDraw.MouseUp += new MouseEventHandler(MouseUp);
		}

		public Rectangle Location
		{
			get
			{
				return _location;
			}
		}

		public void RedrawAll()
		{
			_isChanged = true;
			Draw();
		}

		public bool Draw()
		{
			if (_isChanged)
			{
				_isChanged = false;
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                // Drawing the background at minus the button's location shows only the part of the
                // full background that lies under the button, so the canvas blends with its
                // surroundings.
                g.DrawImage(_background, -Location.X + _backDislocation.X, -Location.Y + _backDislocation.Y);
				AlphaAPI.DrawImageTransparent(g, _isPushed ? _btnDown : _btn);
				if (!String.IsNullOrEmpty(_text) && _Font != null)
				{
					string text = l10n.GetString(_text);
					SizeF size = g.MeasureString(text, _Font);
					// Text is centred but never starts left of 2 pixels: a 60-pixel label on a
					// 100-pixel button starts at 20, and a 120-pixel label starts at 2 instead of
					// -10.
					float x = (Location.Width - size.Width) / 2f;
					if (x < 2)
					{
						x = 2;
					}
					g.DrawString(text, _Font, _Brush, x, (Location.Height - size.Height) / 2f);
				}
				g.Dispose();
				_isUpdated = true;
				return true;
			}
			return false;
		}

		public void Update()
		{
			if (_isUpdated)
			{
				_isUpdated = false;
				// Reassigning the same image makes the PictureBox repaint, and Update forces that
				// repaint now rather than waiting for the message loop.
				_canvasForDraw.Image = _canvasForDraw.Image;
				_canvasForDraw.Update();
			}
		}

		public void Show()
		{
			_canvasForDraw.Show();
		}

		public void Hide()
		{
			_canvasForDraw.Hide();
		}

		public Image GetImage()
		{
			return _canvasForDraw.Image;
		}

		public void Initialize()
		{
			// Must run after the picture setters and before Draw, which needs _background and the
			// canvas bitmap. Width and height come from the normal image, not from the skin
			// rectangle.
			_location = SkinManager.Parametrs[_type].Location;
			
			_background = SkinManager.GetPicture(_backgroundType);
			_Font = SkinManager.Parametrs[_type].Font;
			_Brush = SkinManager.Parametrs[_type].Brush;
			_btn = SkinManager.GetPicture(_btnType);
			_btnDown = SkinManager.GetPicture(_btnDownType);
			
			_location.Width = _btn.Width;
			_location.Height = _btn.Height;
			
			_canvasForDraw.Location = Location.Location;
			_canvasForDraw.Size = Location.Size;

            // A canvas bitmap whose size still matches is reused, so calling Initialize again does
            // not allocate a new one.
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != Location.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(_location.Width, _location.Height);
            }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		private void MouseDown(object sender, MouseEventArgs e)
		{
			_x = e.X;
			_y = e.Y;
			_isPushed = true;
			_isChanged = true;
		}

		private void MouseMove(object sender, MouseEventArgs e)
		{
			int x = e.X;
			int y = e.Y;
			double d = Math.Sqrt(Math.Pow(x - _x, 2) + Math.Pow(y - _y, 2));
			// Moving more than ScreenManager.Size(40) from the press point cancels the press. For
			// example, 30 right and 40 down is a distance of 50.
			if (d > ScreenManager.Size(40))
			{
				_isPushed = false;
				_isChanged = true;
			}
		}

		private void MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (_isPushed && _onClick != null)
				{
                    if (SettingManager.ViboEffect)
                    {
                        SystemManager.Vibrate();
                    }
                    Loger.WriteToLog("Btn click: " + _name);
					// The pushed flag is cleared before the callback, so any redraw that the
					// callback triggers shows the released image.
					_isPushed = false;
					_onClick(this);
				}
				_isPushed = false;
				_isChanged = true;
			}
			catch (Exception ex)
			{
                // Any exception from the click callback stops the slide animation, is logged, and
                // then ends the application.
                SlideController.StopAnimation();
                Loger.WriteToLog(ex);
				Application.Exit();
			}
		}

		public void OnTop()
		{
			_parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
		}

		public void Dispose()
		{
			// A button marked non-disposable ignores Dispose entirely. Otherwise Initialize must
			// have run, because the canvas image is disposed here.
			if (_isDisposible)
			{
				_btn = null;
				_btnDown = null;
				_background = null;
				_onClick = null;
                _canvasForDraw.Image.Dispose();
				_parentControl.Controls.Remove(_canvasForDraw);
				_canvasForDraw.Dispose();
			}
		}
	}
}
