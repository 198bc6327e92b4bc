// Stand-in for Android's main thread (android.os.Looper with its Handler messages) and for the
// worker threads that run services: the SynchronizationContexts that Forms, BackgroundWorker and
// async code capture there. Not part of Android's API; the phone stand-in uses it.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Android.StandIn
{
    /// <summary>
    /// One thread running queued messages in order. Delayed messages wait in a separate list and
    /// join the queue when due.
    /// </summary>
    internal sealed class MainLooper
    {
        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<KeyValuePair<DateTime, Action>> delayed = new List<KeyValuePair<DateTime, Action>>();
        private readonly Thread thread;
        private bool quitting;
        private bool running;
        private int operations;

        public MainLooper()
        {
            Context = new MainSynchronizationContext(this);
            Tasks = new MainTaskScheduler();
            thread = new Thread(loop) { Name = "main", IsBackground = true };
            thread.Start();
        }

        public MainSynchronizationContext Context { get; }

        /// <summary>TaskScheduler.Current while a message runs (see MainTaskScheduler).</summary>
        public MainTaskScheduler Tasks { get; }

        /// <summary>Run on the looper after each message, as drawing follows messages on a phone.</summary>
        public Action AfterMessage { get; set; }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void PostDelayed(TimeSpan delay, Action action)
        {
            lock (gate)
            {
                delayed.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + delay, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs on the looper and waits; inline when already there. Exceptions are rethrown.</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(100))
                {
                    if (Volatile.Read(ref quitting))
                    {
                        throw new InvalidOperationException("The phone was shut down.");
                    }
                }
            }
            error?.Throw();
        }

        public void OperationStarted() => Interlocked.Increment(ref operations);

        public void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// True when nothing is queued or running, no counted operation is pending and no task
        /// started from the main thread is still running.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    return queue.Count == 0 && !running && Volatile.Read(ref operations) == 0 && Tasks.IsIdle;
                }
            }
        }

        public void Quit()
        {
            lock (gate)
            {
                quitting = true;
                Monitor.PulseAll(gate);
            }
            if (!IsCurrentThread)
            {
                thread.Join(TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>Runs a message inline as a task of Tasks; its exception is rethrown.</summary>
        private void run(Action action)
        {
            if (action == null)
            {
                return;
            }
            var task = new Task(action);
            task.RunSynchronously(Tasks);
            if (task.IsFaulted)
            {
                ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
            }
        }

        private void loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (true)
                    {
                        if (quitting)
                        {
                            return;
                        }
                        DateTime now = DateTime.UtcNow;
                        DateTime nextDue = DateTime.MaxValue;
                        for (int i = 0; i < delayed.Count; i++)
                        {
                            if (delayed[i].Key <= now)
                            {
                                queue.Enqueue(delayed[i].Value);
                                delayed.RemoveAt(i);
                                i--;
                            }
                            else if (delayed[i].Key < nextDue)
                            {
                                nextDue = delayed[i].Key;
                            }
                        }
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                            running = true;
                            break;
                        }
                        if (nextDue == DateTime.MaxValue)
                        {
                            Monitor.Wait(gate);
                        }
                        else
                        {
                            Monitor.Wait(gate, nextDue - now);
                        }
                    }
                }
                try
                {
                    run(next);
                    run(AfterMessage);
                }
                catch (Exception ex)
                {
                    // On a phone an exception escaping the main thread kills the app; here it is
                    // reported and the looper goes on, so the device and tests can see it.
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
                    Phone.emit("crash: " + ex.GetType().FullName + ": " + ex.Message);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The scheduler that tasks started without one from the main thread go to (new Task().Start(),
    /// Task.Factory.StartNew, ContinueWith): they run on the thread pool as with the default
    /// scheduler, and are counted until they end, so that WaitIdle sees the work that will come back
    /// to the main thread. Each message runs inline as a task of this scheduler, which makes it
    /// TaskScheduler.Current there.
    /// </summary>
    internal sealed class MainTaskScheduler : TaskScheduler
    {
        private int pending;

        public bool IsIdle => Volatile.Read(ref pending) == 0;

        protected override void QueueTask(Task task)
        {
            Interlocked.Increment(ref pending);
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                try
                {
                    TryExecuteTask(task);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }, null);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return !taskWasPreviouslyQueued && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return null;
        }
    }

    /// <summary>The main thread's context: Post queues, Send runs there and waits, operations are counted.</summary>
    internal sealed class MainSynchronizationContext : SynchronizationContext
    {
        private readonly MainLooper looper;

        public MainSynchronizationContext(MainLooper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => looper.Send(() => d(state));

        public override void OperationStarted() => looper.OperationStarted();

        public override void OperationCompleted() => looper.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>
    /// The context of a thread that runs a service callback (Firebase calls services off the main
    /// thread): posts go to the thread pool, and both posts and operations are counted as pending.
    /// </summary>
    internal sealed class WorkerSynchronizationContext : SynchronizationContext
    {
        private int pending;

        public bool IsIdle => Volatile.Read(ref pending) == 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SynchronizationContext.SetSynchronizationContext(this);
                try
                {
                    d(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("FATAL EXCEPTION: worker\n" + ex);
                    Phone.emit("crash: " + ex.GetType().FullName + ": " + ex.Message);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(null);
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        public override void OperationStarted() => Interlocked.Increment(ref pending);

        public override void OperationCompleted() => Interlocked.Decrement(ref pending);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs action on a new thread that has this context, and waits for it to return. An
        /// exception escaping it is reported as a crash, as on the main thread.
        /// </summary>
        public void Run(Action action)
        {
            Interlocked.Increment(ref pending);
            var worker = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(this);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("FATAL EXCEPTION: service\n" + ex);
                    Phone.emit("crash: " + ex.GetType().FullName + ": " + ex.Message);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            })
            { Name = "service", IsBackground = true };
            worker.Start();
            worker.Join();
        }
    }
}
