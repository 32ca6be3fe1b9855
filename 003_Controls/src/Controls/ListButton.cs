using System.Drawing;
using System.Windows.Forms;
using Helpers;

namespace Controls {
    /// <summary>
    /// Кнопка для внесения в список
    /// </summary>
    class ListButton : IScrollComponent {
        ////////////////////////////////////
        #region Поля для графики
        /// <summary>
        /// Графическая основа
        /// </summary>
        private Bitmap _back;

        /// <summary>
        /// Кнопка вид не нажатой копки
        /// </summary>
        private Bitmap _btn_img;

        /// <summary>
        /// Кнопка вид нажатой копки
        /// </summary>
        private Bitmap _btn_pushed_img;

        /// <summary>
        /// Размер, местоположение кнопки
        /// </summary>
        private Rectangle _location;

        /// <summary>
        /// Графическая основа левой границы
        /// </summary>
        private Bitmap _left;

        /// <summary>
        /// Графическая основа правой границы
        /// </summary>
        private Bitmap _right;

        /// <summary>
        /// Картинка для отображения
        /// </summary>
        private Bitmap _icon;

        /// <summary>
        /// Индетификатор отображения иконки
        /// </summary>
        private PictureType _iconType = PictureType.None;
        #endregion ////////////////////
        #region Поля состояния меню
        /// <summary>
        /// Прозрачный цвет
        /// </summary>
        private Color _transpColor;

        /// <summary>
        /// Стартовая позиция по клику нажатия
        /// </summary>
        private int _old_y;

        /// <summary>
        /// Растояние от верха
        /// </summary>
        private int _name_dy;

        /// <summary>
        /// Растояние от верха для вывода текста справа
        /// </summary>
        private int _value_dy;

        /// <summary>
        /// Действие, срабатывающее по клику на него
        /// </summary>
        private ActionDelegate _onClick;
        #endregion
        #region Используемые шрифты
        /// <summary>
        /// Переменная для хранения шрифта обычного шрифта
        /// </summary>
        private Font _NameFont;

        /// <summary>
        /// Переменная для хранения шрифта значения
        /// </summary>
        private Font _ValueFont;
        #endregion
        #region Используемые кисть
        /// <summary>
        /// Кисть для текста
        /// </summary>
        private Brush _NameBrush;

        /// <summary>
        /// Кисть для текста
        /// </summary>
        private Brush _ValueBrush;

        /// <summary>
        /// Кисть для тени текста
        /// </summary>
        private Brush _ShadowBrush;
        #endregion //////////////////

        /// <summary>
        /// Иконка для элемента управления, которая отображается справа от кнопки.
        /// </summary>
        public PictureType Icon { set { _iconType = value; } }

        /// <summary>
        /// Действие, срабатывающее по клику по пункту меню
        /// </summary>
        public ActionDelegate onClick { set { _onClick = value; } }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ListButton() {
            // Name and Value start empty rather than null, so Draw can pass them to l10n.GetString
            // and MeasureString before any caller sets them.
            _Name = "";
            _Value = "";
            IsPushed = false;
            _location = new Rectangle();
        }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get { return _Name; } set { _Name = value; } }
        private string _Name;

        /// <summary>
        /// Значение
        /// </summary>
        public string Value { get { return _Value; } set { _Value = value; } }
        private string _Value;

        /// <summary>
        /// Размер, местоположение графической основы
        /// </summary>
        public Rectangle location { get { return _location; } set { _location = value; } }

        /// <summary>
        /// Состояние пункта меню (вдавлен/нет)
        /// </summary>
        private bool IsPushed;

        /// <summary>
        /// Обработчик события "нажатие вниз"
        /// </summary>
        /// <param name="x">X - координата нажатия</param>
        /// <param name="y">Y - координата нажатия</param>
        /// <param name="y_dislocation">позиция области вывода</param>
        public void MouseDown(int x, int y, int y_dislocation) {
            // The press origin is kept so MouseMove can tell a tap from a drag; y_dislocation is
            // not used here.
            _old_y = y;
            IsPushed = true;
        }

        /// <summary>
        /// Обработчик события "передвижения курсора мыши"
        /// </summary>
        /// <param name="x">X позиция курсора</param>
        /// <param name="y">Y позиция курсора</param>
        /// <param name="y_dislocation">позиция области вывода</param>
        public void MouseMove(int x, int y, int y_dislocation) {
            // A vertical drift of more than 20 scaled pixels from the press point turns the press
            // into a scroll, so releasing it will not fire the click.
            if (System.Math.Abs(y - _old_y) > ScreenManager.Size(20)) {
                IsPushed = false;
            }
        }

