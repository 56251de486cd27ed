using caltarix.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace caltarix.Pages
{
    public partial class DadoView : ContentView
    {
        int PreviousNumber = -1;
        int Counter;
        int DotRadius;
        int MaxTimerCount = 36;
        int Number = 1;
        int Time = 20;
        bool Running;
        public Color ColoreDadi;
        public Color ColoreDadiSfondo;
        IDado Delegate;
        Random Rand;

        public DadoView(Color ColoreDadi, Color ColoreDadiSfondo, IDado Delegate, double W, double H)
        {
            InitializeComponent();
            this.ColoreDadi = ColoreDadi;
            this.ColoreDadiSfondo = ColoreDadiSfondo;
            this.Delegate = Delegate;
            Surface.WidthRequest = W;
            Surface.HeightRequest = H;
            int S = 0;
            byte[] Eye = Id.ToByteArray();
            foreach (int key in Eye)
            {
                S += key;
            }
            Rand = new Random(S);
        }

        public void Invalidate()
        {
            Surface.InvalidateSurface();
        }

        public void Lancia()
        {
            Running = true;
            Counter = 0;
            PreviousNumber = -1;
            Device.StartTimer(TimeSpan.FromMilliseconds(Time), Refresh);
        }

        private bool Refresh()
        {
            if (Counter < MaxTimerCount)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Counter++;
                    Number = Rand.Next(6) + 1;
                    while (Number == PreviousNumber)
                    {
                        Number = Rand.Next(6) + 1;
                    }
                    PreviousNumber = Number;
                    Surface.InvalidateSurface();
                });
                return true;
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Running = false;
                    Delegate.End(Number);
                });
                return false;
            }
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo Info = args.Info;
            SKCanvas Canvas = args.Surface.Canvas;
            Canvas.Clear();

            int Angle = Counter * (360 / MaxTimerCount);
            if (Counter >= MaxTimerCount)
            {
                Angle = 0;
            }
            Canvas.RotateDegrees(Angle, Info.Width / 2, Info.Height / 2);

            int W = Info.Width / 2;
            int H = Info.Height / 2;
            int Offset = W / 2;
            int Offset2 = H / 2;
            DotRadius = W / 20;
            
            if (Number > 0)
            {
                SKPaint BackGround = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = ColoreDadiSfondo.ToSKColor(),
                    StrokeWidth = W / 15
                };
                Canvas.DrawRoundRect(
                    new SKRect(Offset, Offset2, Info.Width - Offset, Info.Height - Offset2),
                    W / 10,
                    H / 10,
                    BackGround);
                BackGround.Dispose();
            }

            SKPaint dotPaint = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = ColoreDadi.ToSKColor(),
                StrokeWidth = W / 10
            };

            if (Number == 1)
            {
                Canvas.DrawCircle(Offset + W / 2, Offset2 + H / 2, DotRadius, dotPaint);
            }

            if (Number == 2)
            {
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 3)
            {
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 2, Offset2 + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 4)
            {
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 5)
            {
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 2, Offset2 + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 6)
            {
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4, Offset2 + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(Offset + W / 4 * 3, Offset2 + H / 4 * 3, DotRadius, dotPaint);
            }

            dotPaint.Dispose();
        }
    }
}
