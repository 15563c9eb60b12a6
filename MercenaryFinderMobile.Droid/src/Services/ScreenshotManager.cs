/*
 * Captures the device screen as bitmaps through a media projection. The constructor sizes an RGBA
 * ImageReader, then mirrors the screen into its surface through a virtual display of the same size
 * and density. CaptureScreen pulls the newest frame on each call and falls back to the previous
 * bitmap when no new frame has arrived. StopProjection tears the pipeline down. The pixel maths
 * relies on the stored width, so the width passed in must match the reader's frames.
 */
using Android.Graphics;
using Android.Hardware.Display;
using Android.Media;
using Android.Media.Projection;
using Android.OS;
using Android.Views;
using Java.Nio;
using DisplayFlags = Android.Views.DisplayFlags;

namespace MercenaryFinderMobile.Droid.Services;

public class ScreenshotManager
{
    private Bitmap _lastValidBitmap;
    private readonly MediaProjection _mediaProjection;
    private VirtualDisplay _virtualDisplay;
    private readonly ImageReader _imageReader;
    private readonly int _density;
    /// <summary>
    /// These defaults are always overwritten by the constructor.
    /// </summary>
    private readonly int _width = 1080;
    private readonly int _height = 1920;

    public ScreenshotManager(MediaProjection mediaProjection, int width, int height, int density)
    {
        _mediaProjection = mediaProjection;
        _width = width;
        _height = height;
        _density = density;
        // Holds two buffered frames; each acquired image must be closed, as CaptureScreen does in
        // finally, or the reader stops delivering.
        _imageReader = ImageReader.NewInstance(width, height, ImageFormatType.Rgba8888, 2);
        SetupVirtualDisplay();
    }

    private void SetupVirtualDisplay()
    {
        _mediaProjection.RegisterCallback(new MediaProjectionCallback(), null);
        _virtualDisplay = _mediaProjection.CreateVirtualDisplay(
            "ScreenCapture",
            _width, _height, _density,
            (DisplayFlags)VirtualDisplayFlags.AutoMirror,
            _imageReader.Surface, null, null
        );
    }

    public Bitmap CaptureScreen()
    {
        Image image = null;
        Bitmap bitmap = null;
        try
        {
            image = _imageReader.AcquireLatestImage();
            if (image != null)
            {
                var planes = image.GetPlanes();
                ByteBuffer buffer = planes[0].Buffer;
                int pixelStride = planes[0].PixelStride;
                int rowStride = planes[0].RowStride;
                // Rows can be wider than the visible pixels. For example, width 1080, pixelStride
                // 4 and rowStride 4352 give a rowPadding of 32 bytes, so the bitmap is 1080 + 32/4
                // = 1088 pixels wide and the buffer copies in without misalignment; the extra
                // columns hold padding.
                int rowPadding = rowStride - pixelStride * _width;

                bitmap = Bitmap.CreateBitmap(
                    _width + rowPadding / pixelStride,
                    _height,
                    Bitmap.Config.Argb8888);
                bitmap.CopyPixelsFromBuffer(buffer);

                // Kapattığımız görüntüyü hafızadan temizle
                if (_lastValidBitmap != null && _lastValidBitmap != bitmap)
                {
                    _lastValidBitmap.Recycle();
                    _lastValidBitmap.Dispose();
                }

                _lastValidBitmap = bitmap;
            }
        }
        finally
        {
            image?.Close();
        }

        // When no new frame is ready the last bitmap is returned, which is null before the first
        // frame.
        return bitmap ?? _lastValidBitmap;
    }

    public void StopProjection()
    {
        // The virtual display writes into the reader's surface, so it is released before the
        // reader is closed.
        _virtualDisplay.Release();
        _imageReader.Close();
        _mediaProjection.Stop();
    }

    private class MediaProjectionCallback : MediaProjection.Callback
    {
        public override void OnStop()
        {
        }
    }
}
