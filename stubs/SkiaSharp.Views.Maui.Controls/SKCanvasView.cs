// Stand-in for SkiaSharp.Views.Maui.Controls (not served by the registry here): a MAUI view that
// paints through SkiaSharp. With no platform renderer, the picture is kept in an off-screen surface
// of the view's laid-out size, for the program that hosts the app to show or save.
namespace SkiaSharp.Views.Maui
{
    public enum SKTouchAction { Pressed, Released }

    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }

    public class SKTouchEventArgs(SKTouchAction actionType) : EventArgs
    {
        public SKTouchAction ActionType { get; } = actionType;
        public bool Handled { get; set; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        private SKSurface? _surface;
        private SKImageInfo _info;

        public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;
        public event EventHandler<SKTouchEventArgs>? Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>Paints a new frame at the size the layout gave the view.</summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)Width, (int)Height);
            if (info.Width <= 0 || info.Height <= 0) return;
            if (_surface == null || _info != info)
            {
                _surface?.Dispose();
                _surface = SKSurface.Create(info);
                _info = info;
            }
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(_surface, info));
        }

        /// <summary>The last painted frame, or null before the first.</summary>
        public SKImage? Snapshot() => _surface?.Snapshot();

        /// <summary>A touch from the screen; it reaches Touch only while touch events are enabled.</summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents) Touch?.Invoke(this, e);
        }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: this stand-in view needs no platform handler.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
