/*
 * Draws the skinned header strip: a slice of the skin background, the head image, a centred
 * localized title (or a frames-per-second figure) and a clock, all onto one off-screen bitmap
 * shown by a PictureBox on the parent control. Initialize must run first, because it loads fonts,
 * brushes and pictures and creates the bitmap that Draw paints into. Draw repaints only when
 * something changed and sets a flag. Update then pushes the finished bitmap to the screen and
 * clears that flag. Name, RedrawAll, a new minute and a completed fps window all force a repaint.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Helpers;
using Catalog;

namespace Controls
{
    class Header : IControl, IDisposable
    {
        #region Переменные
        /// <summary>
        /// Screen rectangle of the header. Its size is the head image's size, and it sits at the
        /// bottom when DownHeader is set.
        /// </summary>
        Rectangle _location;
        Rectangle _clockLocation;
        String _name;

        Bitmap _background;
        Bitmap _head;

        /// <summary>
        /// Set when the next Draw must repaint, and cleared once it has.
        /// </summary>
        private Boolean _isChanged = false;
        /// <summary>
        /// Set by a Draw that painted, so the following Update knows there is new content to show.
        /// </summary>
        private Boolean _isUpdated = false;
        private bool _fps = false;
        /// <summary>
        /// Tick count at the start of the current fps window, and the number of Draw calls counted
        /// in it.
        /// </summary>
        private uint _fpsTime = 0;
        private uint _fpsCount = 0;

        private PictureBox _canvasForDraw;
        private Control _parentControl;

        private Boolean _visible = true;

        /// <summary>
        /// Hour and minute last drawn, compared with the current time to spot a new minute.
        /// </summary>
        private int _hour, _minute;
        private int _nameDy;

        Font _HeadFont, _ClockFont;
        Brush _HeadBrush, _ClockBrush, _ShadowBrush;
        #endregion

        #region Конструктор

        public Header(Control ParentControl)
        {
            _parentControl = ParentControl;
            _canvasForDraw = new PictureBox();
            _parentControl.Controls.Add(_canvasForDraw);

            // Moves the header's PictureBox to the top of the parent's child order so it sits
            // above the other controls.
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }
        #endregion

        public String Name
        {
            get { return _name; }
            set 
            {
                // Marks the header dirty so the next Draw shows the new title.
                _isChanged = true;
                _name = value; 
            }
        }

        public Boolean Fps
        {
            get{ return _fps; }
            set
            {
                // Starts a fresh counting window whenever fps display is switched on or off.
                _fpsCount = 0;
                _fpsTime = SystemManager.GetTickCount();
                _fps = value;
            }
        }

        public Boolean Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public Rectangle Location
        {
            get { return _location; }
        }

        public void MouseDown(object sender, MouseEventArgs e)
        {
            return;
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
            return;
        }

        public void MouseUp(object sender, MouseEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Refreshes the stored time and forces a full repaint whatever has changed.
        /// </summary>
        public void RedrawAll()
        {
            _hour = DateTime.Now.Hour;
            _minute = DateTime.Now.Minute;
            _isChanged = true;
            Draw();
        }
        
        public Boolean Draw() 
        {
            if (!_isChanged)
            {
                // Without this check the clock would only refresh when something else changed.
                _isChanged = (_hour != DateTime.Now.Hour || _minute != DateTime.Now.Minute);
            }
           
            uint fpsMs = 0;
            double fps = 0;

            if (_fps)
            {
                fpsMs = SystemManager.GetTickCount() - _fpsTime;
                _fpsCount++;
                // Once more than a second has passed, the rate is computed with whole-number
                // division. For example, 45 draws in 1500 ms gives 45000 / 1500 = 30. The window
                // then restarts.
                if (fpsMs > 1000)
                {
                    fps = (_fpsCount * 1000) / fpsMs;
                    _isChanged = true;
                    _fpsCount = 0;
                    _fpsTime = SystemManager.GetTickCount();
                }
            }

            if (_isChanged)
            {
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                // Offsetting by minus the header position copies exactly the part of the
                // background that lies under the header. With a bottom header at Y 560, the
                // background's rows from 560 down are drawn.
                g.DrawImage(_background, -_location.X, -_location.Y);

                AlphaAPI.DrawImageTransparent(g, _head);
                
                
                // The text is centred horizontally. With a 480-pixel header and 120-pixel text it
                // starts at x = (480 - 120) / 2 = 180.
                SizeF s = g.MeasureString(_fps ? fps.ToString() : l10n.GetString(_name), _HeadFont);
                if (_fps)
                    g.DrawString(fps.ToString(), _HeadFont, _HeadBrush, (_location.Width - (int)s.Width) / 2, _nameDy);
                else
                {
                    // The shadow is drawn first, shifted right and down by ScreenManager.Size(2),
                    // so the title drawn afterwards covers it.
                    if (SettingManager.HeaderShadow)
                        g.DrawString(l10n.GetString(_name), _HeadFont, _ShadowBrush,
                                  (_location.Width - (int)s.Width) / 2 + ScreenManager.Size(2), _nameDy + ScreenManager.Size(2));
                    g.DrawString(l10n.GetString(_name), _HeadFont, _HeadBrush,
                                (_location.Width - (int)s.Width) / 2, _nameDy);
                }
                
                _hour = DateTime.Now.Hour;
                _minute = DateTime.Now.Minute;
                // Pads to two digits, so 9:05 becomes "09 : 05".
                String Time = (_hour < 10 ? "0" : "") + _hour + " : " + (_minute < 10 ? "0" : "") + _minute;
                SizeF TimeSize = g.MeasureString(Time, _ClockFont);
                
                g.DrawString(Time, _ClockFont, _ClockBrush,
                     _clockLocation.X, _clockLocation.Y);
                g.Dispose();
                

                _isChanged = false;
                _isUpdated = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Has an effect only after a Draw that painted. Reassigning the same image and calling
        /// Update puts the pixels drawn since then on the screen.
        /// </summary>
        public void Update()
        {
            if (_isUpdated)
            {
                _isUpdated = false;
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

        /// <summary>
        /// Reads the header's fonts, brushes, title offset, clock position and pictures from the
        /// current skin, then sizes and places the canvas. It runs again whenever the skin or
        /// screen layout may have changed.
        /// </summary>
        public void Initialize()
        {
            _HeadFont = SkinManager.Parametrs[ControlsType.HeaderName].Font;
            _ClockFont = SkinManager.Parametrs[ControlsType.HeaderClock].Font;
            _HeadBrush = SkinManager.Parametrs[ControlsType.HeaderName].Brush;
            _ClockBrush = SkinManager.Parametrs[ControlsType.HeaderClock].Brush;
            _ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;
            
            _nameDy = SkinManager.Parametrs[ControlsType.HeaderName].Location.Y;

            _background = SkinManager.GetPicture(PictureType.Background);
            _head = SkinManager.GetPicture(PictureType.Head);
            _clockLocation = SkinManager.Parametrs[ControlsType.HeaderClock].Location;



            // For a bottom header the top edge is the screen height minus the head height. A
            // 640-pixel screen with an 80-pixel head gives Y = 560.
            if (SettingManager.DownHeader)
                _location = new Rectangle(0, ScreenManager.ScreenHeight - _head.Height, 0, 0);
            else
                _location = new Rectangle(0, 0, 0, 0);

            _location.Width = _head.Width;
            _location.Height = _head.Height;

            _canvasForDraw.Location = _location.Location;
            _canvasForDraw.Height = _location.Height;
            _canvasForDraw.Width = _location.Width;

            // The existing bitmap is kept when it already matches the head size. Otherwise it is
            // disposed and replaced with a copy of the head image.
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _head.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(_head);
            }

            GC.Collect();
        }

        /// <summary>
        /// The background bitmap is only dropped here, not disposed. The canvas bitmap and the
        /// PictureBox are disposed, and the PictureBox is removed from the parent.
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
