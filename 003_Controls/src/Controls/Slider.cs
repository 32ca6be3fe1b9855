/*
 * Implements a drag-to-confirm slider: an arrow image is dragged along a track rectangle taken
 * from the skin, and reaching the right end calls the onSlide callback once per press. Releasing
 * starts inertia, which Draw advances each frame by pulling the arrow back toward zero at a
 * constant speed. Optional text beside the arrow pulses in grey level, and each change of level
 * forces a redraw. Initialize must run before drawing, to load the images, the positions and the
 * canvas bitmap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using Helpers;

namespace Controls
{
	class Slider : IControl, IDisposable
	{
		Bitmap _background;
		Bitmap _arrow;

		PictureBox _canvasForDraw;

		Rectangle _location;
		Rectangle _arrowPole;
		Point _textPoint;

		bool _isPushed;
		bool _isChanged;
		bool _isSliding;
		bool _isInertion;

		string _text;

		int _x;
		int _dislocation;
		int _startDislocation;
		int _x0;
		int _color;

		uint _current_time;
		uint _animationTime;

		double _damping;

		ActionDelegate _onSlide = null;

		private Control _parentControl;

		public Control ParentControl
		{
			get { return _parentControl; }
			set { _parentControl = value; }
		}

		public ActionDelegate onSlide
		{
			set
			{
				_onSlide = value;
			}
		}

		bool _visible = true;

		public Slider(Control parent)
		{
			_animationTime = SystemManager.GetTickCount();
			_parentControl = parent;
			// Speed of the return movement in pixels per 1000 ticks, scaled for the screen.
			_damping = ScreenManager.Size(800);

			_dislocation = 0;
			_isPushed = false;

			_location = new Rectangle();
			_canvasForDraw = new PictureBox();
			
			_parentControl.Controls.Add(_canvasForDraw);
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
			set
			{
				_location = value;
			}
		}

		int Dislocation
		{
			get
			{
				return _dislocation;
			}
			set
			{
				_dislocation = value;
				if (_dislocation < 0)
				{
					_dislocation = 0;
				}
				// The arrow is clamped to the track: a 200-pixel track with a 50-pixel arrow
				// allows 0 to 150. Reaching the right end fires onSlide only while _isSliding is
				// false, and MouseDown is the only place that clears it, so each press fires the
				// callback at most once.
				if (_dislocation > _arrowPole.Width - _arrow.Width)
				{
					_dislocation = _arrowPole.Width - _arrow.Width;
					if (!_isSliding && _onSlide != null)
					{
                        Loger.WriteToLog("OnSlide");
						_onSlide(this);
					}
					_isSliding = true;
				}
			}
		}

		public void MouseDown(object sender, MouseEventArgs e)
		{
			_x = e.X;
			_isSliding = false;
			// A press counts only on the arrow's current span: with track X 10, offset 0 and arrow
			// width 50, that is x from 10 to 60.
			if (_x >= _dislocation + _arrowPole.X && _x <= _dislocation + _arrowPole.X + _arrow.Width)
			{
                _isInertion = false;
				_startDislocation = _dislocation;
				_isPushed = true;
                Loger.WriteToLog("Start slide");
			}
		}

		public void MouseMove(object sender, MouseEventArgs e)
		{
			if (_isPushed)
			{
				_isChanged = true;
				Dislocation = _startDislocation + e.X - _x;
			}
		}

		public void MouseUp(object sender, MouseEventArgs e)
		{
			if (_isPushed)
			{
                Loger.WriteToLog("Stop slide");
			}
			_isPushed = false;
			_isChanged = true;
            _isInertion = true;
            // Inertia restarts from wherever the arrow is on release, even if no drag took place.
            _x0 = Dislocation;
            _current_time = SystemManager.GetTickCount();
        }

		public void RedrawAll()
		{
			_isChanged = true;
			Draw();
		}

		public bool Draw()
		{
            if (_isInertion)
            {
                CalculatePosition();
            }
			if (!String.IsNullOrEmpty(_text))
			{

				// The grey level is (elapsed / 4) % 256 minus 128, which gives -128 to 127, so
				// after taking the absolute value the level runs from 228 down to 100 and back
				// every 1024 ticks. Elapsed 0 gives 228, and elapsed 512 gives 100.
				int tmp = 100 + Math.Abs((int)(-128 + ((SystemManager.GetTickCount() - _animationTime) / 4) % 256));

				if (_color != tmp)
				{
					_color = tmp;
					_isChanged = true;
				}
			}
			if (_isChanged)
			{
				Graphics g = Graphics.FromImage(_canvasForDraw.Image);
				g.DrawImage(_background, 0, 0);
				if (!String.IsNullOrEmpty(_text))
				{
					Brush brush = new SolidBrush(Color.FromArgb(_color, _color, _color));
					g.DrawString(l10n.GetString(_text), SkinManager.Parametrs[ControlsType.Slider].Font, brush, _textPoint.X, _textPoint.Y);
					brush.Dispose();
				}
				AlphaAPI.DrawImageTransparent(g, _arrow, new Point(_dislocation + _arrowPole.X, _arrowPole.Y));
				g.Dispose();
				
				_isChanged = false;
				return true;
			}
			return false;
		}

        private void CalculatePosition()
        {
            _isChanged = true;
            double t = (SystemManager.GetTickCount() - _current_time) / 1000.0;
            // The position falls linearly from the release point. Released at 200 with a speed of
            // 800, it reaches 0 after 250 ticks, where the setter's clamp holds it and inertia
            // ends.
            Dislocation = (int)(_x0 - _damping * t);
            if (Dislocation == 0)
            {
                _isInertion = false;
            }
        }

		public void Update()
		{
			// Unlike Button.Update, this pushes the bitmap on every call, even when Draw drew
			// nothing.
			_canvasForDraw.Image = _canvasForDraw.Image;
			_canvasForDraw.Update();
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
			_isChanged = true;
			_isInertion = false;

			_background = SkinManager.GetPicture(PictureType.Slider);
			_arrow = SkinManager.GetPicture(PictureType.Arrow);

			_location = SkinManager.Parametrs[ControlsType.Slider].Location;

			_location.Width = _background.Width;
			_location.Height = _background.Height;
			_arrowPole = SkinManager.Parametrs[ControlsType.ArrowPole].Location;

			_canvasForDraw.Location = Location.Location;
			_canvasForDraw.Size = Location.Size;

			Bitmap map = new Bitmap(Location.Width, Location.Height);
			Graphics.FromImage(map).DrawImage(_background, 0, 0);
			_canvasForDraw.Image = map;
			SizeF size = Graphics.FromImage(map).MeasureString(l10n.GetString(_text), SkinManager.Parametrs[ControlsType.Slider].Font);
			// Text is centred horizontally in the space to the right of the arrow and vertically
			// on the arrow's height. It is measured here, so Text must be set before Initialize.
			_textPoint = new Point(_arrow.Width + (_location.Width - _arrow.Width - (int)size.Width) / 2, _arrowPole.Y + (_arrow.Height - (int)size.Height) / 2);
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public string Text
		{
			set
			{
				_text = value;
			}
		}

		public void Dispose()
		{
			_background = null;
			_arrow = null;
			_canvasForDraw.Image.Dispose();
			_parentControl.Controls.Remove(_canvasForDraw);
			_canvasForDraw.Dispose();
		}
	}
}