        /// <summary>
        /// Обработчик события "поднятие кнопки мыши вверх"
        /// </summary>
        /// <param name="x">X позиция курсора</param>
        /// <param name="y">Y позиция курсора</param>
        /// <param name="y_dislocation">позиция области вывода</param>
        public void MouseUp(int x, int y, int y_dislocation) {
            try {
                // The click fires only if the press survived MouseMove and an action is set;
                // IsPushed is cleared afterwards in every case so the next release starts clean.
                if (IsPushed && _onClick != null) {
                    if (SettingManager.ViboEffect)
                        SystemManager.Vibrate();
                    // The log entry is written before the action runs, so it is recorded even if
                    // the action throws.
                    Loger.WriteToLog("Btn click: " + Name);
                    _onClick(this);
                }
                IsPushed = false;
            }
            catch (System.Exception ex) {
                // Any exception from the click action ends the application: animation is stopped
                // first, then the error is logged, then Application.Exit is called.
                SlideController.StopAnimation();
                Loger.WriteToLog(ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Обработчик события, перерисовывающего весь канвас
        /// </summary>
        /// <param name="e">Поверхность для графики</param>
        /// <param name="y_dislocation">Смещение по У</param>
        public void RedrawAll(PaintEventArgs e, int y_dislocation) {
            Draw(e, y_dislocation);
        }

        /// <summary>
        /// Обработчик перерисовки управляющего элемента
        /// </summary>
        /// <param name="e">Поверхность для графики</param>
        /// <param name="y_dislocation">Смещение по У</param>
        public void Draw(PaintEventArgs e, int y_dislocation) {
            // Draw order matters: centre background, then the button image, icon and text, and the
            // left and right borders last so they overlap the centre piece.
            Graphics DC = e.Graphics;
            //Рисуется фон по центру
            DC.DrawImage(_back, _location.X + _left.Width, _location.Y + y_dislocation);

            //Вывести картинку если нажато или нет
            if (_btn_img != null && _btn_pushed_img != null)
                AlphaAPI.DrawImageTransparent(DC, IsPushed ? _btn_pushed_img : _btn_img,
                    new Point(location.X + location.Width - _left.Width - _btn_img.Width,
                        _location.Y + y_dislocation + (location.Height - _btn_img.Height) / 2));

            // Text starts just past the left border, or past the icon when one is shown.
            int X = location.X + _left.Width;

            if (_icon != null) {
                AlphaAPI.DrawImageTransparent(DC, _icon,
                    new Point(location.X + _left.Width, _location.Y + y_dislocation + (location.Height - _icon.Height) / 2));
                X = location.X + _left.Width + _icon.Width;
            }
            //Отрисовка текста с тенью
            if (SettingManager.TextShadow)
                DC.DrawString(l10n.GetString(_Name), _NameFont, _ShadowBrush, X + ScreenManager.Size(2), _location.Y + y_dislocation + _name_dy + ScreenManager.Size(2));
            DC.DrawString(l10n.GetString(_Name), _NameFont, _NameBrush, X, _location.Y + y_dislocation + _name_dy);

            // The value is measured even when empty; the width is used only to right-align the
            // value text before the button image.
            SizeF tsize = DC.MeasureString(l10n.GetString(_Value), _ValueFont);
            if (!string.IsNullOrEmpty(_Value)) {
                if (SettingManager.TextShadow)
                    DC.DrawString(l10n.GetString(_Value), _ValueFont, _ShadowBrush,
                        location.Width - _right.Width - _btn_img.Width - (int)tsize.Width, _location.Y + y_dislocation + _value_dy + ScreenManager.Size(2));
                // The shadow is drawn at the unshifted X and the text 2 scaled pixels to the left,
                // so here too the shadow lands down and to the right of the text.
                DC.DrawString(l10n.GetString(_Value), _ValueFont, _ValueBrush,
                    location.Width - _right.Width - _btn_img.Width - (int)tsize.Width - ScreenManager.Size(2), _location.Y + y_dislocation + _value_dy);
            }
            //Рисуются границы
            AlphaAPI.DrawImageTransparent(DC, _left, new Point(0, _location.Y + y_dislocation));
            AlphaAPI.DrawImageTransparent(DC, _right, new Point(_location.Width - _right.Width, _location.Y + y_dislocation));
        }

        /// <summary>
        /// Помечен для представления?
        /// </summary>
        public bool isChanged {
            // Always true: the list treats this button as changed on every check.
            get { return true; }
        }

        /// <summary>
        /// Обновление состояния
        /// </summary>
        /// <returns>Параметр, указывающий на потребность обновления</returns>
        public bool Calculate() {
            // A button has no animation of its own, so it never asks the list for a redraw.
            return false;
        }
        /// <summary>
        /// Инициализация параметров: размер, позиция, шрифты и их размеры
        /// </summary>
        public void Initialize() {
            _NameFont = SkinManager.Parametrs[ControlsType.Names].Font;
            _ValueFont = SkinManager.Parametrs[ControlsType.Values].Font;
            _NameBrush = SkinManager.Parametrs[ControlsType.Names].Brush;
            _ValueBrush = SkinManager.Parametrs[ControlsType.Values].Brush;
            _ShadowBrush = SkinManager.Parametrs[ControlsType.Shadow].Brush;
            _transpColor = SkinManager.TransparentColor;

            // The icon is cleared first so that reinitialising after Icon is set back to None
            // drops the old picture.
            _icon = null;
            if (_iconType != PictureType.None) {
                _icon = SkinManager.GetPicture(_iconType);
            }
            // The borders must load before the centre piece, whose width is the button width minus
            // both border widths; for example 456 - 12 - 12 = 432.
            _left = SkinManager.GetPicture(PictureType.ListButtonLeft) as Bitmap;
            _right = SkinManager.GetPicture(PictureType.ListButtonRight) as Bitmap;
            _back = SkinManager.GetPicture(PictureType.ListButtonCenter, _location.Width - _left.Width - _right.Width);
            // Button height follows the skin's centre image, whatever height was set before.
            _location.Height = _back.Height;

            Graphics g = System.Drawing.Graphics.FromImage(_back);
            SizeF sizef = g.MeasureString("Test", (Font)_NameFont);
            // Vertical offset that centres one line of the name font; for example (60 - 20) / 2 =
            // 20 pixels from the top.
            _name_dy = (_location.Height - (int)sizef.Height) / 2;

            sizef = g.MeasureString("Test", (Font)_ValueFont);
            g.Dispose();
            _value_dy = (_location.Height - (int)sizef.Height) / 2;

            // Both button images are set here; Draw requires both before it draws the button
            // image.
            _btn_img = SkinManager.GetPicture(PictureType.ListBtn);
            _btn_pushed_img = SkinManager.GetPicture(PictureType.ListBtnDown);               

        }
    }
}
