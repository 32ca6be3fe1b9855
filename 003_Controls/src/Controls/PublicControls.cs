/*
 * Builds and holds the shared header Close and Back buttons and the waiting overlay. Init creates
 * them once on the canvas's parent, and every member reads the static fields it fills, so Init
 * must run first. Both buttons show the head picture as their background, offset to the top or,
 * when DownHeader is set, to the bottom strip; ReInitLocation recomputes that offset from the
 * current setting and screen height. Each read of BtnBack or BtnClose also brings that button on
 * top.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using Helpers;

namespace Controls
{
    public class PublicControls
    {
        static Button _btnClose;
        static WaitingForm _wait;
        static Button _btnBack;

        public static void Init(PictureBox canvas)
        {
            // The buttons and the overlay are placed on the canvas's parent, not on the picture
            // box itself.
            Control parent = canvas.Parent;
            _btnClose = new Button(parent, ControlsType.BtnClose);
            _btnClose.Name = "Close";
            _btnClose.Text = "btnDone";
            _btnClose.IsDisposible = false;

            _btnClose.Image = PictureType.CloseBtn;
            _btnClose.ImageDown =PictureType.CloseBtnPushed;
            _btnClose.Background = PictureType.Head;
            if (SettingManager.DownHeader)
            {
                // The offset is the screen height minus the head picture's height: a 320-pixel
                // screen with a 40-pixel head gives (0, 280), the strip the header covers at the
                // bottom.
                _btnClose.BackgroundDislocation = new Point(0, ScreenManager.ScreenHeight - SkinManager.GetPicture(PictureType.Head).Height);
            }
            else
            {
                _btnClose.BackgroundDislocation = new Point(0, 0);
            }
            // Pressing Close runs CloseApplication, and pressing Back runs GoBack; the sender
            // argument is not used by either.
            _btnClose.onClick = new ActionDelegate(CloseApplication);
            _btnClose.Hide();

            _btnBack = new Button(parent, ControlsType.BtnBack);
            _btnBack.Name = "Back";
            _btnBack.Text = "btnBack";
            _btnBack.IsDisposible = false;

            _btnBack.Image = PictureType.BackBtn;
            _btnBack.ImageDown = PictureType.BackBtnPushed;
            _btnBack.Background = PictureType.Head;
            if (SettingManager.DownHeader)
            {
                _btnBack.BackgroundDislocation = new Point(0, ScreenManager.ScreenHeight - SkinManager.GetPicture(PictureType.Head).Height);
            }
            else
            {
                _btnBack.BackgroundDislocation = new Point(0, 0);
            }
            _btnBack.onClick = new ActionDelegate(GoBack);
            _btnBack.Hide();

            _wait = new WaitingForm(canvas);
            _wait.Hide();
        }

        /// <summary>
        /// Applies the same offset rule as Init to both buttons, reading DownHeader, the screen
        /// height and the head picture again.
        /// </summary>
        public static void ReInitLocation()
        {
            if (SettingManager.DownHeader)
            {
                _btnClose.BackgroundDislocation = new Point(0, ScreenManager.ScreenHeight - SkinManager.GetPicture(PictureType.Head).Height);
            }
            else
            {
                _btnClose.BackgroundDislocation = new Point(0, 0);
            }

            if (SettingManager.DownHeader)
            {
                _btnBack.BackgroundDislocation = new Point(0, ScreenManager.ScreenHeight - SkinManager.GetPicture(PictureType.Head).Height);
            }
            else
            {
                _btnBack.BackgroundDislocation = new Point(0, 0);
            }
        }

        public static Button BtnBack
        {
            // Reading the property raises the button over the other controls each time, so every
            // read changes the stacking, not only the first.
            get{
                _btnBack.OnTop();
                return _btnBack;
            }
        }
        public static Button BtnClose
        {
            get
            {
                _btnClose.OnTop();
                return _btnClose;
            }
        }

        public static WaitingForm WaitForm
        {
            get { return _wait; }
        }

        /// <summary>
        /// Программный метод закрывающий приложение
        /// </summary>
        /// <param name="sender">Объект вызвавший событие метода</param>
        private static void CloseApplication(object sender)
        {
            // Animation and vibration are stopped first, then the window is minimized, and only
            // then does Application.Exit end the message loop.
            SlideController.StopAnimation();
            SystemManager.VibrateOff();
            SlideController.Minimize();
            Application.Exit();
        }
        private static void GoBack(object sender)
        {
            SlideController.SlideBack();
        }

    }
}
