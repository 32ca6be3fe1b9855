/*
 * A single row in a scrolling list: a localized name beside a checkbox image, painted straight
 * into the host's PaintEventArgs at a vertical scroll offset. Initialize loads the skin font,
 * brushes and button slices. It stretches the centre slice to fill the row between the left and
 * right slices and fixes the row height to that slice's height. A press toggles Checked on release
 * only if the pointer has not moved too far vertically in between. The toggle then calls the
 * onChange delegate.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Helpers;

namespace Controls
{
    class ListCheckBox : IScrollComponent
    {
        Rectangle _location;
        Bitmap _back;

        Bitmap _on_img;
        Bitmap _off_img;

        Bitmap _left;
        Bitmap _right;

        Color _transpColor;
        string _name;

        /// <summary>
        /// Y position at press time, used to tell a tap from a scroll drag.
        /// </summary>
        int _old_y;
        /// <summary>
        /// Vertical offset that centres one line of name text inside the row.
        /// </summary>
        int _name_dy;

        ActionDelegate _onChange;

        bool _isPushed;
        bool _isChanged;
        bool _isChecked;

        Font _NameFont ;
        Brush _NameBrush;
        Brush _ShadowBrush;

        public ListCheckBox()
        {
            _name = "";
            _isPushed = false;
            _isChanged = true;
            _location = new Rectangle();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Checked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public Rectangle location
        {
            get { return _location; }
            set { _location = value; }
        }

        public void MouseDown(int x, int y, int y_dislocation)
        {
            _old_y = y;
            _isPushed = true;
        }

        public void MouseMove(int x, int y, int y_dislocation)
        {
            // A drag beyond a scaled 20 pixels cancels the press. For example, if Size(20) is 20,
            // moving from y=100 to y=125 cancels, so scrolling the list does not toggle the box.
            if (Math.Abs(y - _old_y) > ScreenManager.Size(20))
            {
                _isPushed = false;
            }
        }

        public void MouseUp(int x, int y, int y_dislocation)
        {
            // Any exception from the toggle, logging or onChange callback stops the slide
            // animation, is logged, and exits the application.
            try
            {
                if (_isPushed)
                {
                    if (SettingManager.ViboEffect)
                    {
                        SystemManager.Vibrate();
                    }

                    Checked = !Checked;

                    Loger.WriteToLog("Check box changed: " +
                        Name + " = " + Checked.ToString());
                    if (_onChange != null)
                        _onChange(this);
                }

                // The press is cleared on every release, whether or not it toggled.
                _isPushed = false;
            }
            catch (Exception E)
            {
                SlideController.StopAnimation();
                Loger.WriteToLog(E);
                Application.Exit();
            }
        }

        public void RedrawAll(PaintEventArgs e, int y_dislocation)
        {
            Draw(e, y_dislocation);
        }

        public void Draw(PaintEventArgs e, int y_dislocation)
        {   
            Graphics graph = e.Graphics;
            // The centre slice starts after the left slice width, leaving room for the left and
            // right slices drawn last.
            graph.DrawImage(_back, _location.X + _left.Width, _location.Y + y_dislocation);

            if (SettingManager.TextShadow)
            {
                // The shadow is offset by a scaled 2 pixels and drawn before the name so the name
                // covers it.
                graph.DrawString(l10n.GetString(_name), _NameFont, _ShadowBrush,
                    location.X + _left.Width + ScreenManager.Size(2),
                    _location.Y + y_dislocation + _name_dy + ScreenManager.Size(2));
            }

            graph.DrawString(l10n.GetString(_name), _NameFont, _NameBrush,
                location.X + _left.Width,
                _location.Y + y_dislocation + _name_dy);


            // Picks the image for the current state. If that image failed to load, the box is not
            // drawn.
            Bitmap box = (_isChecked) ? _on_img : _off_img;
            if (box != null)
            {
                // The box is right-aligned just inside the right slice and centred vertically.
                // With X 0, width 240, right slice 10 and box 20, it lands at x = 240 - 10 - 20 =
                // 210.
                AlphaAPI.DrawImageTransparent(e.Graphics,
                    box,
                    new Point(location.X + location.Width - _right.Width - box.Width,
                        _location.Y + y_dislocation + (_location.Height - box.Height) / 2)
                                      , _transpColor);
            }

            // The left slice is drawn at x 0 and the right slice at Width minus its own width.
            // Neither position uses _location.X.
            AlphaAPI.DrawImageTransparent(graph, _left,
            new Point(0, _location.Y + y_dislocation));

            AlphaAPI.DrawImageTransparent(graph, _right,
                new Point(_location.Width - _right.Width, _location.Y + y_dislocation));
        }


        public bool isChanged
        {
            get { return _isChanged; }
        }

        /// <summary>
        /// The row has no animation state, so there is never anything to advance.
        /// </summary>
        public bool Calculate()
        {
            return false;
        }

        public ActionDelegate onChange
        {
            set { _onChange = value; }
        }

        public void Initialize()
        {
            _NameFont = SkinManager.Parametrs[ControlsType.Names].Font;
            _NameBrush = SkinManager.Parametrs[ControlsType.Names].Brush;
            _ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;

            _transpColor = SkinManager.TransparentColor;
            _left = SkinManager.GetPicture(PictureType.ListButtonLeft);
            _right = SkinManager.GetPicture(PictureType.ListButtonRight);
            // The centre slice fills the gap between the side slices, so location must be set
            // before Initialize. A 240-wide row with 10-pixel slices gets a 220-pixel centre.
            _back = SkinManager.GetPicture(PictureType.ListButtonCenter, _location.Width - _left.Width - _right.Width);

            _location.Height = _back.Height;

            _on_img = SkinManager.GetPicture(PictureType.CheckBoxOn);
            _off_img = SkinManager.GetPicture(PictureType.CheckBoxOff);

            Graphics g = Graphics.FromImage(_back);
            // A fixed sample string measures the line height regardless of the actual name.
            SizeF img_size = g.MeasureString("Test", _NameFont);
            g.Dispose();

            // For example, a 40-pixel row and 16-pixel text give _name_dy = 12.
            _name_dy = (_location.Height - (int)img_size.Height) / 2;
        }
    }
}
