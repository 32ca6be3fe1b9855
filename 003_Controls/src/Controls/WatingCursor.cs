/*
 * Draws an animated waiting indicator in its own PictureBox placed in front of the parent control.
 * Initialize must run first: it loads the background and animation frames from SkinManager,
 * centres the box horizontally and creates its bitmap. Draw picks the frame from the time elapsed
 * since construction and repaints only when that frame changes or a redraw is forced. Update
 * pushes a repainted bitmap to the screen, and Dispose releases the frames, the bitmap and the
 * PictureBox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Helpers;

namespace Controls
{
    class WatingCursor : IControl, IDisposable
    {
        Image _background;
        PictureBox _canvasForDraw;
        Control _parentControl;
        Rectangle _location;
        List<Bitmap> _bmp;
        /// <summary>
        /// Tick count taken at construction; the current frame is derived from the time elapsed
        /// since then.
        /// </summary>
        long time;
        int sector;
        /// <summary>
        /// Ticks each frame stays on screen; set to 100 in the constructor.
        /// </summary>
        int period;
        int newSector;
        /// <summary>
        /// _isChanged forces the next Draw to repaint; _isUpdated tells Update that a new bitmap is
        /// waiting.
        /// </summary>
        bool _isChanged;
        bool _isUpdated;
        bool _visible = true;

        public WatingCursor(Control parent)
        {
            sector = 0;
            period = 100;
            _canvasForDraw = new PictureBox();
            time = SystemManager.GetTickCount();
            _parentControl = parent;
            _location = new Rectangle();
            _isChanged = true;
            _isUpdated = false;
            _parentControl.Controls.Add(_canvasForDraw);
            // Child index 0 puts the PictureBox at the front of the parent's z-order.
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        #region IControl
        /// <summary>
        /// Only stores the flag; showing or hiding the box is done by Show and Hide.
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

        public bool Draw()
        {
            if (!_isChanged)
            {
                // Eight frames cycle by elapsed time. With period 100, an elapsed 350 ticks gives
                // 350 / 100 = 3, and 3 % 8 = 3, so frame 3 is drawn; the frame list therefore
                // needs at least eight entries.
                newSector = (int)((SystemManager.GetTickCount() - time) / period % 8);
                if (newSector != sector)
                {
                    sector = newSector;
                    _isChanged = true;
                }
            }

            if (_isChanged)
            {
                _isChanged = false;
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                // The background is drawn offset by the cursor's location so the box shows the
                // same slice of background that lies behind it; the frame is then blended over it
                // with transparency.
                g.DrawImage(_background, -_location.X, -_location.Y);

                AlphaAPI.DrawImageTransparent(g, _bmp[sector]);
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
                // Reassigning the same Image hands the redrawn bitmap back to the PictureBox
                // before Update asks it to repaint.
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
        #endregion

        #region Visibled Methods
        public void Initialize()
        {
            _location.Y = SkinManager.Parametrs[ControlsType.WatingCursor].Location.Y;
            _isChanged = true;
            _background = SkinManager.GetPicture(PictureType.Background);

            _bmp = SkinManager.GetWatingList();
            _location.Width = _bmp[0].Width;
            _location.Height = _bmp[0].Height;

            // Centres the box horizontally in the parent; the vertical position comes from the
            // skin parameters.
            _location.X = (_parentControl.Width - _location.Width) / 2;
            _canvasForDraw.Location = _location.Location;

            // A new bitmap is made only when none exists or the frame size has changed; the old
            // one is disposed first, and the new one is prefilled with the background slice.
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _location.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Size = _location.Size;
                _canvasForDraw.Image = new Bitmap(Location.Width, Location.Height );
                Graphics.FromImage(_canvasForDraw.Image).DrawImage(_background, -_location.X, -_location.Y);
            }

            
        }

        public void Dispose()
        {
            _background = null;
            foreach (Bitmap bmp in _bmp)
            {
                bmp.Dispose();
            }
            _bmp.Clear();
            _canvasForDraw.Image.Dispose();
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }
        #endregion
    }

}
