/*
 * Hosts the single full-screen window of the app. The constructor builds a picture box that fills
 * the window, then prepares logging, skins, strings and the shared canvas controls on that box. It
 * records any newer version the site reports and then starts the themes canvas. Any exception
 * during this startup stops the slide animation, is logged and ends the application.
 */
using System;

namespace Catalog
{
	public class WMForm : System.Windows.Forms.Form
	{
		System.ComponentModel.IContainer components = null;

		public WMForm()
		{
			InitializeComponent();
			try
			{
				Helpers.Loger.SendLogFile();
				Helpers.SkinManager.Init();
				Helpers.l10n.Init();
				// Both initializers take the same picture box, so every canvas later draws onto
				// the one surface created in InitializeComponent.
				global::Controls.PublicControls.Init(pictureBox);
				global::Controls.FormFactory.Init(pictureBox);
				string version = "";
				string md5 = "";
				string size = "";
				string link = "";
				Helpers.Loger.WriteToLog("StartTheme = " + Catalog.Model.ContentManager.SetupTheme());
				Helpers.SettingManager.Version = Helpers.SettingManager.Version;
				version = Helpers.WebProvider.GetLastVersion("Catalog", ref link, ref size, ref md5, 10000);
				// Version data are stored only when the site answered with a non-empty version;
				// otherwise the settings keep their earlier values. A size that is not an integer
				// throws here and ends startup through the catch below.
				if (!string.IsNullOrEmpty(version))
				{
					Helpers.SettingManager.VersionOnSite = version;
					Helpers.SettingManager.LinkOnNewVersion = link;
					Helpers.SettingManager.VersionOnSiteMD5 = md5;
					Helpers.SettingManager.VersionOnSiteSize = int.Parse(size);
				}
				// MainForm is registered first, and only then is ThemesForm started as the visible
				// canvas on the picture box.
				global::Controls.SlideController.AddCanvas(global::Controls.FormType.MainForm, global::Controls.Direction.Down);
				Helpers.SettingManager.ThemsStartPage = true;
				global::Controls.SlideController.StartCanvas(global::Controls.FormType.ThemesForm, pictureBox);
				// A newer version on the site opens the update screen over the themes.
				if (Helpers.Version.TestVersion())
					global::Controls.SlideController.SlideTo(global::Controls.FormType.UpdateForm, global::Controls.Direction.Right);
			}
			catch (Exception ex)
			{
				global::Controls.SlideController.StopAnimation();
				Helpers.Loger.WriteToLog(ex);
				System.Windows.Forms.Application.Exit();
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WMForm));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(240, 320);
			// 
			// WMForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.Controls.Add(this.pictureBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "WMForm";
			this.Text = "Touch Themes";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}
		#endregion
		private System.Windows.Forms.PictureBox pictureBox;
	}
}
