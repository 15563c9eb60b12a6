/*
 * Stand-in for Android's graphics and screen-capture classes on the stand-in device: a granted media
 * projection mirrors the device screen through a virtual display into an ImageReader as RGBA frames
 * whose rows are padded to 64 bytes, as a real reader's often are; bitmaps, byte buffers and colours
 * hold plain pixel data.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Display;
using Android.Media;
using Android.OS;
using Android.Views;
using Java.Nio;

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        internal byte[] Bytes { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public int ToArgb() => _argb;
    }

    public enum ImageFormatType
    {
        Rgba8888 = 1
    }

    public class Bitmap : Java.Lang.Object
    {
        byte[] _bytes;

        public class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            new Bitmap { Width = width, Height = height, _bytes = new byte[width * height * 4] };

        /// <summary>Copies the buffer's bytes as they are, four bytes (R, G, B, A) a pixel.</summary>
        public void CopyPixelsFromBuffer(ByteBuffer buffer) =>
            Array.Copy(buffer.Bytes, _bytes, Math.Min(buffer.Bytes.Length, _bytes.Length));

        public int GetPixel(int x, int y)
        {
            var i = (y * Width + x) * 4;
            return _bytes[i + 3] << 24 | _bytes[i] << 16 | _bytes[i + 1] << 8 | _bytes[i + 2];
        }

        public void Recycle() => IsRecycled = true;
    }
}

namespace Android.Views
{
    public enum DisplayFlags
    {
    }

    public class Surface
    {
        internal Action<Image> Post { get; set; }
    }
}

namespace Android.Hardware.Display
{
    public enum VirtualDisplayFlags
    {
        AutoMirror = 16
    }

    public class VirtualDisplay : Java.Lang.Object
    {
        internal Action Mirror { get; set; }

        public abstract class Callback
        {
        }

        public void Release()
        {
            lock (Device.Mirrors)
                Device.Mirrors.Remove(Mirror);
        }
    }
}

namespace Android.Media
{
    public class Image : Java.Lang.Object
    {
        public class Plane
        {
            public ByteBuffer Buffer { get; set; }
            public int PixelStride { get; set; }
            public int RowStride { get; set; }
        }

        internal Plane[] Planes { get; set; }

        public Plane[] GetPlanes() => Planes;

        public void Close()
        {
        }
    }

    public class ImageReader : Java.Lang.Object
    {
        readonly Queue<Image> _images = new Queue<Image>();
        int _maxImages;
        bool _closed;

        public Surface Surface { get; private set; }

        public static ImageReader NewInstance(int width, int height, ImageFormatType format, int maxImages)
        {
            var reader = new ImageReader { _maxImages = maxImages };
            reader.Surface = new Surface { Post = reader.Queue };
            return reader;
        }

        void Queue(Image image)
        {
            lock (_images)
            {
                if (_closed)
                    return;
                if (_images.Count == _maxImages)
                    _images.Dequeue();
                _images.Enqueue(image);
            }
        }

        /// <summary>The newest frame, dropping older ones; null when no new frame has come.</summary>
        public Image AcquireLatestImage()
        {
            lock (_images)
            {
                if (_closed)
                    throw new InvalidOperationException("ImageReader is closed");
                Image latest = null;
                while (_images.Count > 0)
                    latest = _images.Dequeue();
                return latest;
            }
        }

        public void Close()
        {
            lock (_images)
                _closed = true;
        }
    }
}

namespace Android.Media.Projection
{
    public class MediaProjectionManager : Java.Lang.Object
    {
        public Intent CreateScreenCaptureIntent() => new Intent("android.media.projection.SCREEN_CAPTURE");

        public MediaProjection GetMediaProjection(int resultCode, Intent resultData) =>
            resultCode == (int)App.Result.Ok ? new MediaProjection() : null;
    }

    public class MediaProjection : Java.Lang.Object
    {
        readonly List<Callback> _callbacks = new List<Callback>();
        bool _stopped;

        public abstract class Callback
        {
            public virtual void OnStop()
            {
            }
        }

        public void RegisterCallback(Callback callback, Handler handler) => _callbacks.Add(callback);

        /// <summary>Mirrors the device screen into the surface now and after every change of the screen.</summary>
        public VirtualDisplay CreateVirtualDisplay(string name, int width, int height, int dpi, DisplayFlags flags,
            Surface surface, VirtualDisplay.Callback callback, Handler handler)
        {
            if (_stopped)
                throw new InvalidOperationException("MediaProjection is stopped");
            var display = new VirtualDisplay { Mirror = () => surface.Post(Frame(width, height)) };
            lock (Device.Mirrors)
                Device.Mirrors.Add(display.Mirror);
            display.Mirror();
            return display;
        }

        public void Stop()
        {
            _stopped = true;
            _callbacks.ForEach(callback => callback.OnStop());
        }

        static Image Frame(int width, int height)
        {
            var rowStride = (width * 4 + 63) / 64 * 64;
            var bytes = new byte[rowStride * height];
            var screen = Device.Screen;
            var pixels = Device.Pixels;
            for (var y = 0; y < Math.Min(height, screen.Height); y++)
                for (var x = 0; x < Math.Min(width, screen.Width); x++)
                {
                    var argb = pixels[y * screen.Width + x];
                    var i = y * rowStride + x * 4;
                    bytes[i] = (byte)(argb >> 16);
                    bytes[i + 1] = (byte)(argb >> 8);
                    bytes[i + 2] = (byte)argb;
                    bytes[i + 3] = (byte)(argb >> 24);
                }
            var plane = new Image.Plane { Buffer = new ByteBuffer { Bytes = bytes }, PixelStride = 4, RowStride = rowStride };
            return new Image { Planes = new[] { plane } };
        }
    }
}
