/*
 * Animates and draws one die face on a SkiaSharp canvas. Lancia starts a 20 ms timer whose Refresh
 * callback, on each of 36 ticks, picks a face from 1 to 6 that differs from the previous one and
 * asks the surface to repaint. OnCanvasViewPaintSurface then draws the current Number, turned 10
 * degrees further on each tick. When the ticks run out, the timer stops and the final Number goes
 * to the IDado delegate through End. Counter, Number and PreviousNumber are the state that the
 * timer and the painter share.
 */
using caltarix.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace caltarix.Pages
{
    public partial class DadoView : ContentView
    {
        /// <summary>
        /// Face shown on the previous tick; -1 matches no face, so the first pick of a roll is
        /// never rejected.
        /// </summary>
        int PreviousNumber = -1;
        int Counter;
        int DotRadius;
        /// <summary>
        /// Ticks per roll; 360 / 36 gives 10 degrees of rotation per tick when painting.
        /// </summary>
        int MaxTimerCount = 36;
        int Number = 1;
        /// <summary>
        /// Timer interval in milliseconds, so a roll of 36 ticks lasts about 720 ms nominally.
        /// </summary>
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
            // The seed is the sum of the bytes of this view's Id Guid, so each DadoView instance
            // gets its own Random sequence.
            int Seme = 0;
            byte[] IdBytes = Id.ToByteArray();
            foreach (int b in IdBytes)
            {
                Seme += b;
            }
            Rand = new Random(Seme);
        }

        public void Invalidate()
        {
            Surface.InvalidateSurface();
        }

        /// <summary>
        /// Resetting Counter and PreviousNumber lets a new roll start from tick zero with no face
        /// excluded.
        /// </summary>
        public void Lancia()
        {
            Running = true;
            Counter = 0;
            PreviousNumber = -1;
            Device.StartTimer(TimeSpan.FromMilliseconds(Time), Refresh);
        }

        /// <summary>
        /// Returning true keeps the Device timer running; returning false stops it after the final
        /// tick.
        /// </summary>
        private bool Refresh()
        {
            if (Counter < MaxTimerCount)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Counter++;
                    Number = Rand.Next(6) + 1;
                    // Redraws until the face differs from the last one, so every tick visibly
                    // changes the die.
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
                    // Reports the face left on screen by the last tick as the result of the roll.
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

            // For example, Counter 9 gives 9 * 10 = 90 degrees about the canvas centre; once the
            // roll ends, the face is drawn upright.
            int Angle = Counter * (360 / MaxTimerCount);
            if (Counter >= MaxTimerCount)
            {
                Angle = 0;
            }
            Canvas.RotateDegrees(Angle, Info.Width / 2, Info.Height / 2);

            // W and H are half the canvas size, and the offsets are a quarter, so the die is the
            // centred square from 1/4 to 3/4 of each side. With Width 400: W 200, OffsetX 100,
            // dots at x 150, 200 and 250, radius 10.
            int W = Info.Width / 2;
            int H = Info.Height / 2;
            int OffsetX = W / 2;
            int OffsetY = H / 2;
            DotRadius = W / 20;
            
            // Number always lies between 1 and 6 here, so the rounded background is drawn on every
            // paint.
            if (Number > 0)
            {
                SKPaint BackGround = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = ColoreDadiSfondo.ToSKColor(),
                    StrokeWidth = W / 15
                };
                Canvas.DrawRoundRect(
                    new SKRect(OffsetX, OffsetY, Info.Width - OffsetX, Info.Height - OffsetY),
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

            // Dots sit on a 3 x 3 grid at OffsetX + W/4 times 1, 2 or 3. Each face below picks its
            // cells from that grid.
            if (Number == 1)
            {
                Canvas.DrawCircle(OffsetX + W / 2, OffsetY + H / 2, DotRadius, dotPaint);
            }

            if (Number == 2)
            {
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 3)
            {
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 2, OffsetY + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 4)
            {
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 5)
            {
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 2, OffsetY + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4 * 3, DotRadius, dotPaint);
            }

            if (Number == 6)
            {
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4, OffsetY + H / 4 * 3, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 2, DotRadius, dotPaint);
                Canvas.DrawCircle(OffsetX + W / 4 * 3, OffsetY + H / 4 * 3, DotRadius, dotPaint);
            }

            dotPaint.Dispose();
        }
    }
}
