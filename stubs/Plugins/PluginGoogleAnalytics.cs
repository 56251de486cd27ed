// Stands in for the Plugin.GoogleAnalytics package (GoogleAnalytics.Current, its Config and Tracker): nothing
// leaves the phone; the tracker keeps the views sent, in order, and prints each one.
using System;
using System.Collections.Generic;
using Plugin.GoogleAnalytics.Abstractions;

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public TrackerConfig Config { get; } = new TrackerConfig();

        public Tracker Tracker { get; private set; }

        public void InitTracker()
        {
            Tracker = new Tracker(Config);
        }
    }
}

namespace Plugin.GoogleAnalytics.Abstractions
{
    public class TrackerConfig
    {
        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }

    public class Tracker
    {
        readonly TrackerConfig config;

        public Tracker(TrackerConfig config)
        {
            this.config = config;
        }

        public List<string> Views { get; } = new List<string>();

        public void SendView(string screenName)
        {
            lock (Views)
            {
                Views.Add(screenName);
            }
            Console.WriteLine("GoogleAnalytics " + config.AppName + " " + config.AppVersion + ": view " + screenName);
        }
    }
}
