/*
 * Adds shake detection to DadoPage on Android. OnElementChanged moves the Appearing and
 * Disappearing handlers from the old page to the new one and keeps the page as IShake. Appearing
 * registers this renderer as an accelerometer listener and sends allowLandScapePortrait through
 * MessagingCenter. Disappearing unregisters it and sends preventLandScape. Between those two
 * events, OnSensorChanged compares readings at least 250 ms apart and calls the page's Shaking
 * once each time a computed speed first rises above 800.
 */
using System;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static caltarix.Common.ShakeHelper;

[assembly: ExportRenderer(typeof(caltarix.Pages.DadoPage), typeof(caltarix.Droid.DadoPageRenderer))]

namespace caltarix.Droid
{
    public class DadoPageRenderer : PageRenderer, Android.Hardware.ISensorEventListener
    {
        /// <summary>
        /// Set with an as cast, so it is null when the page does not implement IShake.
        /// </summary>
        IShake FormPage;

        /// <summary>
        /// Stays false until the first accelerometer event, which only records its time and values
        /// as the baseline.
        /// </summary>
        bool hasUpdated = false;

        DateTime lastUpdate;

        float last_x, last_y, last_z;

		private  const int ShakeDetectionTimeLapse = 250;

		private  const double ShakeThreshold = 800;

		/// <summary>
		/// Latch that is true from the sample that detects a shake until a later sample falls at or
		/// below the threshold, so a continued shake raises Shaking only once.
		/// </summary>
		bool Shaking;

		public DadoPageRenderer(Android.Content.Context context) : base(context)
        {           
        }

        /// <summary>
        /// Listens to the accelerometer while the page shows.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.Appearing -= OnPageAppearing;
                e.OldElement.Disappearing -= OnPageDisappearing;
            }
            if (e.NewElement != null)
            {
                FormPage = e.NewElement as IShake;
                e.NewElement.Appearing += OnPageAppearing;
                e.NewElement.Disappearing += OnPageDisappearing;
            }
        }

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Accuracy changes are ignored. The method exists only to satisfy ISensorEventListener.
        /// </summary>
        public void OnAccuracyChanged(Android.Hardware.Sensor sensor, Android.Hardware.SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(Android.Hardware.SensorEvent e)
        {
            // get the change of the x,y,z values of the accelerometer
            if (e.Sensor.Type == Android.Hardware.SensorType.Accelerometer)
            {
                float x = e.Values[0];
                float y = e.Values[1];
                float z = e.Values[2];

                DateTime curTime = DateTime.Now;

                if (!hasUpdated)
                {
                    hasUpdated = true;
                    lastUpdate = curTime;
                    this.last_x = x;
                    this.last_y = y;
                    this.last_z = z;
                }
                else
                {
                    // Events that arrive within 250 ms of the last compared sample are dropped
                    // entirely, values included.
                    if ((curTime - lastUpdate).TotalMilliseconds > ShakeDetectionTimeLapse)
                    {
                        float diffTime = (float)(curTime - lastUpdate).TotalMilliseconds;
                        lastUpdate = curTime;
                        // The axes are summed before subtracting, so opposite movements on
                        // different axes can cancel out. Example: sums of 9.8 then 29.8 over 300
                        // ms give 20 / 300 * 10000 ≈ 667, which is no shake. The same change over
                        // 251 ms gives ≈ 797, still no shake. A change of 25 over 300 ms gives ≈
                        // 833, which counts as a shake.
                        float total = (x + y + z) - (last_x + last_y + last_z);
                        float speed = Math.Abs(total) / diffTime * 10000;

                        if (speed > ShakeThreshold)
                        {
                            if (!Shaking)
                            {
                                Shaking = true;
                                FormPage.Shaking();
                            }
                        }
                        else
                        {
                            // Any sample at or below the threshold re-arms the latch, so the next
                            // fast sample counts as a new shake.
                            Shaking = false;
                        }

                        // The baseline advances only on compared samples, so each comparison spans
                        // at least 250 ms.
                        last_x = x;
                        last_y = y;
                        last_z = z;
                    }
                }
            }
        }

        /// <summary>
        /// Registers at Game rate and allows landscape and portrait. OnPageDisappearing reverses
        /// both.
        /// </summary>
        private void OnPageAppearing(object sender, EventArgs e)
        {
            Android.Hardware.SensorManager sm = Context.GetSystemService(Android.Content.Context.SensorService) as Android.Hardware.SensorManager;
            var sensor = sm.GetDefaultSensor(Android.Hardware.SensorType.Accelerometer);
            // At Game delay, events arrive far more often than the 250 ms window uses, and the
            // surplus is discarded in OnSensorChanged.
            sm.RegisterListener(this, sensor, Android.Hardware.SensorDelay.Game);
            MessagingCenter.Send<DadoPageRenderer>(this, "allowLandScapePortrait");
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            Android.Hardware.SensorManager sm = Context.GetSystemService(Android.Content.Context.SensorService) as Android.Hardware.SensorManager;
            // hasUpdated, lastUpdate and the last values survive unregistering. After the page
            // reappears, its first sample is compared against the values from before it
            // disappeared.
            sm.UnregisterListener(this);
            MessagingCenter.Send<DadoPageRenderer>(this, "preventLandScape");
        }
    }
}
