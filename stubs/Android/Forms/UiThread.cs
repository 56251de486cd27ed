// Stands in for Android's main looper (the UI thread with its message queue and Handler.PostDelayed): one
// thread runs the posted actions and the due timers, one at a time, in order. The stand-in phone decides
// when time passes: the thread runs only inside Run/Idle/Invoke and is held between them, so what the app
// does between two inputs follows from the inputs alone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public class UiThread
    {
        class Timer
        {
            public long Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        class Context : SynchronizationContext
        {
            readonly UiThread ui;

            public Context(UiThread ui)
            {
                this.ui = ui;
            }

            public override void Post(SendOrPostCallback d, object state) => ui.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (ui.IsCurrent)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    ui.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// The phone's UI thread (the last one started).
        /// </summary>
        public static UiThread Main { get; private set; }

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        bool running, untilIdle, stopped, holdAfterStep;
        long until;

        UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        }

        /// <summary>
        /// Runs after each action or timer, on the UI thread (the platform redraws the screen there).
        /// </summary>
        public event Action StepDone;

        /// <summary>
        /// An exception the app let escape on the UI thread (on a phone the app would crash).
        /// </summary>
        public event Action<Exception> Crashed;

        public bool IsCurrent => Thread.CurrentThread == thread;

        long Now => clock.ElapsedMilliseconds;

        public static UiThread Start()
        {
            var ui = new UiThread();
            ui.thread.Start();
            Main = ui;
            return ui;
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Calls callback on the UI thread every interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = Now + (long)interval.TotalMilliseconds, Interval = interval, Callback = callback });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Lets the UI thread run for this time, then holds it.
        /// </summary>
        public void Run(TimeSpan time)
        {
            lock (gate)
            {
                until = Now + (long)time.TotalMilliseconds;
                untilIdle = false;
                Drive();
            }
        }

        /// <summary>
        /// Lets the UI thread run until nothing is queued and no timer is due, waiting a little for work
        /// that other threads are about to post (a finished file read, an answer of the local server);
        /// 2 seconds at most (an app that keeps posting work is never idle).
        /// </summary>
        public void Idle()
        {
            lock (gate)
            {
                until = Now + 2000;
                do
                {
                    untilIdle = true;
                    Drive();
                    Monitor.Wait(gate, 50);
                }
                while (queue.Count > 0 && Now < until && !stopped);
            }
        }

        /// <summary>
        /// Runs action on the UI thread (after what is queued before it) and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            bool done = false;
            Exception error = null;
            Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done = holdAfterStep = true;
            });
            lock (gate)
            {
                until = long.MaxValue;
                untilIdle = true;
                while (!done && !stopped)
                    Drive();
            }
            if (error != null)
                throw error;
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Ends the thread; what is still queued is dropped.
        /// </summary>
        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                timers.Clear();
                Monitor.PulseAll(gate);
            }
            if (!IsCurrent)
                thread.Join();
        }

        // Called with gate held: lets the loop run and waits until it holds again.
        void Drive()
        {
            running = true;
            Monitor.PulseAll(gate);
            while (running && !stopped)
                Monitor.Wait(gate);
        }

        Action Next()
        {
            if (queue.Count > 0)
                return queue.Dequeue();
            long now = Now;
            foreach (var timer in timers)
            {
                if (timer.Due <= now)
                {
                    timers.Remove(timer);
                    return () =>
                    {
                        if (timer.Callback())
                        {
                            lock (gate)
                            {
                                timer.Due = Now + (long)timer.Interval.TotalMilliseconds;
                                timers.Add(timer);
                            }
                        }
                    };
                }
            }
            return null;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context(this));
            while (true)
            {
                Action step;
                lock (gate)
                {
                    while (true)
                    {
                        if (stopped)
                            return;
                        if (running)
                        {
                            step = Now < until ? Next() : null;
                            if (step != null)
                                break;
                            long now = Now;
                            if (untilIdle || now >= until)
                            {
                                running = false;
                                Monitor.PulseAll(gate);
                                continue;
                            }
                            long wait = until - now;
                            foreach (var timer in timers)
                                wait = Math.Min(wait, timer.Due - now);
                            Monitor.Wait(gate, (int)Math.Max(1, wait));
                        }
                        else
                            Monitor.Wait(gate);
                    }
                }
                try
                {
                    step();
                    StepDone?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                lock (gate)
                {
                    if (holdAfterStep)
                    {
                        holdAfterStep = running = false;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }
    }
}
