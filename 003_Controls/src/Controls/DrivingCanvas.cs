/*
 * Base for every screen drawn on the shared picture box. A subclass adds its controls with
 * AddControl, Start initializes them, and then a UI timer calls UpdateControls on each tick to
 * draw changed controls and push them to the screen. Drawing, stopping and disposing share the
 * locker object, so Stop and Dispose wait for a frame already in progress before they return or
 * release controls. GetImage composes a still picture of the whole screen from the background and
 * each visible control. Canvas must be set before Start or Initialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Helpers;
 
namespace Controls
{
    /// <summary>
    /// Базовый класс, определяющий работу формы
    /// </summary>
    public abstract class DrivingCanvas : IDisposable
    {
        /// <summary>
        /// Controls in the order they were added; drawing, showing and composing the image all
        /// follow this order.
        /// </summary>
        private List<IControl> _list = new List<IControl>();
        /// <summary>
        /// Объект синхронизации для обновлений контролов
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Объект синхронизации для переключения состояния формы
        /// </summary>
        private object locker2 = new object();
        /// <summary>
        /// Тип фона
        /// </summary>
        private PictureType _back = PictureType.Background;
        /// <summary>
        /// Форма на которой будут все отображаться
        /// </summary>
        private PictureBox _canvas;        
        /// <summary>
        /// Делегат на обновление изображения формы в терминальном потоке
        /// </summary>
        private UpdateDelegate _update_picture;
        /// <summary>
        /// Форма показывается
        /// </summary>
        private bool is_working = false;
        /// <summary>
        /// Ожидается остановка анимации 
        /// </summary>
        private bool is_stop = false;
        /// <summary>
        /// Нужна перерисовка формы при следующей отрисовке 
        /// </summary>
        private bool _redraw = false;        
        /// <summary>
        /// Таймер
        /// </summary>
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// Subclasses refresh their screen data here; the theme and program screens start their
        /// background loading from it.
        /// </summary>
        public abstract void LoadSettings();

        /// <summary>
        /// Загрузка формы
        /// </summary>
        public DrivingCanvas()
            : base()
        {
            timer = new System.Windows.Forms.Timer();
            // With a 3 ms interval, ticks come as fast as the UI thread allows, and one frame runs
            // on each tick.
            timer.Interval = 3;
            timer.Enabled = false;
            timer.Tick += new EventHandler(tm_Tick);
        }
        /// <summary>
        /// Отображаемый на форме фон
        /// </summary>
        public PictureBox Canvas
        {
            get
            {
                return _canvas;
            }
            set
            {
                // The value is dereferenced at once, so it must not be null; the background
                // picture is applied immediately.
                _canvas = value;
                _canvas.Image = SkinManager.GetPicture(_back);
            }
        }

        void tm_Tick(object sender, EventArgs e)
        {
            // The timer is paused while the frame runs, so the next interval counts only from the
            // end of a slow frame.
            timer.Enabled = false;
            UpdateControls();
            timer.Enabled = true;
        }
        /// <summary>
        /// Тип фона
        /// </summary>
        public PictureType Background
        {
            get { return _back; }
            set { _back = value; }
        }


        /// <summary>
        /// Запуск формы
        /// </summary>
        public void Start()
        {
            Loger.WriteToLog(Thread.CurrentThread.ManagedThreadId. ToString() + " DrivingCanvas start");
            // Controls read their skin data before the canvas is marked working, and then every
            // control is forced to redraw.
            Initialize();
            this.is_working = true;
            foreach (IControl ctrl in _list)
                ctrl.RedrawAll();
            // Setting _redraw makes the first UpdateControls push every control to the screen,
            // even one whose Draw reported no change.
            this._redraw = true;
            UpdateControls();
            timer.Enabled = true;
        }

        /// <summary>
        /// Инициализация компонентов
        /// </summary>
        public void Initialize()
        {
            _canvas.Image = SkinManager.GetPicture(_back);
            foreach (IControl ctrl in this._list)
                ctrl.Initialize();
        }

        /// <summary>
        /// Остановка канвы
        /// </summary>
        public void Stop()
        {
            timer.Enabled = false;
            // A repeated Stop returns here without touching the lock.
            if (!is_working) return;
            is_working = false;
            // Taking and releasing the lock with an empty body blocks until a frame already inside
            // UpdateControls has finished, so the caller continues only after drawing has ended.
            lock (locker)
            {
            }
        }



        /// <summary>
        /// Рисование всех объектов на форме
        /// </summary>
        /// <returns></returns>
        private bool DrawControls()
        {
            // Every control is drawn even after one reports a change, because |= does not
            // short-circuit. The result is true when any control changed.
            bool res = false;
            foreach (IControl ctrl in this._list)
                res |= ctrl.Draw();
            return res;
        }

        /// <summary>
        /// Добавляет контрол на форму
        /// </summary>
        /// <param name="newControl"></param>
        public void AddControl(IControl newControl)
        {
            this._list.Add(newControl);
        }

        /// <summary>
        /// Обновление одного кадра анимации
        /// </summary>
        public virtual void UpdateControls()
        {
            lock (locker)
            {
                if (this.is_working)
                    foreach (IControl ctrl in this._list)
                        if (ctrl.Draw() || this._redraw)
                            ctrl.Update();
                // The flag is cleared on every frame, so a forced redraw lasts exactly one frame.
                this._redraw = false;
            }
        }
        /// <summary>
        /// Показывает форму
        /// </summary>
        public void Show()
        {
            foreach (IControl obj in this._list)
            {
                // Each control's own Visible flag decides whether it is shown or hidden.
                if (obj.Visible)
                {
                   obj.Show();
                }
                else
                {
                   obj.Hide();
                }
            }            
        }
        /// <summary>
        /// скрывает форму
        /// </summary>
        public void Hide()
        {
            foreach (IControl obj in this._list)
            {
                obj.Hide();
            }
        }

        /// <summary>
        /// Получает изображение формы
        /// </summary>
        /// <returns></returns>
        public Image GetImage()
        {
            Image background = SkinManager.GetPicture(_back);
            // Drawing goes onto a new bitmap copy, so the skin's background picture itself is left
            // unchanged.
            Bitmap res = new Bitmap(background);
            foreach (IControl obj in this._list)
            {
                if (obj.Visible)
                {
                    // RedrawAll makes each visible control render its current state before its
                    // image is copied in at its own location; hidden controls are left out of the
                    // picture.
                    obj.RedrawAll();
                    Image img = obj.GetImage();
                    if (img != null)
                        using (Graphics g = Graphics.FromImage(res))
                            g.DrawImage(img, obj.Location.X, obj.Location.Y);
                }
            }
            return res;
        }

        /// <summary>
        /// Возвращает true если контрол пуст, false что-то еще содержит
        /// </summary>
        public virtual bool IsDispsible()
        {
            // The base screen always reports true.
            return true;
        }


        /// <summary>
        /// Закрывает форму освобождая все ресурсы
        /// </summary>
        public virtual void Dispose()
        {
            // Stop first halts the timer and waits for a running frame. Then the controls are
            // hidden, disposed and removed under the same lock, so no frame can use them while
            // they are released.
            Stop();
            lock (locker)
            {
                Hide();
                foreach (IControl ctrl in _list)
                    ctrl.Dispose();
                _list.Clear();
            }
        }
    }
}
