/*
 * Adds shake detection to the MessaggioFullScreen page on Android. OnElementChanged keeps the page
 * as IShake and moves the Appearing and Disappearing handlers from the old page to the new one.
 * Appearing subscribes this renderer to the default accelerometer and sends
 * allowLandScapePortrait. Disappearing unsubscribes it and sends preventLandScape. OnSensorChanged
 * compares readings taken more than 250 ms apart and calls the page's Shaking once when a derived
 * speed first exceeds 800.
 */
using System;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static caltarix.Common.ShakeHelper;

[assembly: ExportRenderer(typeof(caltarix.Pages.MessaggioFullScreen), typeof(caltarix.Droid.MessaggioFullScreenPageRenderer))]

namespace caltarix.Droid
{
    public class MessaggioFullScreenPageRenderer : PageRenderer, Android.Hardware.ISensorEventListener
    {
        /// <summary>
        /// Set with an as cast, so it is null for a page that does not implement IShake.
        /// OnSensorChanged checks for that case.
        /// </summary>
        IShake FormPage;

        /// <summary>
        /// Remains false until the first accepted accelerometer event, which only records the
        /// baseline time and values.
        /// </summary>
        bool hasUpdated = false;

        DateTime lastUpdate;

        float last_x, last_y, last_z;

		private  const int ShakeDetectionTimeLapse = 250;

		private  const double ShakeThreshold = 800;

		/// <summary>
		/// Latch that is true while consecutive compared samples stay above the threshold, so one
		/// long shake produces a single Shaking call.
		/// </summary>
		bool Shaking;

		public MessaggioFullScreenPageRenderer(Android.Content.Context context) : base(context)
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
        /// Accuracy changes are ignored. The method is required by ISensorEventListener.
        /// </summary>
        public void OnAccuracyChanged(Android.Hardware.Sensor sensor, Android.Hardware.SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(Android.Hardware.SensorEvent e)
        {
            // Returns before reading any value when the page is not IShake, so hasUpdated and the
            // baseline stay unset and no Shaking call can occur.
            if (FormPage == null)
                return;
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
                    // Events within 250 ms of the last compared sample are discarded without
                    // updating anything.
                    if ((curTime - lastUpdate).TotalMilliseconds > ShakeDetectionTimeLapse)
                    {
                        float diffTime = (float)(curTime - lastUpdate).TotalMilliseconds;
                        lastUpdate = curTime;
                        // Only the sum of the three axes is compared, so changes on different axes
                        // can cancel each other. Example: sums going from 10 to 35 over 300 ms
                        // give 25 / 300 * 10000 ≈ 833, which is above 800 and counts as a shake. A
                        // change of 20 over the same time gives ≈ 667, which does not.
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
                            // A sample at or below the threshold resets the latch, so the next
                            // fast sample triggers a new Shaking call.
                            Shaking = false;
                        }

                        // The baseline moves only when a sample is compared, keeping each
                        // comparison at least 250 ms long.
                        last_x = x;
                        last_y = y;
                        last_z = z;
                    }
                }
            }
        }

        /// <summary>
        /// Starts accelerometer updates at Game rate and allows both orientations. It pairs with
        /// OnPageDisappearing.
        /// </summary>
        private void OnPageAppearing(object sender, EventArgs e)
        {
            Android.Hardware.SensorManager sm = Context.GetSystemService(Android.Content.Context.SensorService) as Android.Hardware.SensorManager;
            var sensor = sm.GetDefaultSensor(Android.Hardware.SensorType.Accelerometer);
            // Game delay delivers events much more often than every 250 ms, and OnSensorChanged
            // discards the extras.
            sm.RegisterListener(this, sensor, Android.Hardware.SensorDelay.Game);
            MessagingCenter.Send<MessaggioFullScreenPageRenderer>(this, "allowLandScapePortrait");
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            Android.Hardware.SensorManager sm = Context.GetSystemService(Android.Content.Context.SensorService) as Android.Hardware.SensorManager;
            // The baseline fields are not reset here, so the first sample after the page reappears
            // is compared with values from before it disappeared.
            sm.UnregisterListener(this);
            MessagingCenter.Send<MessaggioFullScreenPageRenderer>(this, "preventLandScape");
        }
    }
}
