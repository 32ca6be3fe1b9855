/*
 * Draws a centred text label into an off-screen bitmap held by a PictureBox, which the constructor
 * adds to the parent at the front. Initialize must run before Draw. It reads the font, brushes and
 * bounds from SkinManager.Parametrs for the control type, loads any images, and creates the
 * bitmap. Draw repaints only when the text changed or RedrawAll was called, and sets a flag that
 * makes the next Update push the bitmap to the screen. Mouse handlers are forwarded to the
 * PictureBox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Helpers;

namespace Controls
{
    class Label: IControl, IDisposable
    {
        Rectangle _location;
        string _text;

        PictureType _backgroundType = PictureType.Background;
        PictureType _imageType = PictureType.None;

        Image _background;
        Image _image;

        /// <summary>
        /// Screen position of the back control. The shared background image is drawn shifted by
        /// this point minus the label's own position, so the part under the label lines up with the
        /// rest of the screen.
        /// </summary>
        Point _backDislocation = new Point(0, 0);
        ControlsType _backControl;

        bool _visible = true;
        /// <summary>
        /// _isChanged means the bitmap must be redrawn. _isUpdated means it was redrawn but not yet
        /// shown. Draw clears the first and sets the second, and Update clears the second.
        /// </summary>
        bool _isChanged;  
        bool _isUpdated;

        Color _backColor = Color.White;

        PictureBox _canvasForDraw;
        Control _parentControl;
        ControlsType _type;

        Font _Font;
        Brush _Brush;
        Brush _ShadowBrush;

        public PictureType BackgroundImage
        {
            set { _backgroundType = value; }
        }

        public PictureType Image
        {
            set { _imageType = value; }
        }

        public Color BackgroundColor
        {
            set { _backColor = value; }
        }

        public ControlsType BackControl
        {
            set { _backControl = value; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                // Marks the label dirty on every assignment, even if the text is the same.
                _isChanged = true;
                _text = value;
            }
        }

        public Label(Control parent, ControlsType type)
        {
            _parentControl = parent;
            _type = type;

            _isChanged = true;
            _isUpdated = false;

            _canvasForDraw = new PictureBox();
            _parentControl.Controls.Add(_canvasForDraw);
            // Child index 0 puts the canvas at the front of the parent's z-order.
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        public MouseEventHandler MouseDown
        {
            // Each assignment adds another handler with +=. Nothing here removes one.
            set { _canvasForDraw.MouseDown += value; }
        }

        public MouseEventHandler MouseMove
        {
            set { _canvasForDraw.MouseMove += value; }
        }

        public MouseEventHandler MouseUp
        {
            set { _canvasForDraw.MouseUp += value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public Rectangle Location
        {
            get { return _location; }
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
                // Draws on the canvas bitmap, so Initialize must already have created it.
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);

                if (_backgroundType != PictureType.None)
                {
                    // For example, with the back control at (0,100) and the label at (20,130), the
                    // background is drawn at (-20,-30), so only the overlapping region shows.
                    g.DrawImage(_background,
                    _backDislocation.X - _location.X, _backDislocation.Y - _location.Y);
                }
                else
                {
                    g.Clear(_backColor);
                }

                if (_imageType != PictureType.None)
                {
                    g.DrawImage(_image, 0, 0);
                }

                SizeF img_size = g.MeasureString(_text, _Font);

                // Centring offsets. A 200-pixel-wide label with text 120 pixels wide gives xOff
                // (200-120)/2 = 40. Text wider than the label gives a negative offset and is
                // clipped on both sides.
                int _xOff = (_location.Width - (int)img_size.Width) / 2;
                int _yOff = (_location.Height - (int)img_size.Height) / 2;
                
                if (SettingManager.TextShadow)
                {
                    // The shadow is drawn first, shifted down and right by a scaled 2 pixels, so
                    // the main text drawn next covers most of it.
                    g.DrawString(_text, _Font, _ShadowBrush,
                        _xOff + ScreenManager.Size(2), _yOff + ScreenManager.Size(2));
                }

                g.DrawString(_text, _Font, _Brush, _xOff, _yOff);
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
                // Reassigning the same Image makes the PictureBox take it as new and invalidate.
                // Update then paints it at once instead of waiting for the message loop.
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
            _Font = SkinManager.Parametrs[_type].Font;
            _Brush = SkinManager.Parametrs[_type].Brush;
            _ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;

            _location = SkinManager.Parametrs[_type].Location;

            // BackControl must be set before Initialize for the background offset to be taken from
            // that control.
            if (_backControl != ControlsType.None)
            {
                _backDislocation = SkinManager.Parametrs[_backControl].Location.Location;
            }

            _canvasForDraw.Location = _location.Location;
            _canvasForDraw.Size = _location.Size;


            if (_imageType != PictureType.None)
            {
                _image = SkinManager.GetPicture(_imageType);
            }

            if (_backgroundType != PictureType.None)
            {
                _background = SkinManager.GetPicture(_backgroundType);
            }

            // The bitmap is recreated only when it is missing or its size differs, so calling
            // Initialize again at the same size keeps the existing bitmap. The old bitmap is
            // disposed before the new one replaces it.
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _location.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(_location.Width, _location.Height);
            }
        }

        /// <summary>
        /// Disposes the bitmap, then detaches and disposes the canvas. Draw or Update must not be
        /// called after this.
        /// </summary>
        public void Dispose()
        {
            _background = null;

            _canvasForDraw.Image.Dispose();
                
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }
    }
}
