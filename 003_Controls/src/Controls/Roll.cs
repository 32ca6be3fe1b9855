/*
 * Draws a two-digit rolling drum on its own PictureBox and lets the user drag or fling it to pick
 * a number from 0 to CountOfDivision - 1. The picked number is the cell under a glass band centred
 * in the control. Position is a pixel offset into an endless strip of cells, and Value is
 * recomputed from it on every change, so dragging, coasting and snapping all work by moving
 * Position. The mouse handlers follow the finger and measure fling speed; the owner then calls
 * Draw repeatedly to advance motion through CalculatePosition and repaint, and Update to show the
 * result. Initialize must run before any drawing or dragging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Helpers;

namespace Controls
{
    class Roll : IControl, IDisposable
    {
        #region Private Fields
        private int LinesWidth = 2;
        private PictureBox _canvasForDraw;
        private Rectangle _location;
        private Bitmap _glassdig;
        private Bitmap _dig;
        private Bitmap _left;
        private Bitmap _right;
        private Bitmap _bmp;
        private int _position;
        private List<Bitmap> _lst;
        private Font _font;
        private Brush _brush;
        private int _count = 60;
        private int _dig_heiht;
        /// <summary>
        /// Top canvas row of the glass band; Initialize centres it, e.g. a 100-pixel control with
        /// 40-pixel cells gives 30.
        /// </summary>
        private int _glass_start;
        private Control _parentControl;
        private String _valueName;
        private int _value;
        /// <summary>
        /// Fade steps per edge; Initialize builds _lst with this many bitmaps and Draw indexes
        /// them, so set it before Initialize.
        /// </summary>
        public int ShadowsCount = 7;
        private ActionDelegate _onStop;
        public ActionDelegate OnStop
        {
            set { _onStop = value; }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Before Initialize sets the cell height the value is only stored. Afterwards cell
                // Value is placed at the glass top: with 40-pixel cells and _glass_start 20, Value
                // 5 gives Position 180 and Value 0 gives -20, which the Position setter wraps to
                // 2380.
                if (_dig_heiht > 0)
                {
                    this.Position = _value * _dig_heiht - _glass_start;
                }
            }
        }

        int Position
        {
            get { return _position; }
            set
            {
                // Wraps into 0 to strip length - 1, with a correction for negatives because C# %
                // keeps the sign. It then takes the cell nearest the glass top as the value. With
                // 40-pixel cells, 60 cells and _glass_start 20: 190 gives round(210 / 40) = 5;
                // 2380 gives round(2400 / 40) = 60, and % 60 makes it 0. The division by
                // _dig_heiht means Initialize must have run.
                _isChanged = true;
                _position = value;
                _position = _position % (_dig_heiht * _count);
                if (_position < 0)
                {
                    _position = _position + (_dig_heiht * _count);
                }
                _value = (int)(Math.Round((double)(_position + _glass_start) / (double)_dig_heiht) % _count);
            }
        }

        public int CountOfDivision
        {
            get { return _count; }
            set { _count = value; }
        }

        public String Name
        {
            get { return _valueName; }
            set { _valueName = value; }
        }

        private bool _isChanged;
        private bool _isUpdated;
        private bool _visible = true;
        double _damping = Helpers.ScreenManager.Size(300);
        private int _x0;
        private int _dy;
        private bool _isInertion;
        private bool _isInstance;

        private ControlsType _type;

        private double _inertion;
        uint _current_time;

        private int _dif_y;
        private int _old_y;
        
        #endregion
        
        /// <summary>
        /// The canvas goes to child index 0, the front of the parent's z-order, and carries the
        /// mouse handlers; its size and bitmap are set in Initialize.
        /// </summary>
        public Roll(Control Parent, ControlsType Type)
        {
            _parentControl = Parent;
            _canvasForDraw = new PictureBox();

            _canvasForDraw.MouseDown += new MouseEventHandler(MouseDown);
            _canvasForDraw.MouseMove += new MouseEventHandler(MouseMove);
            _canvasForDraw.MouseUp += new MouseEventHandler(MouseUp);            

            _parentControl.Controls.Add(_canvasForDraw);
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
            this._type = Type;
        }

        public Rectangle Location
        {
            get { return _location; }
        }

        public void MouseDown(object sender, MouseEventArgs e)
        {
            int x = e.X;
            int y = e.Y;
            // A touch cancels coasting and snapping so the drum follows the finger, and starts the
            // first speed sample here.
            this._isInertion = false;
            this._isInstance = false;
            _inertion = 0;
            _dif_y = y;
            _old_y = y;            
            _current_time = SystemManager.GetTickCount();
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
            int x = e.X;
            int y = e.Y;
           
            Position = Position + _old_y - y;
            _old_y = y;

            // Speed is sampled only after more than 50 ms: _dif_y becomes the travel since the
            // last sample and, if over one cell, is turned into pixels per second, e.g. 120 px in
            // 80 ms gives 1500. A slower sample resets speed to 0, so a drag that ends slowly does
            // not fling.
            if ((SystemManager.GetTickCount() - _current_time) >50)
            {
                _dif_y = _dif_y - y;
                _inertion = 0;
                if (Math.Abs(_dif_y) > _dig_heiht)
                {
                    _inertion = _dif_y * 1000f / (SystemManager.GetTickCount() - _current_time);
                }
                _current_time = SystemManager.GetTickCount();
                _dif_y = y;
            }
        }

        public void MouseUp(object sender, MouseEventArgs e)
        {
            int x = e.X;
            int y = e.Y;
            // Clamps fling speed to 20 cells per second either way, e.g. 800 px/s for 40-pixel
            // cells, and starts coasting from the current Position.
            if (_inertion > _dig_heiht*20)
            {
                _inertion = _dig_heiht*20;
            }
            if (_inertion < -_dig_heiht * 20)
            {
                _inertion = -_dig_heiht * 20;
            }
            _isInertion = true;
            _x0 = Position;
            _current_time = SystemManager.GetTickCount();
        }

        public bool Visible
        {
            get { return _visible; }
            set { this._visible = value; }
        }

        /// <summary>
        /// Repaints what does not scroll: the left and right frame images, the black border rows,
        /// and a fade of translucent black strips toward each edge. Each strip's alpha is 255 /
        /// ShadowsCount * i with integer division first, so 7 strips give 0, 36 up to 216, darkest
        /// next to the border. DrawArea repaints only the digit columns, so this fade stays on the
        /// frame images while the digits get theirs from _lst in Draw.
        /// </summary>
        public void RedrawAll()
        {
            _isChanged = true;
            if (SettingManager.RoolShadow)
            {
                LinesWidth = 2;
            }
            else
            {
                LinesWidth = 0;
            }
            Graphics g = Graphics.FromImage(_canvasForDraw.Image);
            g.DrawImage(_left, 0, 0);
            g.DrawImage(_right, _left.Width + _dig.Width / 5, 0);
            if (SettingManager.RoolShadow)
            {
                Pen pen = new Pen(Color.Black);
                for (int i = 0; i < LinesWidth; i++)
                {
                    g.DrawLine(pen, 0, i, Location.Width - 1, i);
                    g.DrawLine(pen, 0, Location.Height - i - 1, Location.Width - 1, Location.Height - i - 1);
                
                }
                pen.Dispose();
                using (Graphics shadow = Graphics.FromImage(_bmp))
                    shadow.Clear(Color.Black);
                for (int i = 0; i < ShadowsCount; i++)
                {
                    Helpers.AlphaAPI.DrawAlpha(g, _bmp, new Point(0, (ShadowsCount * LinesWidth) - (i * LinesWidth)), (byte)(255 / ShadowsCount * (i)));
                    Helpers.AlphaAPI.DrawAlpha(g, _bmp, new Point(0, Location.Height - (ShadowsCount * LinesWidth) + (i * LinesWidth) - LinesWidth), (byte)(255 / ShadowsCount * (i)));
                }
            }
            g.Dispose();
            Draw();
        }

        /// <summary>
        /// Advances any motion, then repaints only if Position changed. It paints the band above
        /// the glass, the glass band with the under-glass digit bitmap, the band below, and, with
        /// shading on, the _lst strips just inside the border rows. Returns true and sets
        /// _isUpdated after painting so that Update pushes the bitmap to the screen.
        /// </summary>
        public bool Draw()
        {
            if (this._isInertion || this._isInstance)
            {
                CalculatePosition();
            }

            if (this._isChanged)
            {
                _isChanged = false;
                DrawArea(LinesWidth, _glass_start - LinesWidth, _dig);
                DrawArea(_glass_start, _dig_heiht, _glassdig);
                DrawArea(_glass_start + _dig_heiht, _glass_start - LinesWidth, _dig);
                if (SettingManager.RoolShadow)
                {
                    for (int i = 0; i < ShadowsCount; i++)
                    {
                        DrawArea(LinesWidth * (i + 1), LinesWidth, _lst[i]);
                        DrawArea(_location.Height - LinesWidth * (i + 2), LinesWidth, _lst[i]);
                    }
                }
                this._isUpdated = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills canvas rows Y_Start to Y_Start + Heigh - 1 of the digit columns, row y showing
        /// strip offset Position + y. The first cell is entered startBitmapPos rows down, later
        /// cells start at their top, and the last is cut at the band end. Each number is a tens
        /// glyph and a units glyph taken from a bitmap of ten glyphs side by side. Example with
        /// 40-pixel cells, Position 190 and band 20 to 59: rows 20 to 49 show the lower 30 rows of
        /// 05, and rows 50 to 59 the top 10 rows of 06.
        /// </summary>
        private void DrawArea(int Y_Start, int Heigh, Bitmap dig)
        {
            int number = (Position + Y_Start) / _dig_heiht % _count;
            int startDrawPos = Y_Start;
            int startBitmapPos = (Position + Y_Start) % _dig_heiht;
            int lineDrawHeight = _dig_heiht - startBitmapPos;
            if ((startDrawPos + lineDrawHeight) > Y_Start + Heigh)
            {
                lineDrawHeight = Y_Start + Heigh - startDrawPos;
            }
            int dif = _dig.Width / 10;
            int difHeight = _dig_heiht;
            Graphics g = Graphics.FromImage(this._canvasForDraw.Image);
            Rectangle rectDest = new Rectangle(0, 0, dif, difHeight);
            Rectangle rectSource = new Rectangle(0, 0, dif, difHeight);
            while (startDrawPos < Y_Start + Heigh)
            {
                int numberX = number / 10 % 10;
                rectDest.X = _left.Width;
                rectDest.Y = startDrawPos;
                rectDest.Height = lineDrawHeight;
                rectSource.X = numberX * dif;
                rectSource.Y = startBitmapPos;
                rectSource.Height = lineDrawHeight;
                g.DrawImage(dig, rectDest, rectSource, GraphicsUnit.Pixel);

                numberX = number % 10;
                rectDest.X = _left.Width + dif;
                rectSource.X = numberX * dif;
                g.DrawImage(dig, rectDest, rectSource, GraphicsUnit.Pixel);

                startDrawPos = startDrawPos + lineDrawHeight;
                // After the last number the strip wraps, so with 60 cells 59 is followed by 00.
                number = (number + 1) % (_count);
                lineDrawHeight = _dig_heiht;
                startBitmapPos = 0;
                if ((startDrawPos + lineDrawHeight) > Y_Start + Heigh)
                {
                    lineDrawHeight = Y_Start + Heigh - startDrawPos;
                }
            }
            g.Dispose();
        }

        /// <summary>
        /// Moves Position by the seconds elapsed since _current_time. Coasting follows _x0 + v*t -
        /// d*t*t/2, mirrored for negative v, until v - d*t crosses zero. Snapping then moves at a
        /// constant Size(200) pixels per second toward the nearer cell edge, forward if past the
        /// cell's midpoint. Example: v 600 with _damping 300 coasts for 2 s over 600 px.
        /// </summary>
        private void CalculatePosition()
        {
            double t = (double)(SystemManager.GetTickCount() - _current_time) / 1000d;
            if (this._isInstance)
            {
                int dy_before = this._dy;
                if (((Position + _glass_start) % _dig_heiht) > (_dig_heiht / 2))
                {
                    _dy = 1;
                }
                else
                {
                    _dy = -1;
                }
                // Stops at an exact edge, or when the direction flips, meaning the last step
                // overshot. Value = Value then sets Position exactly on the nearest cell before
                // OnStop is raised.
                if (((Position + _glass_start) % _dig_heiht == 0) || dy_before * _dy < 0)
                {
                    this.Value=this.Value;
                    this._isInstance = false;
                    Helpers.Loger.WriteToLog("Roll stop: " + this.Value.ToString()+ " " + this.Name);
                    if(this._onStop != null)
                        this._onStop.Invoke(this);
                }
                else
                {
                    Position = (int)((_x0 + _dy * ScreenManager.Size(200) * t));
                }
            }
            
            if (this._isInertion)
            {
                if (_inertion > 0)
                {
                    Position = (int)(_x0 + _inertion * t - _damping * t * t / 2);
                    if (_inertion - _damping * t < 0)
                    {
                        _isInertion = false;
                        _isInstance = true;
                        _x0 = Position;
                        if (((Position + _glass_start) % _dig_heiht) > (_dig_heiht / 2))
                        {
                            _dy = 1;
                        }
                        else
                        {
                            _dy = -1;
                        }
                        _current_time = SystemManager.GetTickCount();
                    }
                }
                else    
                {
                    Position = (int)(_x0 + _inertion * t + _damping * t * t / 2);
                    // With zero speed this passes as soon as any time has passed, so a touch
                    // without a fling goes almost straight to snapping.
                    if (_inertion + _damping * t > 0)
                    {

                        _isInertion = false;
                        _isInstance = true;
                        _x0 = Position;
                        if (((Position + _glass_start) % _dig_heiht) > (_dig_heiht / 2))
                        {
                            _dy = 1;
                        }
                        else
                        {
                            _dy = -1;
                        }
                        _current_time = SystemManager.GetTickCount();
                    }
                }
            }
        }

        public bool IsStop
        {
            get { return (!_isInertion && !_isInstance); }
        }

        /// <summary>
        /// Assigning the same Image makes the PictureBox invalidate after the bitmap was drawn into
        /// directly, and Control.Update paints it at once. Nothing happens unless Draw has painted
        /// since the last call.
        /// </summary>
        public void Update()
        {
            if (this._isUpdated)
            {
                this._isUpdated = false;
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
        /// Loads this control type's geometry and bitmaps from the skin and derives the layout:
        /// width is the left frame plus two glyph columns plus the right frame. The canvas bitmap
        /// is kept when its size already matches; otherwise it is replaced together with _bmp,
        /// which is at least one row high so it stays a valid bitmap with shading off. Value =
        /// Value must follow the _dig_heiht and _glass_start assignments so the stored value is
        /// placed with the new cell height.
        /// </summary>
        public void Initialize()
        {
            _location = SkinManager.Parametrs[_type].Location;
            _dig = SkinManager.GetPicture(PictureType.DigitsNumber);
            _glassdig = SkinManager.GetPicture(PictureType.DigitsNumberUnderGlass);
            _lst = SkinManager.GetDigitsShadowList(_dig, ShadowsCount);
            _font = SkinManager.Parametrs[_type].Font;
            _brush = SkinManager.Parametrs[_type].Brush;
            _left = SkinManager.GetPicture(PictureType.DigitsLeft, _location.Height);
            _right = SkinManager.GetPicture(PictureType.DigitsRight, _location.Height);
            _dig_heiht = _dig.Height;
            this._location.Width = _left.Width + _dig.Width / 5 + _right.Width;
            this._isInertion = false;
            this._isInstance = false;
            this._inertion = 0;
            _glass_start = (_location.Height - _dig_heiht) / 2;
            _canvasForDraw.Location = Location.Location;
            _canvasForDraw.Size = Location.Size;
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _location.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(Location.Width, Location.Height);
                if (_bmp != null) _bmp.Dispose();
                _bmp = new Bitmap(Location.Width, Math.Max(LinesWidth, 1));
            }
            GC.Collect();
            this.Value = this.Value;
            this._isChanged = true;
            this._isUpdated = false;
            Draw();
        }

        public void Dispose()
        {          
           _dig = null;
                _glassdig = null;
                _left = null;
                _right = null;
                _bmp.Dispose();
                _bmp = null;
                _lst = null;
                _onStop = null;
           _canvasForDraw.Image.Dispose();

            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }
    }
}
