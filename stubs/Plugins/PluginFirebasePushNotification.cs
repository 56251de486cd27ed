// Stands in for the Plugin.FirebasePushNotification package (CrossFirebasePushNotification and its events):
// the token and the subscribed topics are kept in the file "FirebasePushNotification.txt" of the phone's
// storage folder. The stand-in phone delivers a notification the user opens through
// FirebasePushNotificationManager.OpenNotification(data), which raises OnNotificationOpened.
using System;
using System.Collections.Generic;
using System.Linq;
using caltarix.Plugins;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Keeps the token and topics only in the phone's storage file, unlike the real plugin, which
    /// gets the token from Firebase and subscribes topics on its servers: here the token is a
    /// random GUID made at the first registration and raised through OnTokenRefresh on every call,
    /// topics are a comma-joined list, OnNotificationReceived and OnNotificationAction never fire,
    /// and an opened notification has an empty Identifier.
    /// </summary>
    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        const string File = "FirebasePushNotification.txt";

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
#pragma warning disable CS0067 // the stand-in phone sends no foreground message and has no action buttons
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;
#pragma warning restore CS0067

        public string[] SubscribedTopics
        {
            get
            {
                string topics;
                PhoneStorage.Read(File).TryGetValue("topics", out topics);
                return string.IsNullOrEmpty(topics) ? new string[0] : topics.Split(',');
            }
        }

        public void RegisterForPushNotifications()
        {
            string token;
            if (!PhoneStorage.Read(File).TryGetValue("token", out token))
            {
                token = Guid.NewGuid().ToString("N");
                PhoneStorage.Write(File, "token", token);
            }
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public void Subscribe(string topic)
        {
            var topics = SubscribedTopics.ToList();
            if (!topics.Contains(topic))
                topics.Add(topic);
            PhoneStorage.Write(File, "topics", string.Join(",", topics));
        }

        public void Unsubscribe(string topic)
        {
            PhoneStorage.Write(File, "topics", string.Join(",", SubscribedTopics.Where(t => t != topic)));
        }

        // Called by the stand-in phone when the user opens a notification carrying this data.
        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, ""));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier)
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }
}
