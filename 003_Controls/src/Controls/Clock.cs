/*
 * Draws an HH:MM clock into a PictureBox at the front of the parent control, with digit images
 * over a slice of the skin's shadow background. The constructor attaches the canvas. Initialize
 * sizes the canvas and creates its bitmap. Draw repaints only when the minute has changed or a
 * redraw was forced. Update then shows the bitmap and clears the changed flag. Initialize must run
 * before Draw, which paints into the canvas image and uses the background loaded there.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Helpers;

namespace Controls
{
    class Clock : IControl, IDisposable
    {
        private Bitmap _background;
        private PictureBox _canvasForDraw;
        private Rectangle _location;
        /// <summary>
        /// Set by the constructor, Initialize, RedrawAll or a detected minute change, and cleared
        /// only by Update, so it stays set from a repaint until the next Update.
        /// </summary>
        private bool _isChanged;
        
        private bool _visible = true;
        /// <summary>
        /// hour and minute hold the time last painted, which Draw compares with the current clock.
        /// </summary>
        private int hour = 0;
        private int minute = 0;

        private Control _parentControl;

        #region Construct

        public Clock(Control parent)
        {
            _parentControl = parent;
            _location = new Rectangle();
            hour = DateTime.Now.Hour;
            minute = DateTime.Now.Minute;
            _isChanged = true;

            _canvasForDraw = new PictureBox();
            _parentControl.Controls.Add(_canvasForDraw);
            // Index 0 puts the canvas at the front of the parent's z-order.
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        #endregion

        #region IControl Members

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
        
        public void RedrawAll()
        {
            _isChanged = true;
            Draw();
        }
        #endregion

        public bool Draw()
        {
            // With no redraw pending, the flag becomes true only if the painted hour or minute
            // differs from now, so calls within the same minute return false.
            if (!_isChanged)
            {
                _isChanged = !(hour == DateTime.Now.Hour && minute == DateTime.Now.Minute);
            }
            if (_isChanged)
            {
                int width = SkinManager.Parametrs[ControlsType.Clock].Location.Width;
                int height = SkinManager.Parametrs[ControlsType.Clock].Location.Height;

                // Centres the five cells: with width 480 and 40-pixel cells, x = (480 - 200) / 2 =
                // 140, giving cells at 140, 180, 220, 260 and 300.
                int x = (_location.Width - (width * 5)) / 2;

                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                // Drawing the background at the negated location shows the part lying under the
                // clock and erases the previous digits.
                g.DrawImage(_background, -_location.X, -_location.Y);

                hour = DateTime.Now.Hour;
                minute = DateTime.Now.Minute;

                AlphaAPI.DrawFullAlpha(g, new Rectangle(x, 0, width, height), SkinManager.GetClockNumberPath(hour / 10));
                AlphaAPI.DrawFullAlpha(g, new Rectangle(x + width, 0, width, height), SkinManager.GetClockNumberPath(hour % 10));
                // The middle cell passes -1 to GetClockNumberPath for the separator image, between
                // hour and minute digits.
                AlphaAPI.DrawFullAlpha(g, new Rectangle(x + (width * 2), 0, width, height), SkinManager.GetClockNumberPath(-1));

                AlphaAPI.DrawFullAlpha(g, new Rectangle(x + (width * 3), 0, width, height), SkinManager.GetClockNumberPath(minute / 10));
                AlphaAPI.DrawFullAlpha(g, new Rectangle(x + (width * 4), 0, width, height), SkinManager.GetClockNumberPath(minute % 10));
                g.Dispose();
                return true;

            }
            return false;

        }

        public void Update()
        {
            if (_isChanged)
            {
                _isChanged = false;
                // Reassigning the same image prompts the PictureBox to repaint, and Control.Update
                // paints it at once.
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
            _location.Y = SkinManager.Parametrs[ControlsType.Clock].Location.Y;
            _isChanged = true;
            _background = SkinManager.GetPicture(PictureType.ShadowBackground);
            // The clock spans the parent's full width, while its top and height come from the
            // skin.
            _location.Width = _parentControl.Width;
            _location.Height = SkinManager.Parametrs[ControlsType.Clock].Location.Height;

            _canvasForDraw.Location = Location.Location;
            _canvasForDraw.Size = Location.Size;
            Bitmap img = new Bitmap(Location.Width, Location.Height);
            Graphics imgGr = Graphics.FromImage(img);
            imgGr.DrawImage(_background, _location.X, _location.Y);
            imgGr.Dispose();
            // The previous bitmap is disposed before the new one replaces it.
            if (_canvasForDraw.Image != null) _canvasForDraw.Image.Dispose();
            _canvasForDraw.Image = img;
        }

        /// <summary>
        /// Only stores the flag; Show and Hide act on the canvas.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The background reference is only dropped, not disposed, while the canvas bitmap and
        /// canvas are.
        /// </summary>
        public void Dispose()
        {
            _background = null;
            _canvasForDraw.Image.Dispose();
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }

        #endregion
    }
}
