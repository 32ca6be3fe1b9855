using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Helpers;

namespace Controls {
    /// <summary>
    /// Класс, определяющий список обьектов которые могут прокручиваться
    /// </summary>
    internal class ScrollingList : IControl, IDisposable {
        /// <summary>
        /// Центральная поверхность, на которой рисуются элементы
        /// </summary>
        private PictureBox _canvasForDraw;

        /// <summary>
        /// Фоновое изображение
        /// </summary>
        private Bitmap _background;

        /// <summary>
        /// Лист с компонентами для отрисовки
        /// </summary>
        private List<IScrollComponent> _items;

        /// <summary>
        /// Размер, местоположение основного канваса
        /// </summary>
        private Rectangle _location;

        /// <summary>
        /// ссылка на то что в данный момент выало в нажатое состояние
        /// </summary>
        private IScrollComponent _current_control;

        /// <summary>
        /// Аргументы для отрисовки на основном канвасе
        /// </summary>
        private PaintEventArgs _PaintEventArgs;

        /// <summary>
        /// Привязка к изменению
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Обновление произошло?
        /// </summary>
        private bool _isUpdated;

        /// <summary>
        /// Задемонстрирован элемент управления?
        /// </summary>
        private bool _visible = true;

        /// <summary>
        /// Нажата ли кнопка мыши
        /// </summary>
        private bool _isPushed;

        /// <summary>
        /// Смещение по У в основной плоскости
        /// </summary>
        private int _dislocation;

        /// <summary>
        /// Перемещение по У в основной плоскости для обработки MouseMove
        /// </summary>
        private int _temp_dislocation;

        /// <summary>
        /// Для отлавливания нажатия на кнопку
        /// </summary>
        private int _y;

        /// <summary>
        /// Определение ширины управляемого объекта
        /// </summary>
        private int _width;

        /// <summary>
        /// Определение между кнопками
        /// </summary>
        private int _spaces = ScreenManager.Size(8);

        /// <summary>
        /// Определение родителя - Формы или другого элемента панели
        /// </summary>
        private Control _parentControl;

        /// <summary>
        /// Определение типа диалога
        /// </summary>
        private ControlsType _type;

        /// <summary>
        /// Определение общего размера
        /// </summary>
        private int size;

        /// <summary>
        /// Событие инертности
        /// </summary>
        private bool _isInertion = false;

        /// <summary>
        /// Коэффициент затухания
        /// </summary>
        private double _damping = ScreenManager.Size(300);

        /// <summary>
        /// Начальная скорость анимации
        /// </summary>
        private double _inertion = 0d;

        /// <summary>
        /// Контроль начала
        /// </summary>
        private uint _current_time;

        /// <summary>
        /// Контроль перемещения
        /// </summary>
        private int _dif_y = 0;

        /// <summary>
        /// Начальная позиция для анимации
        /// </summary>
        private int _x0 = 0;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родительский элемент</param>
        /// <param name="Type">Тип диалога</param>
        public ScrollingList(Control parent, ControlsType Type) {
            // Creates the drawing surface and adds it at child index 0 so it sits at the front of
            // the parent's z-order.
            _type = Type;
            _parentControl = parent;
            _isPushed = false;
            _isChanged = true;
            _isUpdated = false;
            _dislocation = 0;

            _items = new List<IScrollComponent>();

            _canvasForDraw = new PictureBox();
            _canvasForDraw.MouseDown += new MouseEventHandler(MouseDown);
            _canvasForDraw.MouseMove += new MouseEventHandler(MouseMove);
            _canvasForDraw.MouseUp += new MouseEventHandler(MouseUp);
            _parentControl.Controls.Add(_canvasForDraw);
            _parentControl.Controls.SetChildIndex(_canvasForDraw, 0);
        }

        /// <summary>
        /// Функция очистки списка пунктов меню
        /// </summary>
        public void Clear() {
            // Cached size is reset to 0 so totalSize recomputes it.
            lock (_items) {
                size = 0;
                _items.Clear();
                GC.Collect();
                _isChanged = true;
            }
        }

        /// <summary>
        /// Определение индекса объекта в списке
        /// </summary>
        /// <param name="component">Искомый объект</param>
        /// <returns>Индекс объекта или -1</returns>
        public int GetPosition(IScrollComponent component) {
            int result = -1;
            lock (_items) {
                result = _items.IndexOf(component);
            }
            return result;
        }


