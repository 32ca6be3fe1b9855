/*
 * Lays out a localized, word-wrapped text block with an optional picture at its left, and paints
 * it inside a scrolling container at a vertical scroll offset. UpdateText looks the text up
 * through l10n and measures every word. It stores each word with its position in _list and sets
 * the block's height, so Draw only replays those positions. Initialize must run first to load the
 * skin font and brushes and create the list. A Text set earlier is stored and laid out by
 * Initialize. The Image must be set before layout for words to be shifted past it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Helpers;

namespace Controls
{
    class ListMemo : IScrollComponent
    {
        public ListMemo()
        {
            _location = new Rectangle();
            _img_dx = 0;
            // Indents the first row of each source line by 16 VGA units; wrapped rows do not get
            // it.
            _first_dx = ScreenManager.Size(16);
        }

        private Rectangle _location;

        private Bitmap _img;
        /// <summary>
        /// Extra left offset for rows that begin above the picture's bottom edge.
        /// </summary>
        private int _img_dx;

        private int _first_dx;

        private string _name;

        private Font _Font;
        private Brush _Brush;
        private Brush _ShadowBrush;

        struct DrawingString
        {
            public string Text;
            public int X;
            public int Y;
            public DrawingString(string text, int x, int y)
            {
                Text = text;
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Words with positions relative to the block's top-left, filled by UpdateText and drawn by
        /// Draw.
        /// </summary>
        private List<DrawingString> _list;

        private void UpdateText()
        {
            string text = l10n.GetString(_name);

            string[] test = text.Split('\n');

            // The 1x1 bitmap only supplies a Graphics for MeasureString.
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(SkinManager.TransparentColor);

            SizeF sz = g.MeasureString(" ", _Font);

            // The space height also advances the row after each source line, so an empty line
            // still adds one row.
            int ax = (int)sz.Width;                 //space
            int ay = 0;

            foreach (string line in test)
            {
                string[] str = line.Split(' ');

                int x = _first_dx;
                // Rows starting above the picture's bottom begin to the right of the picture.
                if ((_img != null)&&(ay < _img.Height))
                {
                    x += _img_dx;                    
                }

                bool first = true;
                foreach (string ss in str)
                {
                    SizeF strSize = g.MeasureString(ss, _Font);

                    // The first word of a source line never wraps, even if wider than the block.
                    if (first)
                    {
                        _list.Add(new DrawingString(ss, x, ay));
                        first = false;
                    }
                    else
                    {
                        // With width 240, a 200-wide word at x = 50 gives 250 > 240, so it moves
                        // to a new row at x = 0, or at _img_dx while still beside the picture.
                        if (x + strSize.Width > _location.Width)
                        {
                            ay += (int)strSize.Height;
                            x = 0;
                            if ((_img != null) && (ay < _img.Height))
                            {
                                x = _img_dx;
                            }
                        }

                        _list.Add(new DrawingString(ss, x, ay));
                    }

                    x += (int)strSize.Width + ax;
                }

                ay += (int)sz.Height;
            }
            g.Dispose();
            bmp.Dispose();

            // The block is made at least as tall as the picture.
            if ((_img != null) && (ay < _img.Height))
            {
                ay = _img.Height;
            }

            _location.Height = ay;
        }

        public Bitmap Image
        {
            set
            {
                _img = value;
                _img_dx = _img.Width + ScreenManager.Size(8);
            }
        }

        public string Text
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Marks the change for Calculate and lays out again only once Initialize has
                // created the list, clearing the old words first.
                _isChange = true;
                if (_list != null)
                {
                    _list.Clear();
                    UpdateText();
                }
            }
        }

        #region IControl Members

        public Rectangle location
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

        #endregion

        #region IScrollComponent Members

        public void MouseDown(int x, int y, int y_dislocation)
        { }
        public void MouseMove(int x, int y, int y_dislocation)
        { }
        public void MouseUp(int x, int y, int y_dislocation)
        { }
        public void RedrawAll(PaintEventArgs e, int y_dislocation)
        {
            Draw(e, y_dislocation);
        }

        public void Draw(PaintEventArgs e, int y_dislocation)
        {
            Graphics g = e.Graphics;

            if (_img != null)
            {
                // y_dislocation shifts the picture and every word by the container's scroll
                // offset.
                AlphaAPI.DrawImageTransparent(g, (Bitmap)_img, new Point(_location.X, _location.Y + y_dislocation));
            }

            foreach (DrawingString s in _list)
            {
                // With text shadow on, each word is first drawn with the shadow brush 2 VGA units
                // right and down, then with the normal brush on top.
                if (SettingManager.TextShadow)
                {
                    g.DrawString(s.Text, _Font, _ShadowBrush, _location.X + s.X + ScreenManager.Size(2), s.Y + y_dislocation + _location.Y + ScreenManager.Size(2));
                }
                g.DrawString(s.Text, _Font, _Brush, _location.X + s.X, s.Y + y_dislocation + _location.Y);
            }
        }

        public bool isChanged
        { get { return false; } }

        #endregion

        private bool _isChange = true;
        #region IScrollComponent Members


        /// <summary>
        /// True once after construction or a Text change, then false until the next change.
        /// </summary>
        public bool Calculate()
        {
            if (_isChange)
            {
                _isChange = false;
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            _Font = SkinManager.Parametrs[ControlsType.MemoValues].Font;
            _Brush = SkinManager.Parametrs[ControlsType.MemoValues].Brush;
            _ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;



            _list = new List<DrawingString>();

            GC.Collect();

            UpdateText();
        }

        #endregion
    }
}
