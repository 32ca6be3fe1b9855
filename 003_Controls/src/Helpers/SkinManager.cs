/*
 * Resolves the active skin folder from registry entries, loads its images for the current screen
 * type, scales them and caches them by PictureType. Init must run first: it rebuilds the skin
 * list, empties the caches and creates the Skin whose control parameters the color properties and
 * HaveDownSkin read. GetPicture is the entry point; on a cache miss it converts the size argument
 * and dispatches through LoadPicture to a loader. Each loader reads files with LoadImage, resizes
 * them and stores the result. Composite pictures are tiled from pieces, and shadow variants come
 * from blending black over a copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using Controls;

namespace Helpers
{
    public class SkinManager
    {
        #region Fields
        private static Skin _skin;
        /// <summary>
        /// Bitmaps handed out by GetPicture stay in this cache and are returned again, so a caller
        /// that disposes one breaks later users of that type.
        /// </summary>
        private static Dictionary<PictureType, Bitmap> _pictureList = new Dictionary<PictureType, Bitmap>();
        /// <summary>
        /// Skin name mapped to its folder path, filled from the registry by Init.
        /// </summary>
        private static Dictionary<string, string> _skinList = new Dictionary<string, string>();
        private static List<Bitmap> _digitsShadowList = null;
        private static List<Bitmap> _watingList = null;
        #endregion

        #region Methods
        public static string GetSkinPath()
        {
            // Falls back to the Default skin, then to whichever entry enumerates first, and writes
            // the choice back into the setting. With no entries at all, the indexer below throws
            // KeyNotFoundException.
            if (!_skinList.ContainsKey(SettingManager.Skin)) SettingManager.Skin = "Default";
            if (!_skinList.ContainsKey(SettingManager.Skin) && _skinList.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in _skinList)
                {
                    SettingManager.Skin = pair.Key;
                    break;
                }
            }
            return _skinList[SettingManager.Skin];
        }

        /// <summary>
        /// Names only, in the dictionary's enumeration order.
        /// </summary>
        public static List<string> GetSkinList()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> pair in _skinList)
            {
                list.Add(pair.Key);
            }
            return list;
        }

        public static void Init()
        {
            _skinList.Clear();
            // CreateSubKey opens the key or creates it empty, so a missing catalog yields no skins
            // rather than a null key.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog\Skin");
            foreach (string name in key.GetValueNames())
            {
                // Embedded NUL characters are stripped from both the name and the path.
                _skinList.Add(name.Replace("\0", ""), ((string)key.GetValue(name)).Replace("\0", ""));
            }
            key.Close();
            key = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog Skin");
            foreach (string name in key.GetValueNames())
            {
                // Entries under the first key win; this key only adds names not yet present.
                if (!_skinList.ContainsKey(name.Replace("\0", "")))
                {
                    _skinList.Add(name.Replace("\0", ""), ((string)key.GetValue(name)).Replace("\0", ""));
                }

            }
            key.Close();

            // Cached pictures are dropped so the next GetPicture reloads them from the new skin.
            // The shadow list is disposed and nulled so GetDigitsShadowList rebuilds it.
            _pictureList.Clear();
            if (_digitsShadowList != null)
            {
                foreach (Bitmap pict in _digitsShadowList) { pict.Dispose(); }
                _digitsShadowList.Clear();
            }

            _digitsShadowList = null;
            _skin = new Skin();
            _skin.Init();
            GC.Collect();
        }


        /// <summary>
        /// Valid only after Init has created _skin.
        /// </summary>
        public static Dictionary<ControlsType, Skin.ControlParam> Parametrs
        {
            get
            {
                return _skin.ControlsParam;
            }
        }

        /// <summary>
        /// True when the skin defines a HeaderClockDown entry.
        /// </summary>
        public static bool HaveDownSkin()
        {
            return Parametrs.ContainsKey(ControlsType.HeaderClockDown);
        }

        /// <summary>
        /// Looks first for a screen-specific copy in an S or W subfolder of the skin, then in the
        /// skin root, and returns null when neither exists. Example: path \back.png on a square
        /// screen tries skin\S\back.png, then skin\back.png.
        /// </summary>
        private static Bitmap LoadImage(string path)
        {
            switch (ScreenManager.DeviceResolution)
            {
                case ScreenType.Square:
                    if (File.Exists(GetSkinPath() + @"\S" + path))
                    {
                        Bitmap bmp = new Bitmap(File.OpenRead(GetSkinPath() + @"\S" + path));
                        return bmp;
                    }
                    break;
                case ScreenType.Wide:
                    if (File.Exists(GetSkinPath() + @"\W" + path))
                    {
                        Bitmap bmp = new Bitmap(File.OpenRead(GetSkinPath() + @"\W" + path));
                        return bmp;
                    }
                    break;
                default:
                    break;
            }
            if (File.Exists(GetSkinPath() + path))
            {
                Bitmap bmp = new Bitmap(File.OpenRead(GetSkinPath() + path));
                return bmp;
            }

            return null;
        }

        /// <summary>
        /// Keeps the aspect ratio with integer math: a 200x100 image resized to width 150 gives
        /// 150*100/200 = 75 rows. The source is disposed, so only the returned bitmap may be used.
        /// When the width already matches, the same object comes back undisposed.
        /// </summary>
        public static Bitmap ResizePicture(Bitmap bmp, int Width)
        {
            if (bmp.Width == Width) return bmp;
            int Height = Width * bmp.Height / bmp.Width;
            Bitmap res = new Bitmap(Width, Height);
            Graphics gr = Graphics.FromImage(res);
            gr.DrawImage(bmp, new Rectangle(0, 0, res.Width, res.Height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            gr.Dispose();
            bmp.Dispose();
            return res;
        }

        public static Bitmap ResizePicture(Bitmap bmp)
        {
            if (bmp == null) return null;
            // When Size maps 2 to 2, the bitmap is returned unchanged. Otherwise each dimension is
            // passed through Size and the source is disposed.
            if (ScreenManager.Size(2) == 2) return bmp;
            Bitmap res = new Bitmap(ScreenManager.Size(bmp.Width), ScreenManager.Size(bmp.Height));
            Graphics gr = Graphics.FromImage(res);
            gr.DrawImage(bmp, new Rectangle(0, 0, res.Width, res.Height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            gr.Dispose();
            bmp.Dispose();
            return res;
        }

        /// <summary>
        /// Removes only the requested key before loading. Paired types, such as a button and its
        /// pushed state, share one loader that fills both keys, so a later request for the partner
        /// finds it cached.
        /// </summary>
        private static void LoadPicture(PictureType type, int param)
        {
            if (_pictureList.ContainsKey(type))
                _pictureList.Remove(type);
            switch (type)
            {
                case PictureType.Background:
                    LoadBackground(param);
                    break;
                case PictureType.ShadowBackground:
                    LoadShadowBackground(param);
                    break;
                case PictureType.DigitsLeft:
                    LoadDigitsLeft(param);
                    break;
                case PictureType.DigitsRight:
                    LoadDigitsRight(param);
                    break;
                case PictureType.DigitsNumber:
                    LoadDigitsNumber(param);
                    break;
				case PictureType.DigitsNumberUnderGlass:
					LoadDigitsNumber(param);
					break;
                case PictureType.Head:
                    LoadHeader(param);
                    break;
                case
            PictureType.SettingsBtn:
                    LoadSettingsBtn(param);
                    break;
                case PictureType.SettingsBtnPushed:
                    LoadSettingsBtn(param);
                    break;
                case PictureType.CloseBtn:
                    LoadCloseBtn(param);
                    break;
                case PictureType.CloseBtnPushed:
                    LoadCloseBtn(param);
                    break;
                case PictureType.BackBtn:
                    LoadBackBtn(param);
                    break;
                case PictureType.BackBtnPushed:
                    LoadBackBtn(param);
                    break;
                case
            PictureType.ListButtonLeft:
                    LoadListButtonLeft(param);
                    break;
                case PictureType.ListButtonRight:
                    LoadListButtonRight(param);
                    break;
                case
            PictureType.ListButtonCenter:
                    LoadListButtonCenter(param);
                    break;
                case
            PictureType.CheckBoxOn:
                    LoadCheckBox(param);
                    break;
                case PictureType.CheckBoxOff:
                    LoadCheckBox(param);
                    break;
                case PictureType.ListBtn:
                    LoadListBtn(param);
                    break;
                case PictureType.ListBtnDown:
                    LoadListBtn(param);
                    break;
                case PictureType.ListSelectOn:
                    LoadListSelectOn(param);
                    break;
                case PictureType.Slider:
                    LoadSlider(param);
                    break;
                case PictureType.Arrow:
                    LoadArrow(param);
                    break;
                case PictureType.Icon:
                    LoadIcon(param);
                    break;
                case PictureType.IconMini:
                    LoadIcon(param);
                    break;
                case PictureType.ProgtamsIcon:
                    LoadIcon(param);
                    break;
                case PictureType.DigBtn:
                    LoadDigBtn(param);
                    break;
                case PictureType.DigBtnPushed:
                    LoadDigBtn(param);
                    break;
                case PictureType.Dir:
                    LoadDir(param);
                    break;
                case PictureType.ActiveAlarm:
                    LoadAlarm(param);
                    break;
                case PictureType.PassiveAlarm:
                    LoadAlarm(param);
                    break;
                case PictureType.BtnSnooze:
                    LoadSnooze(param);
                    break;
                case PictureType.BtnSnoozePuched:
                    LoadSnooze(param);
                    break;
                case PictureType.BtnPurchase:
                    LoadPurchase(param);
                    break;
                case PictureType.BtnPurchasePuched:
                    LoadPurchase(param);
                    break;
                case PictureType.BtnMoreSnooze:
                    LoadSnooze(param);
                    break;
                case PictureType.BtnMoreSnoozePuched:
                    LoadSnooze(param);
                    break;
                case PictureType.RollBack:
                    LoadRollBack(param);
                    break;
                case PictureType.MinuteLabel:
                    LoadMinLabel(param);
                    break;
                case PictureType.HourLabel:
                    LoadHourLabel(param);
                    break;
                default:
                    break;
            }
        }

        private static void LoadMinLabel(int param)
        {
            _pictureList.Add(PictureType.MinuteLabel, ResizePicture(LoadImage(@"\lblMin.png")));
        }

        private static void LoadHourLabel(int param)
        {
            _pictureList.Add(PictureType.HourLabel, ResizePicture(LoadImage(@"\lblHour.png")));
        }

        private static void LoadRollBack(int param)
        {
            _pictureList.Add(PictureType.RollBack, ResizePicture(LoadImage(@"\rollBack.png")));
        }

        private static void LoadDigitsNumber(int param)
        {
            _pictureList.Add(PictureType.DigitsNumber, ResizePicture(LoadImage(@"\digits.png")));
			// Both digit strips load together, so a request for either type fills the two keys.
			_pictureList.Add(PictureType.DigitsNumberUnderGlass, ResizePicture(LoadImage(@"\glassdigits.png")));
        }

        private static void LoadPurchase(int param)
        {
            _pictureList.Add(PictureType.BtnPurchase, ResizePicture(LoadImage(@"\btnPurchase.png")));
            _pictureList.Add(PictureType.BtnPurchasePuched, ResizePicture(LoadImage(@"\btnPurchasePushed.png")));
        }

        private static void LoadSnooze(int param)
        {
            _pictureList.Add(PictureType.BtnSnooze, ResizePicture(LoadImage(@"\btnSnooze.png")));
            _pictureList.Add(PictureType.BtnSnoozePuched, ResizePicture(LoadImage(@"\btnSnoozePushed.png")));
            _pictureList.Add(PictureType.BtnMoreSnooze, ResizePicture(LoadImage(@"\btnSnoozeMore.png")));
            _pictureList.Add(PictureType.BtnMoreSnoozePuched, ResizePicture(LoadImage(@"\btnSnoozeMorePushed.png")));
        }

        private static void LoadAlarm(int param)
        {
            _pictureList.Add(PictureType.ActiveAlarm, ResizePicture(LoadImage(@"\active_alarm.png")));
            _pictureList.Add(PictureType.PassiveAlarm, ResizePicture(LoadImage(@"\passive_alarm.png")));
        }

        private static void LoadDir(int param)
        {
            _pictureList.Add(PictureType.Dir, ResizePicture(LoadImage(@"\Dir.png")));
        }

        private static void LoadDigBtn(int param)
        {
            _pictureList.Add(PictureType.DigBtn, ResizePicture(LoadImage(@"\btnDig.png")));
            _pictureList.Add(PictureType.DigBtnPushed, ResizePicture(LoadImage(@"\btnDigPushed.png")));
        }

        private static void LoadSettingsBtn(int param)
        {
            _pictureList.Add(PictureType.SettingsBtn, ResizePicture(LoadImage(@"\btnSettings.png")));
            _pictureList.Add(PictureType.SettingsBtnPushed, ResizePicture(LoadImage(@"\btnSettingsPushed.png")));
        }

        private static void LoadIcon(int param)
        {
            _pictureList.Add(PictureType.Icon, ResizePicture(LoadImage(@"\icon.png")));
            _pictureList.Add(PictureType.IconMini, ResizePicture(LoadImage(@"\icon_mini.png")));
            _pictureList.Add(PictureType.ProgtamsIcon, ResizePicture(LoadImage(@"\program_icon.png")));
        }

        private static void LoadArrow(int param)
        {
            _pictureList.Add(PictureType.Arrow, ResizePicture(LoadImage(@"\arrow.png")));
        }

        private static void LoadSlider(int param)
        {
            _pictureList.Add(PictureType.Slider, ResizePicture(LoadImage(@"\slider.png")));
        }
        
        private static Bitmap tmpBmp = null;
        private static void LoadShadowBackground(int param)
        {
            // Reads Background through the cache, loading and scaling it first if needed.
            Bitmap bmp = GetPicture(PictureType.Background);

            // When the skin turns the shadow off, the same Bitmap object is stored under both
            // keys.
            if (Parametrs.ContainsKey(ControlsType.BackgroundShadow) && !(bool)Parametrs[ControlsType.BackgroundShadow].BoolParam)
            {
                _pictureList.Add(PictureType.ShadowBackground, bmp);
            }
            else
            {
                // A black copy of the background is blended at alpha 160 over a second copy,
                // giving a darkened picture of the same size.
                Bitmap tmpBmp = new Bitmap(bmp);
                Graphics g = Graphics.FromImage(tmpBmp);
                g.Clear(Color.Black);

                Bitmap resBmp = new Bitmap(bmp);
                Graphics g1 = Graphics.FromImage(resBmp);
                AlphaAPI.DrawAlpha(g1, tmpBmp, new Point(0, 0), 160);
                g1.Dispose();
                g.Dispose();
                tmpBmp.Dispose();
                _pictureList.Add(PictureType.ShadowBackground, resBmp);
            }
        }

        private static void LoadBackBtn(int param)
        {
            _pictureList.Add(PictureType.BackBtn, ResizePicture(LoadImage(@"\btnBack.png")));
            _pictureList.Add(PictureType.BackBtnPushed, ResizePicture(LoadImage(@"\btnBackPuched.png")));
        }

        private static void LoadListSelectOn(int param)
        {
            _pictureList.Add(PictureType.ListSelectOn, ResizePicture(LoadImage(@"\yes.png")));
        }

        private static void LoadListBtn(int param)
        {
            _pictureList.Add(PictureType.ListBtn, ResizePicture(LoadImage(@"\move.png")));
            _pictureList.Add(PictureType.ListBtnDown, ResizePicture(LoadImage(@"\move_pushed.png")));
        }

        private static void LoadCheckBox(int param)
        {
            _pictureList.Add(PictureType.CheckBoxOn, ResizePicture(LoadImage(@"\on.png")));
            _pictureList.Add(PictureType.CheckBoxOff, ResizePicture(LoadImage(@"\off.png")));
        }

        private static void LoadListButtonCenter(int param)
        {
            // Tiles c.png across param pixels before scaling. Example: param 100 with a 30-pixel
            // tile draws at x 0, 30, 60 and 90, and the last tile is clipped at the edge.
            Bitmap bmpC = LoadImage(@"\c.png");

            Bitmap resBmp = new Bitmap(param, bmpC.Height);
            Graphics gr = Graphics.FromImage(resBmp);
            for (int i = 0; i < param; i += bmpC.Width)
            {
                gr.DrawImage(bmpC, i, 0);
            }
            gr.Dispose();
            bmpC.Dispose();
            // The tiled strip is scaled afterwards and disposed by ResizePicture unless Size
            // leaves it unchanged.
            _pictureList.Add(PictureType.ListButtonCenter, ResizePicture(resBmp));
        }

        private static void LoadListButtonRight(int param)
        {
            _pictureList.Add(PictureType.ListButtonRight, ResizePicture(LoadImage(@"\r.png")));
        }

        private static void LoadListButtonLeft(int param)
        {
            _pictureList.Add(PictureType.ListButtonLeft, ResizePicture(LoadImage(@"\l.png")));
        }

        private static void LoadCloseBtn(int param)
        {
            _pictureList.Add(PictureType.CloseBtn, ResizePicture(LoadImage(@"\btnClose.png")));
            _pictureList.Add(PictureType.CloseBtnPushed, ResizePicture(LoadImage(@"\btnClosePush.png")));
        }

        private static void LoadHeader(int param)
        {
            // DownHeader picks the image variant, but the cache key is the same either way. A
            // change of setting only shows after Init drops the cached header.
            if (SettingManager.DownHeader)
            {
                _pictureList.Add(PictureType.Head, ResizePicture(LoadImage(@"\headerD.png")));
            }
            else
            {
                _pictureList.Add(PictureType.Head, ResizePicture(LoadImage(@"\header.png")));
            }
        }

        private static void LoadBackground(int param)
        {
            _pictureList.Add(PictureType.Background, ResizePicture(LoadImage(@"\back.png")));
        }

        private static void LoadDigitsRight(int param)
        {
            Bitmap center = LoadImage(@"\rightcenter.png");
            Bitmap background = LoadImage(@"\right.png");
            // The height comes from param, so this needs the positive value passed through the
            // two-argument GetPicture.
            Bitmap dig = new Bitmap(center.Width, param);
            Graphics g = Graphics.FromImage(dig);
            // The background piece is drawn every 2 rows, then the center piece is centred
            // vertically. Example: param 100 and a 40-pixel center give y = 30.
            for (int i = 0; i < param; i += 2)
            {
                g.DrawImage(background, 0, i);
            }
            g.DrawImage(center, 0, (param - center.Height) / 2);
            g.Dispose();
            center.Dispose();
            background.Dispose();

            _pictureList.Add(Controls.PictureType.DigitsRight, ResizePicture(dig));
        }

        private static void LoadDigitsLeft(int param)
        {
            // Same composition as LoadDigitsRight, using the left-hand images.
            Bitmap center = LoadImage(@"\leftcenter.png");
            Bitmap background = LoadImage(@"\left.png");
            Bitmap dig = new Bitmap(center.Width, param);
            Graphics g = Graphics.FromImage(dig);
            for (int i = 0; i < param; i += 2)
            {
                g.DrawImage(background, 0, i);
            }
            g.DrawImage(center, 0, (param - center.Height) / 2);
            g.Dispose();
            center.Dispose();
            background.Dispose();

            _pictureList.Add(Controls.PictureType.DigitsLeft, ResizePicture(dig));
        }

        public static string GetClockNumberPath(int num)
        {
            // Negative numbers select the colon image, without checking that the file exists.
            if (num < 0) return GetSkinPath() + "\\Clock\\colon.png";
            if (File.Exists(GetSkinPath() + string.Format("\\Clock\\{0}.png", num)))
            {
                return GetSkinPath() + string.Format("\\Clock\\{0}.png", num);
            }
            else
            {
                // Digits missing from the current skin come from the Default skin, which must be
                // registered.
                return _skinList["Default"] + string.Format("\\Clock\\{0}.png", num);
            }
        }

        public static Bitmap GetPicture(PictureType type)
        {
            return GetPicture(type, -1);
        }

        public static Bitmap GetPicture(PictureType type, int param)
        {
            try
            {
                // The size argument is converted before loading. Example: if Size(2) returned 3,
                // param 300 becomes 600/3 = 200. The default -1 stays -1 when Size(2) is 2.
                if (!_pictureList.ContainsKey(type))
                {
                    int p = param * 2 / ScreenManager.Size(2);
                    LoadPicture(type, p);
                }
                return _pictureList[type];
            }
            catch (System.Exception err)
            {
                // Any exception while loading is logged and the application is told to exit; the
                // caller still receives null.
                Loger.WriteToLog(err);
                System.Windows.Forms.Application.Exit();
            }
            return null;

        }

        public static List<Bitmap> GetDigitsShadowList(Bitmap dig, int ShadowsCount)
        {
            // Built once from the first dig and ShadowsCount. Later calls return the cached list
            // whatever they pass, until Init clears it.
            if (_digitsShadowList == null)
            {
                Graphics g1 = Graphics.FromImage(dig);

                Bitmap tmpBmp = new Bitmap(dig.Width, dig.Height);
                Graphics g = Graphics.FromImage(tmpBmp);
                g.Clear(Color.Black);
                _digitsShadowList = new List<Bitmap>();
                for (int i = 1; i <= ShadowsCount; i++)
                {
                    Bitmap shadow = new Bitmap(dig);
                    // Black is blended at 255 - 255 / count * i with integer division: a count of
                    // 5 gives 204, 153, 102, 51 and 0. A count of 0 or less yields an empty list.
                    using (Graphics gs = Graphics.FromImage(shadow))
                        AlphaAPI.DrawAlpha(gs, tmpBmp, new Point(0, 0), (byte)(255 - 255 / ShadowsCount * i));
                    _digitsShadowList.Add(shadow);
                }
                g1.Dispose();
                g.Dispose();
                tmpBmp.Dispose();
            }
            return _digitsShadowList;
        }

        public static List<Bitmap> GetWatingList()
        {
            // The eight frames star1 to star8 load once; Init does not reset this list.
            if (_watingList == null)
            {
                _watingList = new List<Bitmap>();
                for (int i = 1; i < 9; i++)
                {
                    _watingList.Add(ResizePicture(LoadImage(string.Format(@"\star{0}.png", i.ToString()))));
                }
            }
            return _watingList;
        }
        #endregion

        #region Properties
        /// <summary>
        /// A fixed color, independent of the skin.
        /// </summary>
        public static Color TransparentColor
        {
            get
            {
                return Color.FromArgb(255, 0, 255);
            }
        }

        public static Color ScrollBorderColor
        {
            get
            {
                // Each scroll color falls back to a fixed default when the skin has no entry for
                // it: black border, gray bar and white back.
                if (Parametrs.ContainsKey(ControlsType.ScrollBorderColor))
                {
                    return Parametrs[ControlsType.ScrollBorderColor].Color;
                }
                else
                    return Color.Black;
            }
        }

        public static Color ScrollColor
        {
            get
            {
                if (Parametrs.ContainsKey(ControlsType.ScrollColor))
                {
                    return Parametrs[ControlsType.ScrollColor].Color;
                }
                else
                    return Color.Gray;

            }
        }

        public static Color ScrollBackColor
        {
            get
            {
                if (Parametrs.ContainsKey(ControlsType.ScrollBackColor))
                {
                    return Parametrs[ControlsType.ScrollBackColor].Color;
                }
                else
                    return Color.White;
            }
        }
        #endregion
    }
}
