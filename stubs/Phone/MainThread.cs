// Part of the phone stand-in: the phone's one main thread. Posted actions and timer callbacks run
// on it in order; await continuations of code running there come back to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace MimeTor.Phone
{
    public sealed class MainThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<Action> actions = new Queue<Action>();
        readonly List<(TimeSpan due, TimeSpan interval, Func<bool> callback)> timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        TimeSpan lastAction;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public void Post(Action action)
        {
            lock (gate)
            {
                actions.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add((clock.Elapsed + interval, interval, callback));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and gives its result; an exception it throws is
        /// thrown here.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new AggregateException(error);
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits until no posted action has run for the quiet time, or until the limit passes;
        /// timers go on running meanwhile.
        /// </summary>
        public void Settle(TimeSpan quiet, TimeSpan limit)
        {
            var start = clock.Elapsed;
            while (clock.Elapsed - start < limit)
            {
                Thread.Sleep(50);
                lock (gate)
                {
                    if (actions.Count == 0 && clock.Elapsed - lastAction >= quiet)
                        return;
                }
            }
        }

        /// <summary>
        /// Lets the time pass while the main thread goes on working.
        /// </summary>
        public void Wait(TimeSpan time)
        {
            Thread.Sleep(time);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                var posted = false;
                lock (gate)
                {
                    while (next == null)
                    {
                        if (actions.Count > 0)
                        {
                            next = actions.Dequeue();
                            posted = true;
                            lastAction = clock.Elapsed;
                            break;
                        }
                        var now = clock.Elapsed;
                        var dueIndex = timers.FindIndex(t => t.due <= now);
                        if (dueIndex >= 0)
                        {
                            var timer = timers[dueIndex];
                            timers.RemoveAt(dueIndex);
                            next = () =>
                            {
                                if (timer.callback())
                                    StartTimer(timer.interval, timer.callback);
                            };
                            break;
                        }
                        var wait = timers.Count == 0 ? TimeSpan.FromMilliseconds(500) : timers.Min(t => t.due) - now;
                        Monitor.Wait(gate, wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
                    }
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    // A phone would close the app; the stand-in prints the fault and goes on.
                    Console.WriteLine("unhandled: " + e.GetBaseException().Message);
                }
                if (posted)
                    lock (gate)
                        lastAction = clock.Elapsed;
            }
        }
    }
}
