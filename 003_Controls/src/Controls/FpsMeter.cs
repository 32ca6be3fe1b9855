/*
 * Counts calls to Draw and shows the rate as red text, such as "30.00 fps", over the skin's head
 * image in a small PictureBox at the front of the parent. The constructor builds and attaches the
 * canvas, so Initialize has nothing to do. Each Draw counts a frame and, once more than a second
 * has passed, recomputes the rate and repaints. Update then shows the bitmap and clears the
 * changed flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Helpers;

namespace Controls
{
    class FpsMeter : IControl, IDisposable
    {
        private PictureBox _canvasForDraw;
        private Control _parentControl;
        private Bitmap _back;
        private Rectangle _location;
        private bool _isChanged;

        private bool _visible = true;

        /// <summary>
        /// count holds Draw calls since tempTime, the tick count that starts the current measuring
        /// window; tempTime 0 means no window has started.
        /// </summary>
        private double fps = 0;
        private uint tempTime = 0;
        private uint count = 0;

        #region Construct

        public FpsMeter(Control parent)
        {
            _parentControl = parent;
            _isChanged = false;
            
            _back = SkinManager.GetPicture(PictureType.Head);

            _location = new Rectangle();
            // 170 by 30 in VGA units, halved on small screens by ScreenManager.Size.
            _location.Width = ScreenManager.Size(170);
            _location.Height = ScreenManager.Size(30);
            _location.X = 0;

            _canvasForDraw = new PictureBox();
            _canvasForDraw.Location = this.Location.Location;
            _canvasForDraw.Size = this.Location.Size;
            Bitmap img = new Bitmap(this.Location.Width, this.Location.Height);
            Graphics imgGr = Graphics.FromImage(img);
            imgGr.DrawImage(_back, -_location.X, 0);
            _canvasForDraw.Image = img;
            _parentControl.Controls.Add(_canvasForDraw);
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        /// <summary>
        /// The new image is used from the next repaint on; setting it does not repaint.
        /// </summary>
        public Bitmap Background
        {
            set
            {
                _back = value;
            }
        }
        #endregion
        #region IControl Members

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

        public bool IsLocker
        {
            get { return false; }
        }

        public bool IsChanged
        {
            get { return false; }
        }

        public Rectangle Location
        {
            get { return _location; }
            // The value is ignored, so the meter keeps the position set in the constructor.
            set { }
        }

        public void MouseDown(object sender, MouseEventArgs e)
        {
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
        }

        public void MouseUp(object sender, MouseEventArgs e)
        {
        }

        public void RedrawAll()
        {
            _isChanged = true;
            Draw();
        }

        public void Draw()
        {
            count++;
            // The first call starts the window at the current tick, so it is counted with no time
            // yet elapsed.
            if (tempTime == 0) tempTime = SystemManager.GetTickCount();
            uint t = SystemManager.GetTickCount();
            
            // Unsigned subtraction keeps the elapsed time right across a GetTickCount wrap.
            // Example: 45 calls over 1500 ms give 45 / 1.5 = 30.00 fps, then the count restarts.
            if ((t - tempTime) > 1000)
            {
                fps = (double)count / ((double)(t - tempTime) / 1000.0);
                count = 0;
                tempTime = t;
                _isChanged = true;
            }

            if (_isChanged)
            {
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                // The background erases the previous text before the rate is written at the
                // top-left with two decimals.
                g.DrawImage(_back, -_location.X, 0);
                Font font = new Font(FontFamily.GenericMonospace, 8, FontStyle.Regular);
                SolidBrush brush = new SolidBrush(Color.Red);
                g.DrawString(string.Format("{0:F2} fps", fps), font, brush, 0.0f, 0.0f);
                brush.Dispose();
                font.Dispose();
                g.Dispose();
            }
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
            // Returns null, not the canvas image.
            return null;
        }
        #endregion

        #region IControl Members


        public void Initialize()
        {}
        
#endregion

        #region IControl Members


        public void OnTop()
        {
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        #endregion

        #region IControl Members


        /// <summary>
        /// Reports the changed flag after drawing, which stays true from a repaint until Update
        /// clears it.
        /// </summary>
        bool IControl.Draw()
        {
            Draw();
            return _isChanged;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            _back = null;
            _canvasForDraw.Image.Dispose();
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }

        #endregion
    }
}
