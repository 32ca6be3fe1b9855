/*
 * Waiting screen that shows either a busy cursor or a menu holding a message and a done button.
 * Update switches the mode and texts, and UpdateControls applies the mode on each refresh. The
 * done button slides back to the start screen and sets stop, which halts that switching until
 * LoadSettings clears it.
 */
using System;
using System.Windows.Forms;
using Helpers;

namespace Controls
{
    public class WaitingForm : DrivingCanvas
    {
        private Header head;
        private ListMemo memoWait;
        private ListButton btnDone;
        private ScrollingList menu;
        private WatingCursor waitCursor;
        private bool _wait = false;
        private bool stop = false;

        private void InitializeComponent()
        {
            head = new Header(this.Canvas.Parent);
            head.Name = "Wait";
            memoWait = new ListMemo();
            btnDone = new ListButton();
            btnDone.Name = "";
            menu = new ScrollingList(this.Canvas.Parent, ControlsType.FormMenu);
            menu.Add(memoWait);
            menu.Add(btnDone);

            waitCursor = new WatingCursor(this.Canvas.Parent);

            AddControl(head);
            AddControl(waitCursor);
            AddControl(menu);
        }

        public override bool IsDispsible()
        {
            return false;
        }

        public WaitingForm(PictureBox canvas)
        {
            this.Canvas = canvas;
            InitializeComponent();
            menu.Hide();
            btnDone.onClick = GoToMain;
        }

        public void Update(bool wait, string headName, string memo,string done)
        {
            _wait = wait;
            waitCursor.Visible = _wait;
            menu.Visible = !_wait;
            head.Name = headName;
			// An empty text keeps what is shown; a new text re-aligns and redraws the menu.
			if (!string.IsNullOrEmpty(done))
			{
				btnDone.Name = done;
				menu.AlignControls();
				menu.RedrawAll();
			} 
			if (!string.IsNullOrEmpty(memo))
			{
				memoWait.Text = memo;
				menu.AlignControls();
				menu.RedrawAll();
			} 
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (!stop)
            {
                if (_wait == true)
                {
                    waitCursor.Show();
                    menu.Hide();
                }
                else
                {
                    waitCursor.Hide();
                    menu.Show();
                }
            }
        }

        /// <summary>
        /// Setting stop keeps UpdateControls from re-showing controls while the slide back runs.
        /// </summary>
        private void GoToMain(object sender)
        {
            stop = true;
            SlideController.SlideBackToStart();
            GC.Collect();
        }

        public override void LoadSettings()
        {
            stop = false;
        }


    }
}
