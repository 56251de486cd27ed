// Stands in for the SkiaSharp.Views.Forms package (SKCanvasView, SKPaintSurfaceEventArgs, ToSKColor, ToSKPoint).
// SKCanvasView paints for real: InvalidateSurface (and each new size, as the native view redraws when laid
// out) makes a raster SKSurface of the view's size times the screen density, kept while the size stays, and
// raises PaintSurface on the calling thread; each paint starts with the canvas's matrix and clip fresh, as on
// Android. SaveSnapshot(path) writes the last painted image as PNG.
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        readonly object sync = new object();
        SKSurface surface;
        SKImageInfo info;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            double scale = 1;
            try
            {
                scale = Device.Info.ScalingFactor;
            }
            catch (InvalidOperationException)
            {
                // Device.Info is not set before Forms.Init.
            }

            int width = (int)(Width * scale);
            int height = (int)(Height * scale);
            if (width <= 0 || height <= 0)
                return;

            lock (sync)
            {
                if (surface == null || info.Width != width || info.Height != height)
                {
                    surface?.Dispose();
                    info = new SKImageInfo(width, height);
                    surface = SKSurface.Create(info);
                }
                CanvasSize = new SKSize(width, height);
                int fresh = surface.Canvas.Save();
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.RestoreToCount(fresh);
                surface.Canvas.Flush();
            }
        }

        public void SaveSnapshot(string pngPath)
        {
            lock (sync)
            {
                if (surface == null)
                    throw new InvalidOperationException("Nothing has been painted yet.");

                using (var image = surface.Snapshot())
                using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(pngPath))
                {
                    png.SaveTo(file);
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }

        public static SKPoint ToSKPoint(this Point point)
        {
            return new SKPoint((float)point.X, (float)point.Y);
        }
    }
}
