/*
 * Builds the table of per-control layout, font and colour from skin XML files. Init waits for the
 * main skin.xml and loads it with alignment-aware placement. It then overlays a Square or Wide
 * variant when one exists, whose entries replace whole entries for their type and use plain
 * placement. LoadFromFile reads the XML as a flat stream of elements into a ControlDescription,
 * which becomes a ControlParam when the next one starts or the file ends. With the header at the
 * bottom, RelcateControls then shifts most controls up and swaps in the bottom variants of the
 * header controls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Controls;
using System.Threading;

namespace Helpers
{
    public class Skin
    {
        /// <summary>
        /// Keyed by control type; after loading, the last definition read for a type across all
        /// files is the one kept.
        /// </summary>
        public Dictionary<ControlsType, ControlParam> ControlsParam;

        public Skin()
        {
            ControlsParam = new Dictionary<ControlsType, ControlParam>();
        }

        public void Init()
        {
            string str = "";
            str = SkinManager.GetSkinPath() + "\\skin.xml";
            // Polls once a second for up to 10 tries; if the file is still missing, the
            // StreamReader in LoadFromFile throws FileNotFoundException.
            for (int i = 0; i < 10; i++)
            {
                if (File.Exists(str))
                {
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
            LoadFromFile(str, true);

            if (ScreenManager.DeviceResolution == ScreenType.Square)
            {
                if (File.Exists(SkinManager.GetSkinPath() + "\\S\\skin.xml"))
                {
                    // Passing false places overlay controls by plain Size scaling, ignoring their
                    // HeighAlign.
                    LoadFromFile(SkinManager.GetSkinPath() + "\\S\\skin.xml", false);
                }
            }
            if (ScreenManager.DeviceResolution == ScreenType.Wide)
            {
                if (File.Exists(SkinManager.GetSkinPath() + "\\W\\skin.xml"))
                {
                    LoadFromFile(SkinManager.GetSkinPath() + "\\W\\skin.xml", false);
                }

            }
            if (SettingManager.DownHeader)
            {
                RelcateControls();
            }
        }

        /// <summary>
        /// Element names are matched wherever they appear, not by parent. R, G, B, name, size and
        /// style therefore belong to whichever ControlDescription was opened last, and every field
        /// element must follow a ControlDescription start tag, since cD is null before it. Each
        /// field reads forward to the first node that has a value, normally the element's text.
        /// Enum values parse case-insensitively, and text that does not parse throws and ends the
        /// load.
        /// </summary>
        private void LoadFromFile(String fileName, bool streath)
        {
            ControlParam cP = null;
            ControlDescription cD = null;

            StreamReader ssw = new StreamReader(fileName);
            XmlReader xmlReader = XmlReader.Create(ssw);
            xmlReader.MoveToElement();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    switch (xmlReader.Name)
                    {
                        case "ControlDescription":
                            // A new ControlDescription start closes the previous one: it is
                            // converted and stored. Remove comes first so that a type already in
                            // the table, from this or an earlier file, is replaced rather than
                            // making Add throw.
                            if (cD != null)
                            {
                                cP = new ControlParam();
                                cP.Location = cD.GetLocation(streath);
                                cP.Font = cD.GetFont();
                                cP.Brush = cD.GetBrush();
                                cP.Color = cD.GetColor();
                                cP.BoolParam = cD.Param;
                                ControlsParam.Remove(cD.Type);
                                ControlsParam.Add(cD.Type, cP);

                            }
                            // Fields not given keep their defaults: 0 for numbers, the zero value
                            // of ControlsType, Stretch for HeighAlign, false for Param, and no
                            // font or colour.
                            cD = new ControlDescription();
                            break;
                        case "Type":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.Type = (ControlsType)Enum.Parse(typeof(ControlsType), xmlReader.Value, true);
                                    break;
                                }
                            }
                            break;
                        case "BoolParam":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.Param = Boolean.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "HeighAlign":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.HeighAlign = (AlignType)Enum.Parse(typeof(AlignType), xmlReader.Value, true);
                                    break;
                                }
                            }
                            break;
                        case "X":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.X = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "Y":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.Y = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "Width":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.Width = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "Height":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    cD.Height = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "name":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    // Font and colour holders are created on first use, so a
                                    // colour given only an R element gets G and B of 0.
                                    if (cD.MainFont == null)
                                    {
                                        cD.MainFont = new SkinFont();
                                    }
                                    cD.MainFont.name = xmlReader.Value;
                                    break;
                                }
                            }
                            break;
                        case "size":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    if (cD.MainFont == null)
                                    {
                                        cD.MainFont = new SkinFont();
                                    }
                                    cD.MainFont.size = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "style":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    if (cD.MainFont == null)
                                    {
                                        cD.MainFont = new SkinFont();
                                    }
                                    cD.MainFont.style = (FontStyle)Enum.Parse(typeof(FontStyle), xmlReader.Value, true);
                                    break;
                                }
                            }
                            break;
                        case "R":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    if (cD.MainColor == null)
                                    {
                                        cD.MainColor = new SkinColor();
                                    }
                                    cD.MainColor.R = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "G":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    if (cD.MainColor == null)
                                    {
                                        cD.MainColor = new SkinColor();
                                    }
                                    cD.MainColor.G = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        case "B":
                            while (xmlReader.Read())
                            {
                                if (xmlReader.HasValue)
                                {
                                    if (cD.MainColor == null)
                                    {
                                        cD.MainColor = new SkinColor();
                                    }
                                    cD.MainColor.B = Int32.Parse(xmlReader.Value);
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

            }
            // The last description has no following start tag, so it is stored here.
            if (cD != null)
            {
                cP = new ControlParam();
                cP.Location = cD.GetLocation(streath);
                cP.Font = cD.GetFont();
                cP.Brush = cD.GetBrush();
                cP.Color = cD.GetColor();
                cP.BoolParam = cD.Param;
                ControlsParam.Remove(cD.Type);
                ControlsParam.Add(cD.Type, cP);

            }
            xmlReader.Close();
            ssw.Close();
        }

        /// <summary>
        /// Moves every control up by the header height, except the listed ones, which stay put. It
        /// then points the top-bar entries at their Down variants so those controls take the bottom
        /// layout. Example: a header height of 60 moves a control at Y 200 to 140. Header and all
        /// five Down types must be in the table, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void RelcateControls()
        {
            int dif = ControlsParam[ControlsType.Header].Location.Height;
            foreach (KeyValuePair<ControlsType, ControlParam> item in ControlsParam)
            {
                if (item.Key != ControlsType.BtnBackDown &&
                    item.Key != ControlsType.BtnCloseDown &&
                    item.Key != ControlsType.BtnSettingsDown &&
                    item.Key != ControlsType.HeaderClockDown &&
                    item.Key != ControlsType.HeaderNameDown  &&
                    item.Key != ControlsType.ArrowPole &&
                    item.Key != ControlsType.Slider &&
                    item.Key != ControlsType.BtnSnooze &&
                    item.Key != ControlsType.BtnMoreSnooze &&
                    item.Key != ControlsType.Clock)
                {
                    // ControlParam is a class and Location a field, so this changes the stored
                    // rectangle in place; the dictionary itself is not modified during the loop.
                    item.Value.Location.Y -= dif;
                }
            }
                // After these lines BtnBack and BtnBackDown, and likewise the other four pairs,
                // share one ControlParam object.
                ControlsParam[ControlsType.BtnBack] = ControlsParam[ControlsType.BtnBackDown];
                ControlsParam[ControlsType.BtnClose] = ControlsParam[ControlsType.BtnCloseDown];
                ControlsParam[ControlsType.BtnSettings] = ControlsParam[ControlsType.BtnSettingsDown];
                ControlsParam[ControlsType.HeaderClock] = ControlsParam[ControlsType.HeaderClockDown];
                ControlsParam[ControlsType.HeaderName] = ControlsParam[ControlsType.HeaderNameDown];
            
        }

        /// <summary>
        /// Raw values of one ControlDescription element as read from the XML, before conversion.
        /// </summary>
        public class ControlDescription
        {
            public ControlsType Type;
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public AlignType HeighAlign = AlignType.Stretch;
            public bool Param;
            public SkinFont MainFont;
            public SkinColor MainColor;

            /// <summary>
            /// Converts skin coordinates to screen pixels; without stretching, every value just
            /// goes through Size. With stretching, HeighAlign picks the vertical rule. Top keeps
            /// plain placement, Stretch scales Y and Height by ScreenHeight / Size(640), and
            /// TopStretch scales only Height. Bottom keeps the control's distance from the bottom
            /// edge, and BottomStretch keeps that distance and scales Height. Fill keeps the top
            /// and the bottom distance and lets Height take up the rest.
            /// </summary>
            public Rectangle GetLocation(bool Streach)
            {
                if (Streach)
                {
                    switch (HeighAlign)
                    {
                        case AlignType.Top:
                            return new Rectangle(ScreenManager.Size(X), ScreenManager.Size(Y), ScreenManager.Size(Width), ScreenManager.Size(Height));
                        // Example with Size(v) = v and ScreenHeight 800: Y 600 and Height 40 give
                        // y1 = 800 - 40 = 760 and y2 = 800 - 0 = 800, so the 40-pixel control
                        // still ends at the bottom.
                        case AlignType.Bottom:
                            int y1 = ScreenManager.Size(640 - Y);
                            y1 = ScreenManager.ScreenHeight - y1;
                            int y2 = ScreenManager.Size(640 - (Y + Height));
                            y2 = ScreenManager.ScreenHeight - y2;
                            return new Rectangle(ScreenManager.Size(X), y1,
                                                 ScreenManager.Size(Width), (y2 - y1));
                        case AlignType.BottomStretch:
                            // Multiplying before dividing keeps integer precision: with Size(v) =
                            // v, Height 40 on an 800-pixel screen becomes 40 * 800 / 640 = 50.
                            int dif = ScreenManager.Size(Height) * ScreenManager.ScreenHeight / ScreenManager.Size(640);
                            int yT2 = ScreenManager.ScreenHeight - ScreenManager.Size(640 - (Y + Height))- dif;
                            return new Rectangle(ScreenManager.Size(X), yT2,
                                                 ScreenManager.Size(Width), dif);
                        case AlignType.Stretch:
                            return new Rectangle(ScreenManager.Size(X), ScreenManager.Size(Y) * ScreenManager.ScreenHeight / ScreenManager.Size(640),
                                                 ScreenManager.Size(Width), ScreenManager.Size(Height) * ScreenManager.ScreenHeight / ScreenManager.Size(640));
                        case AlignType.TopStretch:
                            return new Rectangle(ScreenManager.Size(X), ScreenManager.Size(Y),
                                                 ScreenManager.Size(Width), ScreenManager.Size(Height) * ScreenManager.ScreenHeight / ScreenManager.Size(640));
                        // Example with Size(v) = v and ScreenHeight 800: Y 100 and Height 500
                        // leave 40 below, so dif2 = 760 and the height becomes 660.
                        case AlignType.Fill:
                            int dif2 = ScreenManager.Size(640 - (Y + Height));
                            dif2 = ScreenManager.ScreenHeight - dif2;
                            return new Rectangle(ScreenManager.Size(X), ScreenManager.Size(Y),
                                                 ScreenManager.Size(Width), (dif2 - ScreenManager.Size(Y)));
                    }
                }
                // Also the result for any HeighAlign value without a case above.
                return new Rectangle(ScreenManager.Size(X), ScreenManager.Size(Y), ScreenManager.Size(Width), ScreenManager.Size(Height));
            }

            /// <summary>
            /// Returns null when the skin gives no font. With the StandardFont setting, the family
            /// name "Default" replaces the skin's face name while size and style are kept.
            /// </summary>
            public Font GetFont()
            {
                if (MainFont == null)
                {
                    return null;
                }
                if (SettingManager.StandardFont)
                {
                    return new Font("Default",
                                        MainFont.size,
                                        MainFont.style);
                }
                else
                {
                    return new Font(MainFont.name,
                                        MainFont.size,
                                        MainFont.style);
                }

            }

            /// <summary>
            /// A new SolidBrush is made on every call; null when no colour was given.
            /// </summary>
            public Brush GetBrush()
            {
                if (MainColor == null)
                {
                    return null;
                }
                return new SolidBrush(GetColor());
            }

            /// <summary>
            /// White when no colour was given; Color.FromArgb throws ArgumentException for
            /// components outside 0 to 255.
            /// </summary>
            public Color GetColor()
            {
                if (MainColor == null)
                {
                    return Color.White;
                }
                return Color.FromArgb(MainColor.R, MainColor.G, MainColor.B);
            }

        }
        
        public class SkinFont
        {
            public string name;
            public int size;
            public FontStyle style;

            public SkinFont()
            { }
            
            public SkinFont(string name, int size, FontStyle style)
            {
                this.name = name;
                this.size = size;
                this.style = style;
            }

        }

        public class SkinColor
        {
            public int R;
            public int G;
            public int B;

            public SkinColor()
            { }

            public SkinColor(int R, int G, int B)
            {
                this.R = R;
                this.G = G;
                this.B = B;
            }
        }

        /// <summary>
        /// Result stored per control type; Location is a field, so RelcateControls can adjust its Y
        /// in place.
        /// </summary>
        public class ControlParam
        {
            public Rectangle Location;
            public Font Font;
            public Color Color;
            public Brush Brush;
            public bool BoolParam;

        }

    }
}