        /// <summary>
        /// Добавление объекта в список
        /// </summary>
        /// <param name="component">Добавляемый объект</param>
        public void Add(IScrollComponent component) {
            lock (_items) {
                int y = 0;
                // size is reset so totalSize recomputes it with the new item.
                size = 0;
                if (_items.Count != 0)
                    y += _items[_items.Count - 1].location.Y + _items[_items.Count - 1].location.Height + _spaces;
                // Width is the skin width for this list type minus 24 scaled pixels, which leaves
                // room for the scroll bar drawn at Width - 18.
                component.location = new Rectangle(0, y, SkinManager.Parametrs[_type].Location.Width - ScreenManager.Size(24), component.location.Height);
                // Initialize runs after location is set, because the button sizes its graphics
                // from that width.
                component.Initialize();
                _items.Add(component);
            }
        }

        /// <summary>
        /// Функция удаления объекта из списка
        /// </summary>
        /// <param name="componentToRemove">Удаляемый объект</param>
        public void Remove(IScrollComponent componentToRemove) {
            lock (_items) {
                if (_items.Remove(componentToRemove)) {
                    size = 0;
                    // After a removal the items below move up to close the gap.
                    int y = 0;
                    foreach (IScrollComponent component in _items) {
                        if (component.location.Y != y) {
                            component.location = new Rectangle(component.location.X, y, component.location.Width, component.location.Height);
                            _isChanged = true;
                        }
                        y += component.location.Height + _spaces;
                        _isChanged |= component.Calculate();
                    }
                }
                // If the list is now scrolled past its shorter end, the offset is clamped to the
                // new lowest position, or to the top when the list no longer fills the view.
                if (_dislocation < 0 && _dislocation < _location.Height - totalSize()) {
                    _dislocation = Math.Min(0, _location.Height - totalSize());
                    _temp_dislocation = _dislocation;
                }
            }
        }

        /// <summary>
        /// Определение высоты всего списка
        /// </summary>
        /// <returns>Высота списка</returns>
        private int totalSize() {
            // A cached value of 0 means "recompute". For two items 60 high with 8 spacing: -8 + 68
            // + 68 = 128.
            if (size != 0) return size;
            size = -_spaces;
            foreach (IScrollComponent component in _items) {
                size += component.location.Height + _spaces;
            }
            return size;
        }

