/*
 * Copies the pixels of a window, or of the whole desktop, into a managed Image through GDI and
 * user32 calls, and can save that image to a file. CaptureWindow does the work: it takes the
 * window's device context and copies its area into a bitmap selected into a memory context. It
 * then wraps that bitmap as a Bitmap and frees the native handles. The save methods dispose the
 * image after writing it, while CaptureWindow and CaptureDesktop hand ownership of the returned
 * image to the caller.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Analysis;

public class ScreenGrabber
{
    private class GdiNativeMethods
    {
        public const int SourceCopyRop = 13369376;

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(nint hdcDest, int x, int y, int width, int height, nint hdcSrc, int xSrc, int ySrc, int rop);

        [DllImport("gdi32.dll")]
        public static extern nint CreateCompatibleBitmap(nint hdc, int width, int height);

        [DllImport("gdi32.dll")]
        public static extern nint CreateCompatibleDC(nint hdc);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(nint hdc);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(nint handle);

        [DllImport("gdi32.dll")]
        public static extern nint SelectObject(nint hdc, nint handle);
    }

    private class UserNativeMethods
    {
        public struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern nint GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern nint GetWindowDC(nint hwnd);

        [DllImport("user32.dll")]
        public static extern nint ReleaseDC(nint hwnd, nint hdc);

        [DllImport("user32.dll")]
        public static extern nint GetWindowRect(nint hwnd, ref UserNativeMethods.NativeRect rect);
    }

    public Image CaptureDesktop() => this.CaptureWindow(UserNativeMethods.GetDesktopWindow());

    public Image CaptureWindow(nint handle)
    {
        nint windowDc = UserNativeMethods.GetWindowDC(handle);
        UserNativeMethods.NativeRect rect = default(UserNativeMethods.NativeRect);
        UserNativeMethods.GetWindowRect(handle, ref rect);
        // Size comes from the window rectangle: for Left 100 and Right 900, width is 800. The copy
        // starts at 0,0 of the window's own context.
        int width = rect.Right - rect.Left;
        int height = rect.Bottom - rect.Top;
        nint memoryDc = GdiNativeMethods.CreateCompatibleDC(windowDc);
        nint bitmapHandle = GdiNativeMethods.CreateCompatibleBitmap(windowDc, width, height);
        nint previous = GdiNativeMethods.SelectObject(memoryDc, bitmapHandle);
        GdiNativeMethods.BitBlt(memoryDc, 0, 0, width, height, windowDc, 0, 0, GdiNativeMethods.SourceCopyRop);
        // Restoring the previous object deselects the bitmap before its memory context is deleted
        // and before the bitmap is read into a managed Bitmap.
        GdiNativeMethods.SelectObject(memoryDc, previous);
        GdiNativeMethods.DeleteDC(memoryDc);
        UserNativeMethods.ReleaseDC(handle, windowDc);
        // FromHbitmap makes its own copy of the pixels, so the native bitmap can be deleted right
        // after.
        Bitmap bitmap = Image.FromHbitmap(bitmapHandle);
        GdiNativeMethods.DeleteObject(bitmapHandle);
        return bitmap;
    }

    public void SaveWindow(nint handle, string path, ImageFormat format)
    {
        using (Image image = this.CaptureWindow(handle))
            image.Save(path, format);
    }

    public void SaveDesktop(string path, ImageFormat format)
    {
        using (Image image = this.CaptureDesktop())
            image.Save(path, format);
    }
}
