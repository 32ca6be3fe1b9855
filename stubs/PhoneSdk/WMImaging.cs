/*
 * Stand-in for the phone's imaging API interop (WMImaging): the factory that loads a picture file
 * and the image that draws itself onto a device context. Only the members that AlphaAPI calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WMImaging
{
    [ComImport, Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImagingFactory
    {
        uint CreateImageFromFile(string filename, out IImage image);
    }

    [ComImport, Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImage
    {
        uint Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr srcRect);
    }
}
