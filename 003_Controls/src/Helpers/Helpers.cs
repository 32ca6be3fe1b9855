/*
 * Holds screen-class and alignment enums, plus a struct and byte enums that follow the native
 * Windows BLENDFUNCTION layout for alpha blending.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace Helpers
{
    public enum ScreenType
    {
        Standard,
        Wide,
        Square,
        None
    }

    public enum ScreenTypeName
    {
        NONE,
        VGA,
        QVGA,
        WVGA,
        WQVGA,
        SVGA,
        SQVGA,
    }

    public enum AlignType
    {
        Top,
        Bottom,
        Fill,
        Stretch,
        TopStretch,
        BottomStretch
    }

    //Для прозрачности

    #region Struct

    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        /// <summary>
        /// Sequential layout keeps these four bytes in this order, which the native call requires.
        /// </summary>
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    // Other constants
    public enum BlendOperation : byte
    {
        AC_SRC_OVER = 0x00
    }

    public enum BlendFlags : byte
    {
        Zero = 0x00
    }

    public enum SourceConstantAlpha : byte
    {
        /// <summary>
        /// The constant alpha runs from 0, fully transparent, to 255, fully opaque.
        /// </summary>
        Transparent = 0,
        Opaque = 255
    }

    public enum AlphaFormat : byte
    {
        /// <summary>
        /// Tells the blend to use the source image's own per-pixel alpha.
        /// </summary>
        AC_SRC_ALPHA = 0x01
    }
    #endregion
}
