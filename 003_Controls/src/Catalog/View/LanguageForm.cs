/*
 * Shows a header and one list for choosing the interface language. Picking an entry saves the
 * choice, reloads the strings and rebuilds the screen so it redraws in the new language.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls;
using Helpers;

namespace Catalog.View
{
    public class LanguageForm : DrivingCanvas
    {
         private Header head;
         private ScrollingList menu;

         private ListSelect selLanguageList;

        public LanguageForm(PictureBox canvas)
            : base()
        {
            this.Canvas = canvas;
            InitializeComponent();
            selLanguageList.onChange = ChangeSelect;
        }

        /// <summary>
        /// Stops the form before the strings and controls are rebuilt, then starts it again.
        /// </summary>
        private void ChangeSelect(object sender)
        {
            SettingManager.Language = selLanguageList.SelectName;

            Stop();
            l10n.Init();
            Initialize();

            Start();
        }

        /// <summary>
        /// Selects the list entry matching the saved language, ignoring case. If nothing matches,
        /// the selection stays as it was.
        /// </summary>
        public override void LoadSettings()
        {
            for (int i = 0; i < selLanguageList.List.Count; i++)
            {
                if (SettingManager.Language.ToLower() == selLanguageList.List[i].ToLower())
                {
                    selLanguageList.SelectIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// The header title is a string key, looked up through l10n each time it is drawn.
        /// </summary>
        private void InitializeComponent()
        {
            head = new Header(Canvas.Parent);
            head.Name = "Language";

            selLanguageList = new ListSelect();
            selLanguageList.Name = "Language";
            selLanguageList.List = l10n.GetLanguageList();


            menu = new ScrollingList(Canvas.Parent, ControlsType.FormMenu);
            menu.Add(selLanguageList);

            AddControl(head);
            AddControl(PublicControls.BtnClose);
            AddControl(PublicControls.BtnBack);
            AddControl(menu);
        }

    }
}
