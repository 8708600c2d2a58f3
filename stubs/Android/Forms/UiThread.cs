// Stand-in for the Android main thread (looper) under Xamarin.Forms.Platform.Android: one dedicated thread with a
// work queue. It runs Device.BeginInvokeOnMainThread actions, Device.StartTimer ticks, animation ticks and the
// continuations of awaits begun on it (its SynchronizationContext). The phone waits for it to be idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class UiThread
    {
        private static readonly object gate = new object();
        private static readonly Queue<(Action Action, bool Periodic)> queue = new Queue<(Action, bool)>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static Thread thread;
        private static int foreground;
        private static long lastWork;
        private static long backgroundRuns;
        private static readonly AsyncLocal<object> fromUiThread = new AsyncLocal<object>(OnContextChanged);

        /// <summary>Exceptions thrown by work on the UI thread (a real phone would crash); the phone shows them.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Raised on the UI thread each time its queue empties (the platform lays out and shows pages then).</summary>
        internal static event Action Idle;

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Post(Action action) => Enqueue(action, false);

        /// <summary>Work of timers and animations: it does not keep the thread from counting as idle.</summary>
        internal static void PostPeriodic(Action action) => Enqueue(action, true);

        private static void Enqueue(Action action, bool periodic)
        {
            lock (gate)
            {
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
                    thread.Start();
                }
                queue.Enqueue((action, periodic));
                if (!periodic)
                {
                    foreground++;
                }
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Waits until for a moment the UI thread has had no work and no work it started in the background
        /// has run, or the timeout passes. Returns whether it got idle. Background work is what carries the UI thread's
        /// execution context (tasks, timers and threads started from it); a thread blocked in a long wait is quiet.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var until = clock.Elapsed + timeout;
            long quietSince = clock.ElapsedMilliseconds, seen = -1;
            while (clock.Elapsed < until)
            {
                bool idle;
                lock (gate)
                {
                    idle = foreground == 0 && clock.ElapsedMilliseconds - lastWork >= 50;
                }
                long now = Interlocked.Read(ref backgroundRuns);
                if (!idle || now != seen)
                {
                    quietSince = clock.ElapsedMilliseconds;
                    seen = now;
                }
                else if (clock.ElapsedMilliseconds - quietSince >= 150)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Counts each time a thread starts running work that came from the UI thread.</summary>
        private static void OnContextChanged(AsyncLocalValueChangedArgs<object> args)
        {
            if (args.ThreadContextChanged && args.CurrentValue != null)
            {
                Interlocked.Increment(ref backgroundRuns);
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            fromUiThread.Value = gate;
            // After work the platform refreshes the screen once the queue is empty; the refresh counts as
            // foreground work only when foreground work came before it.
            bool refresh = false, refreshForeground = false;
            while (true)
            {
                (Action Action, bool Periodic) item;
                lock (gate)
                {
                    if (queue.Count == 0 && refresh)
                    {
                        item = (() => Idle?.Invoke(), !refreshForeground);
                        if (refreshForeground)
                        {
                            foreground++;
                        }
                        refresh = refreshForeground = false;
                    }
                    else
                    {
                        while (queue.Count == 0)
                        {
                            Monitor.Wait(gate);
                        }
                        item = queue.Dequeue();
                        refresh = true;
                        refreshForeground |= !item.Periodic;
                    }
                }
                try
                {
                    item.Action();
                }
                catch (Exception ex)
                {
                    lock (Errors)
                    {
                        Errors.Add(ex);
                    }
                    Console.Error.WriteLine("UI thread: " + ex);
                }
                if (!item.Periodic)
                {
                    lock (gate)
                    {
                        foreground--;
                        lastWork = clock.ElapsedMilliseconds;
                    }
                }
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