        /// <summary>
        /// Нахождение примерной начальной позиции списка
        /// </summary>
        /// <returns>Начальная позиция</returns>
        private int startPosition() {
            // Both branches return -_dislocation, the number of pixels scrolled from the top;
            // _dislocation is 0 or less.
            if (_dislocation >= 0) {
                return -_dislocation;
            } else if (_dislocation < 0) {
                return -_dislocation;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Выбор элемента списка
        /// </summary>
        /// <param name="x">X позиция курсора</param>
        /// <param name="y">Y позиция курсора</param>
        private void SelectControl(int x, int y) {
            int counter;
            lock (_items) {
                _current_control = null;
                // The search runs from last to first, and the click point is converted to list
                // space by subtracting the scroll offset.
                for (counter = _items.Count - 1; counter > -1; counter--) {
                    if (_items[counter].location.Contains(new Point(x, y - _dislocation))) {
                        _current_control = _items[counter];
                        break;
                    }
                }
            }
        }

        #region IControl Members

        /// <summary>
        /// Установка позиции- левый верхний угол
        /// </summary>
        public Point Position { set { _location.Location = value; } }

        /// <summary>
        /// Установка размера
        /// </summary>
        public Size Size { set { _location.Size = value; } }

        /// <summary>
        /// Отображение диалога с управляющими элементами
        /// </summary>
        public bool Visible { get { return _visible; } set { _visible = value; } }

        /// <summary>
        /// Возвращает местоположение управляющего элемента
        /// </summary>
        public Rectangle Location {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Обработка нажатия курсора на список
        /// </summary>
        /// <param name="sender">Основной канвас</param>
        /// <param name="e">Аргументы события</param>
        public void MouseDown(object sender, MouseEventArgs e) {
            // The press point and current offset are kept, and drag offsets are measured against
            // them.
            _isPushed = true;
            _y = e.Y;
            _temp_dislocation = _dislocation;
            _current_control = null;
            // A press during an inertial scroll only stops the motion; it does not press any item.
            if (!_isInertion) {
                SelectControl(e.X, e.Y);
                if (_current_control != null)
                    _current_control.MouseDown(e.X, e.Y, _dislocation);
            }
            _isChanged = true;
            //Для инерции
            _dif_y = _dislocation;
            // Inertia stops, and velocity sampling starts over from this point and time.
            _isInertion = false;
            _inertion = 0;
            _current_time = SystemManager.GetTickCount();
        }

        /// <summary>
        /// Обработка движения курсора при зажатой кнопке на списке
        /// </summary>
        /// <param name="sender">Основной канвас</param>
        /// <param name="e">Аргументы события</param>
        public void MouseMove(object sender, MouseEventArgs e) {
            if (!_isPushed) return;
            // A list no taller than the view does not scroll, but the offset is still clamped
            // below.
            if (totalSize() > _location.Height) {
                _dislocation = _temp_dislocation + (e.Y - _y);
            }
            // The offset is clamped to 0 down to Height - totalSize. Resetting _temp_dislocation
            // and _y makes the next drag continue from the edge rather than from the original
            // press.
            if (_dislocation > 0) {
                _dislocation = 0;
                _temp_dislocation = 0;
                _y = e.Y;
            } else if (_dislocation < 0 && _dislocation < _location.Height - totalSize()) {
                _dislocation = Math.Min(0, _location.Height - totalSize());
                _temp_dislocation = _dislocation;
                _y = e.Y;
            }
            if (_current_control != null)
                _current_control.MouseMove(e.X, e.Y, _dislocation);
            _isChanged = true;

            uint act_time = SystemManager.GetTickCount();
            // Velocity is sampled at most every 100 ms: pixels moved times 1000 over ms elapsed,
            // for example 30 px in 150 ms gives 200 px/s.
            if (act_time - _current_time > 100)
            {
                _dif_y = _dislocation - _dif_y;
                _inertion = _dif_y * 1000f / (act_time - _current_time);
                _current_time = act_time;
                _dif_y = _dislocation;
            }
        }

        /// <summary>
        /// Обработка отпускания кнопки при нажатии на списке
        /// </summary>
        /// <param name="sender">Основной канвас</param>
        /// <param name="e">Аргументы события</param>
        public void MouseUp(object sender, MouseEventArgs e) {
            _isPushed = false;
            if (_current_control != null)
                _current_control.MouseUp(e.X, e.Y, _dislocation);
            _isChanged = true;

            // The list keeps coasting on release if the last sampled velocity is not zero; _x0 and
            // the time are the start of the coast.
            _isInertion = _inertion != 0;
            _x0 = _dislocation;

            _current_time = SystemManager.GetTickCount();
        }

        /// <summary>
        /// Перерисовка компонент
        /// </summary>
        public void RedrawAll() {
            lock (_items) {
                if (_items.Count > 0) {
                    foreach (IScrollComponent component in _items) {
                        component.RedrawAll(_PaintEventArgs, _dislocation);
                    }
                    _isChanged = true;
                    _width = _items[0].location.Width;
                }
            }
            Draw();
        }

        /// <summary>
        /// Обновление поверхности для графики
        /// </summary>
        /// <returns>Возвращает параметр, указывающий на обновление</returns>
        public bool Draw() {
            
            lock (_items) {
                // While coasting, the offset is moved to this frame's position before the items
                // are drawn.
                if (_isInertion) {
                    CalculatePosition();
                    _isChanged = true;
                }

                // Items are laid out again on every frame, and the total height is cached from
                // that layout.
                int position = 0;
                foreach (IScrollComponent component in _items) {
                    if (component.location.Y != position) {
                        component.location = new Rectangle(component.location.X, position, component.location.Width, component.location.Height);
                        _isChanged = true;
                    }
                    _isChanged |= component.Calculate();
                    position += component.location.Height + _spaces;
                }
                size = position - _spaces;
            }
            // The canvas is repainted only when something changed, and Update pushes it to the
            // screen only after such a repaint.
            if (_isChanged) {
                _isChanged = false;
                DrawBackground();

                lock (_items) {
                    if (_items.Count > 0) {
                        foreach (IScrollComponent component in _items) {
                            component.Draw(_PaintEventArgs, _dislocation);
                        }

                        // The scroll bar shows only while a finger is down and the content is
                        // taller than the view. The thumb height is Height²/total, for example
                        // 300*300/600 = 150.
                        if (_isPushed && totalSize() > _location.Height) {
                            using (Graphics g = Graphics.FromImage(_canvasForDraw.Image))
                            using (SolidBrush back = new SolidBrush(SkinManager.ScrollBackColor))
                            using (SolidBrush bar = new SolidBrush(SkinManager.ScrollColor))
                            using (Pen border = new Pen(SkinManager.ScrollBorderColor)) {
                                g.FillRectangle(back, _location.Width - ScreenManager.Size(18), 0, ScreenManager.Size(12), _location.Height);
                                g.FillRectangle(bar, _location.Width - ScreenManager.Size(18), _location.Height * startPosition() / totalSize(), ScreenManager.Size(12), _location.Height * _location.Height / totalSize());
                                g.DrawRectangle(border, _location.Width - ScreenManager.Size(18), 0, ScreenManager.Size(12), _location.Height - 1);
                            }
                        }
                    }
                    _isUpdated = true;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Расчет позиции списка
        /// </summary>
        private void CalculatePosition() {
            // Motion with constant deceleration: x = x0 + v·t ∓ d·t²/2, with the sign chosen so
            // the slowdown works against the velocity.
            double time = (SystemManager.GetTickCount() - _current_time) / 1000.0;
            if (_isInertion) {
                if (_inertion > 0)
                    _dislocation = (int)(_x0 + _inertion * time - _damping * time * time / 2);
                else
                    _dislocation = (int)(_x0 + _inertion * time + _damping * time * time / 2);
                if (_inertion > 0) {
                    // Coasting stops at the moment the velocity v ∓ d·t would change sign, so the
                    // list never drifts back.
                    if (_inertion - _damping * time < 0) {
                        _isInertion = false;
                        _current_time = SystemManager.GetTickCount();
                    }
                } else {
                    if (_inertion + _damping * time > 0) {
                        _isInertion = false;
                        _current_time = SystemManager.GetTickCount();
                    }
                }
                // The list stops at either end instead of moving past it.
                if (_dislocation > 0) {
                    _dislocation = 0;
                    _temp_dislocation = 0;
                    _isInertion = false;
                    _current_time = SystemManager.GetTickCount();
                } else if (_dislocation < 0 && _dislocation < _location.Height - totalSize()) {
                    _dislocation = Math.Min(0, _location.Height - totalSize());
                    _temp_dislocation = _dislocation;
                    _isInertion = false;
                    _current_time = SystemManager.GetTickCount();
                }
            }
        }

        /// <summary>
        /// Обновление фона дря основного канваса
        /// </summary>
        private void DrawBackground() {
            // The background is shifted by the list's own position, so the part drawn on the
            // canvas matches what lies behind it on the form.
            using (Graphics g = Graphics.FromImage(_canvasForDraw.Image))
                g.DrawImage(_background, -_location.X, -_location.Y);
        }

        /// <summary>
        /// Обновления состояния списка
        /// </summary>
        public void Update() {
            if (_isUpdated) {
                // The image is assigned to itself so the PictureBox treats it as changed and
                // repaints.
                _canvasForDraw.Image = _canvasForDraw.Image;
                _canvasForDraw.Update();
                _isUpdated = false;
            }
        }

        /// <summary>
        /// Отображение списка
        /// </summary>
        public void Show() {_canvasForDraw.Show();}

        /// <summary>
        /// Сокрытие списка
        /// </summary>
        public void Hide() {_canvasForDraw.Hide();}

        /// <summary>
        /// Возвращает Bitmap отрисованного диалога
        /// </summary>
        /// <returns>Возвращает Bitmap отрисованного диалога</returns>
        public Image GetImage() { return _canvasForDraw.Image; }

        /// <summary>
        /// Инициализация списка
        /// </summary>
        public void Initialize() {
            _background = SkinManager.GetPicture(PictureType.Background);
            _location = SkinManager.Parametrs[_type].Location;
            _canvasForDraw.Size = _location.Size;
            _canvasForDraw.Location = _location.Location;
            // The canvas bitmap is created again only when its size differs; the old one is
            // disposed first, after the Graphics that drew on it.
            if (_PaintEventArgs != null) _PaintEventArgs.Graphics.Dispose();
            if (_canvasForDraw.Image == null || _canvasForDraw.Image.Size != _location.Size) {
                if (_canvasForDraw.Image != null) {
                    _canvasForDraw.Image.Dispose();
                    _canvasForDraw.Image = null;
                }
                _canvasForDraw.Image = new Bitmap(_location.Width, _location.Height);
            }
            // Every item draws through this Graphics, so it must be created again whenever the
            // bitmap is replaced.
            _PaintEventArgs = new PaintEventArgs(Graphics.FromImage(_canvasForDraw.Image), _location);

            GC.Collect();
            lock (_items) {
                foreach (IScrollComponent component in _items) {
                    // Items are initialised again for the new skin, then laid out from the top.
                    component.Initialize();
                }
            }
            AlignControls();
            GC.Collect();
        }

        /// <summary>
        /// Обнулить смещение
        /// </summary>
        public void ClearDislocation() {
            _dislocation = 0;
            _temp_dislocation = 0;
        }

        /// <summary>
        /// Выравнивание элементов списка
        /// </summary>
        public void AlignControls() {
            int y = 0;
            lock (_items) {
                foreach (IScrollComponent component in _items) {
                    component.location = new Rectangle(component.location.X, y, component.location.Width, component.location.Height);
                    y += component.location.Height + _spaces;
                }
            }
        }

        /// <summary>
        /// Освобождение занятых ресурсов списка
        /// </summary>
        public void Dispose() {
            _background = null;
            lock (_items) {
                _items.Clear();
            }
            _canvasForDraw.Image.Dispose();
            _parentControl.Controls.Remove(_canvasForDraw);
            _canvasForDraw.Dispose();
        }
        #endregion
    }
}
