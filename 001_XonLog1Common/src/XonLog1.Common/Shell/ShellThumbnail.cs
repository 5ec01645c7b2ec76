/*
 * Asks the Windows shell for a file's image through IShellItemImageFactory and converts the native
 * HBITMAP into a frozen WPF BitmapSource. The native bitmap is deleted after it is copied, whether
 * or not the conversion succeeds.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Lanvalor.SS2_Win.Shell
{
    public static class ShellThumbnail
    {
        /// <summary>
        /// The Windows shell's thumbnail (or icon) of the file, at most width x height.
        /// </summary>
        public static BitmapSource GetImage(string path, int width, int height)
        {
            Guid iid = ShellInterop.IID_IShellItemImageFactory;
            // The item is requested directly as IShellItemImageFactory; a path the shell cannot
            // parse throws here.
            ShellInterop.SHCreateItemFromParsingName(path, IntPtr.Zero, ref iid, out object item);

            var size = new ShellInterop.SIZE { cx = width, cy = height };
            ((ShellInterop.IShellItemImageFactory)item).GetImage(size, 0, out IntPtr hbitmap);
            try
            {
                // CreateBitmapSourceFromHBitmap copies the pixels, so the HBITMAP can be deleted
                // in finally. Freeze makes the image usable from threads other than the one that
                // made it.
                var image = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                image.Freeze();
                return image;
            }
            finally
            {
                ShellInterop.DeleteObject(hbitmap);
            }
        }
    }
}
