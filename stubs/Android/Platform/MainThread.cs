// Stands in for the Android device's main (UI) thread and its looper: one thread running a queue of work.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace WelvaDex.Stubs.Android.Platform
{
    /// <summary>
    /// The device's main thread: every view is touched here. Work is posted to its queue and run
    /// in order; async continuations come back to it through its SynchronizationContext.
    /// </summary>
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread thread;
        private static int running;
        private static long lastActivity = Stopwatch.GetTimestamp();
        private static int httpInFlight;

        /// <summary>
        /// Raised on the main thread with an exception that escaped a piece of work; the thread
        /// keeps running (on the device the app would crash).
        /// </summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>
        /// Raised after each piece of work, before the next one (the host checks the page shown).
        /// </summary>
        public static event Action AfterEach;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        internal static void Start()
        {
            if (thread != null)
                return;

            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
            HttpActivity.Watch(delta => Interlocked.Add(ref httpInFlight, delta));
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref running, 1);
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[main thread] {ex}");
                    try { UnhandledException?.Invoke(ex); } catch { }
                }
                finally
                {
                    Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }

        public static void Post(Action action)
        {
            Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
            queue.Add(action);
        }

        /// <summary>
        /// Runs the function on the main thread and waits for it (inline when already there).
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
                return function();

            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits (from another thread) until the main thread has nothing to do: its queue is empty,
        /// no HTTP request is in flight and nothing was posted or ended on the thread pool for the settle time; gives up after max.
        /// </summary>
        public static void WaitUntilIdle(TimeSpan settle, TimeSpan max)
        {
            var watch = Stopwatch.StartNew();
            var completed = ThreadPool.CompletedWorkItemCount;
            while (watch.Elapsed < max)
            {
                // Work ending on the thread pool (a response read, a cache lookup) counts as activity too.
                if (ThreadPool.CompletedWorkItemCount != completed)
                {
                    completed = ThreadPool.CompletedWorkItemCount;
                    Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
                }
                var quiet = Stopwatch.GetElapsedTime(Interlocked.Read(ref lastActivity));
                if (queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref httpInFlight) <= 0 && quiet >= settle)
                    return;
                Thread.Sleep(20);
            }
        }

        public static void WaitUntilIdle() => WaitUntilIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(20));

        private class MainSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// Counts the HTTP requests of this process that are waiting for their answer, from the
        /// events HttpClient publishes.
        /// </summary>
        private class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private readonly Action<int> onChange;

            private HttpActivity(Action<int> onChange) => this.onChange = onChange;

            public static void Watch(Action<int> onChange) => DiagnosticListener.AllListeners.Subscribe(new HttpActivity(onChange));

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, name => name == "System.Net.Http.HttpRequestOut" || name == "System.Net.Http.HttpRequestOut.Start" || name == "System.Net.Http.HttpRequestOut.Stop");
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key.EndsWith(".Start"))
                    onChange(1);
                else if (value.Key.EndsWith(".Stop"))
                {
                    onChange(-1);
                    Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
                }
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }
    }
}
