using System;
using System.Runtime.InteropServices;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Common controls calls used to copy a hierarchy's image list into a WinForms image list.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Number of images in the image list.
        /// </summary>
        [DllImport("comctl32.dll")]
        public static extern int ImageList_GetImageCount(HandleRef himl);

        /// <summary>
        /// Draws image i of the list at (x, y) of the device context; fStyle 0 is ILD_NORMAL.
        /// </summary>
        [DllImport("comctl32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ImageList_Draw(HandleRef himl, int i, HandleRef hdcDst, int x, int y, int fStyle);
    }
}
