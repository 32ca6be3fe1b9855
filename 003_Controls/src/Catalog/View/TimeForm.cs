/*
 * Lets the user choose how often content changes automatically and turn automatic change on or
 * off. The constructor builds a fixed list of intervals in minutes, turns each into a localized
 * label for the selector and preselects the entry equal to SettingManager.ChangeTime. Both the
 * selector and the check box call SaveNewValue. It stores the two settings and either schedules
 * the change through ContentManager or, when WebProvider reports no registration, turns automatic
 * change off and shows the nag screen.
 */
#region using directives
using System.Collections.Generic;
using System.Windows.Forms;
using Controls;
using Helpers;
using Catalog.Model;
#endregion

namespace Catalog.View
{
    public class TimeForm : DrivingCanvas
    {
        #region Private Variables

        List<int> timeList;
        ListSelect timeSel;
        ListCheckBox chAutochange;
        ScrollingList menu;
        Header head;

        #endregion

        public TimeForm(PictureBox canvas)
        {
            Canvas = canvas;
            ((Form)Canvas.Parent).WindowState = FormWindowState.Maximized;
            InitializeComponent();

            // Intervals in minutes are 2, 5, 10, 15, 30, 60, 90, 180, 360, 720 and 1440; the
            // selector's indexes map one to one onto this list.
            timeList = new List<int>();
            timeList.Add(2);
            timeList.Add(5);
            timeList.Add(10);
            timeList.Add(15);
            timeList.Add(30);
            timeList.Add(60);
            timeList.Add(60 + 30);
            timeList.Add(60 * 3);
            timeList.Add(60 * 6);
            timeList.Add(60 * 12);
            timeList.Add(60 * 24);


            // If the saved ChangeTime matches none of the entries, index stays 0 and the 2-minute
            // entry is shown.
            int index = 0, i = 0;
            timeSel = new ListSelect();
            timeSel.Name = "timeSel";
            List<string> list = new List<string>();
            foreach (int time in timeList)
            {
                if (SettingManager.ChangeTime == time)
                    index = i;
                i++;
                list.Add(GetTime(time));
            }
            timeSel.List = list;
            timeSel.SelectIndex = index;
            timeSel.onChange = new ActionDelegate(this.SaveNewValue);
            chAutochange.onChange = new ActionDelegate(this.SaveNewValue);
            menu.Add(timeSel);
        }

        #region Events
        void SaveNewValue(object param)
        {
            SettingManager.ChangeTime = timeList[timeSel.SelectIndex];
            SettingManager.AutoChange = chAutochange.Checked;
            // Both values are saved before the registration check, so for an unregistered user
            // ChangeTime keeps the new choice while AutoChange is reset to false.
            if (WebProvider.IsNotRegistred())
            {
                SettingManager.AutoChange = false;
                chAutochange.Checked = false;
                SlideController.SlideTo(FormType.NagScreenForm, Direction.Right);
                return;
            }
            ContentManager.SetupAutoChange();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Splits minutes into hours and a remainder. For 90 this gives h = 1 and m = 30, producing
        /// 1 hour 30 minute with localized words; 60 gives 1 hour followed by a trailing space.
        /// </summary>
        string GetTime(int min)
        {
            int m = min % 60;
            int h = min / 60;
            string res = "";
            if (m > 0)
                res = m + " " + l10n.GetString("minute");
            if (h > 0)
                res = h + " " + l10n.GetString("hour") + " " + res;
            return res;
        }
        #endregion

        #region Visibled Methods
        public override void LoadSettings()
        {
            chAutochange.Checked = SettingManager.AutoChange;
        }

        #endregion

        private void InitializeComponent()
        {
            head = new Header(Canvas.Parent);
            head.Name = "Rotation";

            chAutochange = new ListCheckBox();
            chAutochange.Name = "Rotation";

            menu = new ScrollingList(Canvas.Parent, ControlsType.FormMenu);
            menu.Add(chAutochange);

            AddControl(head);
            AddControl(PublicControls.BtnClose);
            AddControl(PublicControls.BtnBack);
            AddControl(menu);

        }
    }
}
