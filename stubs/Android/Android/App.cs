// Stands in for Android.App: the activity (its lifecycle, driven by the phone through the Perform*
// methods, the back button, the requested orientation, the UI thread), the [Activity] attribute, the
// application context, AlertDialog and the fragments an activity hosts.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
    }

    public class Application : Context
    {
        static Context context;

        /// <summary>
        /// The application's context.
        /// </summary>
        public static Context Context => context ?? (context = new Application());
    }

    public class Activity : Context
    {
        public Activity()
        {
            FragmentManager = new FragmentManager(this);
            // As in the manifest: the orientation the [Activity] attribute asks for.
            RequestedOrientation = GetType().GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation ?? ScreenOrientation.Unspecified;
        }

        public FragmentManager FragmentManager { get; }

        public bool IsFinishing { get; private set; }

        public virtual ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            // Finish only marks the activity here. On Android, Finish also has the system close
            // the activity and run OnPause, OnStop and OnDestroy; here those run only when the
            // Perform methods are called.
            IsFinishing = true;
        }

        public void RunOnUiThread(Action action)
        {
            if (Xamarin.Forms.Device.IsInvokeRequired)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }

    public class AlertDialog
    {
        /// <summary>
        /// The dialogs on the screen now, oldest first, for the phone to show and answer.
        /// </summary>
        public static List<AlertDialog> Shown { get; } = new List<AlertDialog>();

        readonly Dictionary<int, Widget.Button> buttons = new Dictionary<int, Widget.Button>();

        protected AlertDialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsShowing { get; private set; }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        /// <summary>
        /// The positive button; a click calls handler and closes the dialog.
        /// </summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Widget.Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs((int)DialogButtonType.Positive));
                Dismiss();
            };
            buttons[(int)DialogButtonType.Positive] = button;
        }

        public Widget.Button GetButton(int whichButton)
        {
            return buttons.TryGetValue(whichButton, out var button) ? button : null;
        }

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Shown.Add(this);
            Console.WriteLine("ALERT: " + Title + " / " + Message);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Shown.Remove(this);
        }

        public class Builder
        {
            readonly Context context;

            public Builder(Context context)
            {
                this.context = context;
            }

            public AlertDialog Create() => new AlertDialog(context);
        }
    }

    public class Fragment
    {
        public Activity Activity { get; private set; }
        public string Tag { get; private set; }
        public bool IsAdded => Activity != null;

        /// <summary>
        /// The fragment's view, made when it is attached.
        /// </summary>
        public Views.View View { get; protected set; }

        public virtual void OnAttach(Context context) { }
        public virtual void OnDetach() { }

        internal void Attach(Activity activity, string tag)
        {
            Activity = activity;
            Tag = tag;
            // Only OnAttach runs on add, and only OnDetach on remove. Android also takes a
            // fragment through OnCreate, OnCreateView and the later lifecycle calls, so here View
            // stays unset unless a subclass sets it.
            OnAttach(activity);
        }

        internal void Detach()
        {
            OnDetach();
            Activity = null;
        }
    }

    public class FragmentManager
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => added.Find(f => f.Tag == tag);

        internal void Add(Fragment fragment, string tag)
        {
            // Adding the same fragment twice lists and attaches it twice here, where Android
            // throws IllegalStateException.
            added.Add(fragment);
            fragment.Attach(activity, tag);
        }

        internal void Remove(Fragment fragment)
        {
            if (added.Remove(fragment))
                fragment.Detach();
        }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager manager;
        readonly List<Action<FragmentManager>> operations = new List<Action<FragmentManager>>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            operations.Add(m => m.Add(fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(m => m.Remove(fragment));
            return this;
        }

        /// <summary>
        /// As on Android, the operations run later on the UI thread.
        /// </summary>
        public int Commit()
        {
            // A second Commit of the same transaction queues its operations again here, where
            // Android throws IllegalStateException. The -1 matches Android's result when nothing
            // was added to the back stack.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => operations.ForEach(operation => operation(manager)));
            return -1;
        }
    }
}
