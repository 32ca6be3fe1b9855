using System;
using System.Windows.Forms;

namespace Touch_Themes_Launcher
{
    /// <summary>
    /// Progress window shown while the new version of Touch Themes is downloaded.
    /// </summary>
    public partial class UpdateForm : Form
    {
        public UpdateForm()
        {
            InitializeComponent();
        }
    }
}
