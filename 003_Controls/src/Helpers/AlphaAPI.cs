using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using WMImaging;

namespace Helpers
{
    /// <summary>
    /// Alpha and colour-key drawing helpers over device contexts and the imaging API.
    /// </summary>
    public class AlphaAPI
    {
        [DllImport("coredll.dll")]
        public static extern Int32 AlphaBlend(IntPtr hdcDest, Int32 xDest, Int32 yDest, Int32 cxDest, Int32 cyDest, IntPtr hdcSrc, Int32 xSrc, Int32 ySrc, Int32 cxSrc, Int32 cySrc, BlendFunction blendFunction);
        /// <summary>
        /// Draw the image with the specified alpha blend value onto a graphics canvas
        /// </summary>
        /// <param name="g">The graphics canvas that the <paramref name="b"/> is going to be drawn onto</param>
        /// <param name="b">The image being drawn</param>
        /// <param name="location">The coordinates on the canvas where the top-left corner of the <paramref name="b"/> should be positioned</param>
        /// <param name="opacity">The alpha blend component to apply to the image (0 is transparent and 255 is fully opaque)</param>
        public static void DrawAlpha(Graphics g, Bitmap b, Point location, byte opacity)
        {
            if (b == null || g == null)
                return;

            using (Graphics bitmapGraphics = Graphics.FromImage(b))
            {
                // Both device contexts must be released before either Graphics is used again,
                // which is why release follows straight after the blend.
                IntPtr DestHDC = g.GetHdc();        //.net compact Frame HDC
                IntPtr SourceHDC = bitmapGraphics.GetHdc();

                //NOTE: The .net compact framework does not define the BLENDFUNCTION structure so this must be done on the client
                BlendFunction blend = new BlendFunction
                {
                    BlendOp = 0,
                    BlendFlags = 0,
                    SourceConstantAlpha = opacity,
                    AlphaFormat = 0
                };

                AlphaBlend(DestHDC, location.X, location.Y, b.Width, b.Height, SourceHDC, 0, 0, b.Width, b.Height, blend);

                g.ReleaseHdc(DestHDC);
                bitmapGraphics.ReleaseHdc(SourceHDC);
            }
        }

        public static void DrawImageTransparent(Graphics g, Bitmap b)
        {
            DrawImageTransparent(g, b, new Point(0, 0));
        }
        public static void DrawImageTransparent(Graphics g, Bitmap b, Point location)
        {
            DrawImageTransparent(g, b, location, SkinManager.TransparentColor);
        }
        /// <summary>
        /// Pixels exactly equal to transColor are skipped; every other colour is drawn opaque.
        /// </summary>
        public static void DrawImageTransparent(Graphics g, Bitmap b, Point location, Color transColor)
        {
            if (b == null || g == null)
                return;

            ImageAttributes ImgAttr = new ImageAttributes();
            ImgAttr.SetColorKey(transColor, transColor);

            Rectangle LocationOnDisplay = new Rectangle(location.X, location.Y, b.Width, b.Height);

            g.DrawImage(
                b,
                LocationOnDisplay,
                0, 0, b.Width, b.Height,
                GraphicsUnit.Pixel,
                ImgAttr);
        }
		/// <summary>
		/// Draws a file with per-pixel alpha through the imaging factory; the file is loaded again
		/// on every call.
		/// </summary>
		public static void DrawFullAlpha(Graphics graph, Rectangle dest, string pathToImage)
		{
			Type t = Type.GetTypeFromCLSID( new Guid( "327ABDA8-072B-11D3-9D7B-0000F81EF32E" ) ); 
			IImage img;
			IImagingFactory fac = (IImagingFactory) Activator.CreateInstance( t ); 
			fac.CreateImageFromFile( pathToImage, out img );
			
			IntPtr hdc = graph.GetHdc();

			// The imaging Draw call takes a right and bottom edge, not a width and height, so the
			// last two fields are X+Width and Y+Height.
			Rectangle here = new Rectangle( dest.X, dest.Y, dest.X + dest.Width, dest.Y + dest.Height );
			img.Draw( hdc , ref here, IntPtr.Zero );

			graph.ReleaseHdc(hdc);
			
			img = null;
			fac = null;
		}
    }
}
