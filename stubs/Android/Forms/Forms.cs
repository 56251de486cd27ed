// Stands in for Xamarin.Forms.Platform.Android.Forms (Forms.Init): gives Xamarin.Forms the phone's
// services (UI thread, timers, ticker, screen, browser, sizes), registers the Properties store and the
// system styles, and registers the app's [assembly: ExportRenderer] and [assembly: Dependency].
using System;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Runs on the UI thread (UiThread.Main), as the activity's OnCreate does.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            var ui = UiThread.Main;
            var metrics = activity.Resources.DisplayMetrics;
            var info = new AndroidDeviceInfo();
            info.SetScreen(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            Device.Info = info;
            Device.PlatformServices = new AndroidPlatformServices(ui, activity);
            Ticker.SetDefault(null);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);

            // The app's assemblies, so the attributes in them are found.
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            DependencyService.Register<Deserializer>();
            DependencyService.Register<ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
