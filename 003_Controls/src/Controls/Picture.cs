/*
 * Control that shows one skin picture over the matching part of the screen background, using its
 * own PictureBox placed in front of the parent's controls. Initialize reads the background, the
 * picture and the position for the control type from SkinManager and sizes a private bitmap. Draw
 * renders into that bitmap only when the control is marked changed, and Update then pushes it to
 * the screen. Its mouse handlers do nothing, so the picture takes no input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Helpers;
 
namespace Controls
{
    /// <summary>
    /// Контрол с картинкой
    /// </summary>
    class Picture : IControl, IDisposable
    {
        /// <summary>
        /// Координаты контрола
        /// </summary>
        private Rectangle _location;

        /// <summary>
        /// Задний фон
        /// </summary>
        private Bitmap _background;

        /// <summary>
        /// Изображение
        /// </summary>
        private Bitmap _img;

        /// <summary>
        /// тип контрола
        /// </summary>
        private ControlsType _controlType;

        /// <summary>
        /// Тип изображения
        /// </summary>
        private PictureType _imgType;

        /// <summary>
        /// нужно ли перерисовать контрол
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// нужно ли обновить картинку
        /// </summary>
        private bool _isUpdated;

        /// <summary>
        /// Канва на которой происходит вывод контрола
        /// </summary>
        private PictureBox _canvasForDraw;

        /// <summary>
        /// Контрол-отец, форма на которой отображается канва
        /// </summary>
        private Control _parentControl;

        /// <summary>
        /// Тип контрола
        /// </summary>
        public ControlsType ControlType
        {
            // Selects which skin parameters give the position; it is read in Initialize, so it
            // must be set before that call.
            set
            {
                _controlType = value;
            }
        }
        /// <summary>
        /// Получить или установить тип изображения, которое будет выводится на контроле
        /// </summary>
        public PictureType ImageType
        {
            set
            {
                _imgType = value;
            }
        }

        /// <summary>
        /// Флаг видимости
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// Создает контрол картинки на определенной канве
        /// </summary>
        /// <param name="ParentControl"></param>
        public Picture(Control ParentControl)
        {
            _parentControl = ParentControl;
            _canvasForDraw = new PictureBox();
            _parentControl.Controls.Add(_canvasForDraw);
            // Index 0 places the new box in front of the parent's other controls.
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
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
            // Marks the control changed, so the Draw that follows always renders.
            _isChanged = true;
            this.Draw();
        }
        public bool Draw()
        {
            //отрисовка только в случае изменения контрола
            if (_isChanged)
            {
                //рисование картинки
                Graphics g = Graphics.FromImage(_canvasForDraw.Image);
                g.DrawImage(_background, -_location.X, -_location.Y);
                // The background is drawn first, shifted by the control's position, so the bitmap
                // holds the part of the screen background under the control. The picture is then
                // drawn over it with transparency.
                AlphaAPI.DrawImageTransparent(g, _img);
                g.Dispose();
                //контрол обновился
                _isChanged = false;
                // Draw only prepares the bitmap; this flag tells Update that there is something
                // new to show.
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
                // Setting the same image again makes the box repaint, and Update draws it at once
                // instead of waiting for the message loop.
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
        /// Инициализирует контрол (получает все данные с темы)
        /// </summary>
        public void Initialize()
        {
            _background = SkinManager.GetPicture(PictureType.Background);
            _img = SkinManager.GetPicture(_imgType);
            _location = SkinManager.Parametrs[_controlType].Location;
            _canvasForDraw.Location = _location.Location;
            _canvasForDraw.Height = _location.Height;
            _canvasForDraw.Width = _location.Width;
            // The bitmap is replaced only when there is none or its size differs from the new
            // position, so reinitializing with an unchanged size keeps it. The old bitmap is
            // disposed first.
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _location.Size)
            {
                if (_canvasForDraw.Image != null)
                {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(_location.Width, _location.Height);
            }
            GC.Collect();
        }

        public void Dispose()
        {
            // The box's image is dereferenced here, so Initialize must have run. The image is
            // disposed, and the box is removed from the parent and disposed.
            _background = null;
            _img = null;
            _canvasForDraw.Image.Dispose();
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }

    }
}
