/*
 * Draws an on-screen ruler scaled by device DPI and, in a modal copy of the page, a translucent
 * draggable band whose height is printed as a length. Surface holds the ticks; LayerModalita holds
 * the band, driven by touch calls that arrive through IRighello from OverlaySwipe. A touch stores
 * its start in canvas pixels, and each move stores the finger position and repaints. The paint
 * handler turns the offset into band edges, and the touch end commits them as the base for the
 * next drag. Ratio picks centimetres or inches for both layers.
 */
using System;
using caltarix.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RighelloPage : ContentPage, IRighello
    {
        /// <summary>
        /// Y1/Y2 are the committed band edges and CurrentY1/CurrentY2 the edges shown during a
        /// drag, all in LayerModalita canvas pixels with y growing downward.
        /// </summary>
        ModalitaRighello Modalita;
        Point MovedPosition;
        float CurrentY1;
        float CurrentY2;
        float Y1;
        float Y2;
        TouchState State;
        float Dpi;

        /// <summary>
        /// Centimetres per inch. Ratio equals it in centimetre mode and is 1 in inch mode, so Dpi /
        /// Ratio is pixels per displayed unit.
        /// </summary>
        double InchRatio = 2.54d;
        double Ratio = 1d;

        float StartY = -1;

        public RighelloPage()
        {
            InitializeComponent();

            Ratio = InchRatio;

            OverlaySwipe.Delegate = this;
            // Despite its name, this hides the close button, band layer and overlay and leaves the
            // ruler controls visible; HideInterface does the reverse for modal copies.
            ShowInterface();

            NavigationPage.SetHasNavigationBar(this, false);
        }
        void Info(object sender, EventArgs e)
        {
            InfoPage page = new InfoPage(Sezione.Centimetro);
            Navigation.PushAsync(page);
        }
        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        void LayerModalitaPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Fetched on each paint, separate from the Dpi field that the ruler surface sets.
            float Dpi = DependencyService.Get<IDpi>().GetDpi();
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            var strokeLayerModalita = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = new Xamarin.Forms.Color(60d / 255d, 182d / 255d, 252d / 255d, 0.5d).ToSKColor(),
                StrokeWidth = 1
            };

            if (Modalita == ModalitaRighello.Singola)
            {
                // Both edges still zero means OnSizeAllocated ran before the canvas had a size, so
                // the starting band is taken from the painted height instead.
                if (Y1 == 0.0f && Y2 == 0.0f)
                {
                    Y1 = info.Height / 2;
                    Y2 = info.Height;

                    CurrentY1 = Y1;
                    CurrentY2 = Y2;
                }

                // Only the top edge follows the finger: the drag offset MovedPosition.Y - StartY
                // is added to the committed Y1, with no limit in this mode.
                CurrentY1 = Y1 - (StartY - (float)MovedPosition.Y);
                var rectLayerModalita = new SKRect(0, CurrentY1, info.Width, CurrentY2);
                canvas.DrawRect(rectLayerModalita, strokeLayerModalita);
            }
            else
            {
                if (Y1 == 0.0f && Y2 == 0.0f)
                {
                    Y1 = info.Height / 4;
                    Y2 = (info.Height / 4) * 3;

                    CurrentY1 = Y1;
                    CurrentY2 = Y2;
                }

                // A drag that starts below the band's midpoint moves the bottom edge, otherwise
                // the top one, and the moving edge stays at least 20 pixels from the other.
                // Example: Y1 250, Y2 750, midpoint 500; starting at 600 and moving to 100 gives
                // CurrentY2 = 750 - 500 = 250, raised to 270.
                float MezzoYLayerModalita = Y1 + ((Y2 - Y1) / 2);
                if (StartY > MezzoYLayerModalita)
                {
                    CurrentY2 = Y2 - (StartY - (float)MovedPosition.Y);
                    if (CurrentY2 < CurrentY1 + 20)
                    {
                        CurrentY2 = CurrentY1 + 20;
                    }
                }
                else
                {
                    CurrentY1 = Y1 - (StartY - (float)MovedPosition.Y);
                    if (CurrentY1 > CurrentY2 - 20)
                    {
                        CurrentY1 = CurrentY2 - 20;
                    }
                }

                var rectLayerModalita = new SKRect(0, CurrentY1, info.Width, CurrentY2);
                canvas.DrawRect(rectLayerModalita, strokeLayerModalita);
            }

            //Testo

            double val = Math.Truncate(Math.Abs(CurrentY1 - CurrentY2) * Surface.CanvasSize.Height / LayerModalita.CanvasSize.Height / Dpi * Ratio * 10.0) / 10.0;
            // The value above rescales the band height from layer pixels to ruler-surface pixels,
            // divides by Dpi to get inches, multiplies by Ratio and truncates to one decimal.
            // Example: 500 pixels on equal-sized canvases at Dpi 326 in centimetre mode gives 500
            // / 326 * 2.54 = 3.8957, shown as 3.8.
            string testo = val.ToString("F1");

            // TextSize converts 30 view units to canvas pixels, so the label keeps the same
            // on-screen size on any pixel density.
            var fill = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = new Xamarin.Forms.Color(39d / 255d, 116d / 255d, 160d / 255d).ToSKColor(),
                StrokeWidth = 1,
                TextSize = (float)((info.Height * 30) / LayerModalita.Height),
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName(
                    "Arial",
                    SKTypefaceStyle.Normal)
            };

            var textBounds = new SKRect();
            fill.MeasureText(testo, ref textBounds);

            // Centres the label horizontally and places it 20 pixels above the top edge, but never
            // higher than a seventh of the height.
            float x = info.Width / 2 - textBounds.MidX;
            float y = CurrentY1 - 20;
            if (y < info.Height / 7)
            {
                y = info.Height / 7;
            }
            canvas.DrawText(testo, x, y, fill);
        }
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Stored for the tick spacing below; the band layer fetches its own value.
            Dpi = DependencyService.Get<IDpi>().GetDpi();

            var info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            var strokeFondo = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = new Xamarin.Forms.Color(39d / 255d, 116d / 255d, 160d / 255d).ToSKColor(),
                StrokeWidth = 1
            };

            var strokeText = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = new Xamarin.Forms.Color(39d / 255d, 116d / 255d, 160d / 255d).ToSKColor(),
                StrokeWidth = 1,
                TextSize = 30,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName(
                    "Arial",
                    SKTypefaceStyle.Normal)
            };

            //Sinistra
            //Piccole
            float y = info.Height;
            // Every tick loop starts at the bottom edge and steps upward, so zero is at the
            // bottom. Small ticks, 10 pixels long, mark tenths of a unit: at Dpi 326 in centimetre
            // mode the step is 326 / 2.54 / 10 ≈ 12.8 pixels.
            while (y > 0)
            {
                canvas.DrawLine(0, y, 10, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio / 10d));
            }

            //Medie
            y = info.Height;
            // Half-unit ticks are 30 pixels long and drawn over the small ticks at the same
            // positions.
            while (y > 0)
            {
                canvas.DrawLine(0, y, 30, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio / 2d));
            }

            //Grandi & testo
            y = info.Height;
            int index = 0;
            while (y > 0)
            {
                // Whole-unit ticks are 60 pixels long and labelled from 1 upward at x = 70,
                // leaving the bottom tick unlabelled. Half the text height is added to centre the
                // digits on the tick.
                if (index > 0)
                {
                    string testo = index.ToString();
                    var textBounds = new SKRect();
                    strokeText.MeasureText(testo, ref textBounds);

                    canvas.DrawText(testo, 70, y + (textBounds.Height / 2), strokeText);
                }
                index++;

                canvas.DrawLine(0, y, 60, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio));
            }

            //Destra
            //Piccole
            y = info.Height;
            // The right edge mirrors the left, with labels right-aligned so they end 70 pixels
            // from the edge.
            while (y > 0)
            {
                canvas.DrawLine(info.Width - 10, y, info.Width, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio / 10d));
            }

            //Medie
            y = info.Height;
            while (y > 0)
            {
                canvas.DrawLine(info.Width - 30, y, info.Width, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio / 2d));
            }

            //Grandi & testo
            y = info.Height;
            index = 0;
            while (y > 0)
            {
                if (index > 0)
                {
                    string testo = index.ToString();
                    var textBounds = new SKRect();
                    strokeText.MeasureText(testo, ref textBounds);
                    canvas.DrawText(testo, info.Width - 70 - textBounds.Width, y + (textBounds.Height / 2), strokeText);
                }
                index++;
                canvas.DrawLine(info.Width - 60, y, info.Width, y, strokeFondo);
                y = (float)(y - (Dpi / Ratio));
            }
        }
        /// <summary>
        /// Switches between centimetre and inch modes and repaints only the tick surface; the band
        /// label picks up the new Ratio on its next repaint.
        /// </summary>
        void Handle_Measure(object sender, System.EventArgs e)
        {
            if (Ratio == InchRatio)
            {
                UnitButton.Source = "inch_button";
                Ratio = 1d;
            }
            else
            {
                UnitButton.Source = "cm_button";
                Ratio = InchRatio;
            }
            Surface.InvalidateSurface();
        }
        void IRighello.TouchesBegan(double x, double y)
        {
            State = TouchState.Begin;
            
            // Converts the touch from page units to LayerModalita canvas pixels, which assumes the
            // layer spans the page height. Example: on a page 800 high with a 1600-pixel canvas, a
            // touch at 300 becomes 600. MovedPosition is zeroed until the first move arrives.
            StartY = (float)y;
            StartY = (float)(LayerModalita.CanvasSize.Height * StartY / this.Height);
            MovedPosition = new Point(0, 0);
        }
        void IRighello.TouchesMoved(double x, double y)
        {
            State = TouchState.Moving;
            
            // Clamps the finger to the page so a band edge cannot be dragged past the canvas.
            if (y < 0)
            {
                y = 0;
            } else if (y > this.Height)
            {
                y = this.Height;
            }

            float xx = (float)(LayerModalita.CanvasSize.Width * x / this.Width);
            float yy = (float)(LayerModalita.CanvasSize.Height * y / this.Height);
            
            MovedPosition = new Point(xx, yy);
            LayerModalita.InvalidateSurface();
        }
        void IRighello.TouchesEnded(double x, double y)
        {
            // Commits the shown edges so the next drag starts where this one ended. In single mode
            // only the top edge ever moves, so Y2 is left as is.
            if (Modalita == ModalitaRighello.Singola)
            {
                Y1 = CurrentY1;
            } else
            {
                Y1 = CurrentY1;
                Y2 = CurrentY2;
            }
        }
        void ShowInterface()
        {
            CloseButton.IsVisible = false;
            LayerModalita.IsVisible = false;
            OverlaySwipe.IsVisible = false;
        }
        /// <summary>
        /// Turns the page into a full-screen measuring view: the band, overlay and close button
        /// appear, and the first two grid rows and Interface collapse.
        /// </summary>
        void HideInterface()
        {
            CloseButton.IsVisible = true;
            LayerModalita.IsVisible = true;
            OverlaySwipe.IsVisible = true;

            Container.RowDefinitions[0].Height = 0;
            Container.RowDefinitions[1].Height = 0;
            Interface.IsVisible = false;
        }
        void HandleModalitaSingola(object sender, EventArgs e)
        {
            // The new page carries the current unit and is pushed modally; OnSizeAllocated places
            // its band once the page is laid out.
            RighelloPage page = new RighelloPage();
            page.HideInterface();
            page.Modalita = ModalitaRighello.Singola;
            page.Ratio = Ratio;
            Navigation.PushModalAsync(page);
        }
        void HandleModalitaDoppia(object sender, EventArgs e)
        {
            RighelloPage page = new RighelloPage();
            page.HideInterface();
            page.Modalita = ModalitaRighello.Doppia;
            page.Ratio = Ratio;
            Navigation.PushModalAsync(page);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Resets the band on every resize: single mode spans half height to the bottom, double
            // mode one quarter to three quarters. The drag offset is cleared so the current edges
            // equal the committed ones.
            if (Modalita == ModalitaRighello.Singola)
            {
                Y1 = LayerModalita.CanvasSize.Height / 2;
                Y2 = LayerModalita.CanvasSize.Height;
                StartY = 0;
                CurrentY1 = Y1;
                CurrentY2 = Y2;
                MovedPosition = new Xamarin.Forms.Point(0, 0);
                LayerModalita.InvalidateSurface();
            }
            if (Modalita == ModalitaRighello.Doppia)
            {
                Y1 = LayerModalita.CanvasSize.Height / 4;
                Y2 = (LayerModalita.CanvasSize.Height / 4) * 3;
                StartY = 0;
                CurrentY1 = Y1;
                CurrentY2 = Y2;
                MovedPosition = new Xamarin.Forms.Point(0, 0);
                LayerModalita.InvalidateSurface();
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The analytics view is sent on Android only.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Righello");
            }
        }
        void Handle_Chiudi(object sender, EventArgs e)
        {
            // Closes the modal measuring copy with animation.
            Navigation.PopModalAsync(true);
        }
    }
}
