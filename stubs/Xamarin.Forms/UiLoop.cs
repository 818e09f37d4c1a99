// Stand-in for the phone's UI thread and dialogs (Xamarin.Forms.Internals): a single-thread SynchronizationContext
// that the host / tests run until the app is idle, and the open alerts / action sheets waiting for an answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// Single-thread SynchronizationContext plus a list of open prompts. Post queues callbacks
    /// under a lock. RunUntilIdle drains the queue on the calling thread and records each exception
    /// in Errors. It returns once the queue is empty and either no counted async operation is still
    /// running or a Prompt is open. It throws TimeoutException when no work arrives within the
    /// timeout. Prompt.Ask adds to the shared open list and wakes the loop; Answer removes the
    /// prompt and completes its task. Install must run before RunUntilIdle.
    /// </summary>
    public static class UiLoop
    {
        sealed class Context : SynchronizationContext
        {
            public readonly object Gate = new object();
            public readonly Queue<(SendOrPostCallback cb, object state)> Queue = new Queue<(SendOrPostCallback, object)>();
            public readonly Thread Thread = Thread.CurrentThread;
            public int Running;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (Gate) { Queue.Enqueue((d, state)); Monitor.PulseAll(Gate); }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                    done.Wait();
                    if (error != null) throw error;
                }
            }

            public override void OperationStarted() { lock (Gate) Running++; }
            public override void OperationCompleted() { lock (Gate) { Running--; Monitor.PulseAll(Gate); } }
            public override SynchronizationContext CreateCopy() => this;
        }

        static Context current;

        // exceptions thrown by queued work and async void methods, in order
        public static List<Exception> Errors { get; } = new List<Exception>();

        // makes the calling thread the UI thread (a fresh one: no queued work, errors or open prompts)
        public static void Install()
        {
            current = new Context();
            SynchronizationContext.SetSynchronizationContext(current);
            lock (Errors) Errors.Clear();
            Prompt.CloseAll();
        }

        public static void RunUntilIdle(int timeoutMs = 30000)
        {
            var ctx = current ?? throw new InvalidOperationException("UiLoop.Install() has not been called.");
            var before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ctx);
            try
            {
                var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                while (true)
                {
                    (SendOrPostCallback cb, object state) work;
                    lock (ctx.Gate)
                    {
                        while (ctx.Queue.Count == 0)
                        {
                            if (ctx.Running <= 0 || Prompt.AnyOpen) return;
                            var left = deadline - DateTime.UtcNow;
                            if (left <= TimeSpan.Zero)
                                throw new TimeoutException($"The UI loop made no progress for {timeoutMs} ms ({ctx.Running} async operation(s) still running).");
                            Monitor.Wait(ctx.Gate, left);
                        }
                        work = ctx.Queue.Dequeue();
                    }
                    try { work.cb(work.state); }
                    catch (Exception e) { lock (Errors) Errors.Add(e); }
                    deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                }
            }
            finally { SynchronizationContext.SetSynchronizationContext(before); }
        }

        internal static void Post(Action action)
        {
            var ctx = current;
            if (ctx == null) action(); else ctx.Post(_ => action(), null);
        }

        // runs at once on the UI thread, or is posted to it from another thread
        internal static void RunOnUi(Action action)
        {
            var ctx = current;
            if (ctx == null || Thread.CurrentThread == ctx.Thread) action(); else ctx.Post(_ => action(), null);
        }

        internal static void Wake()
        {
            var ctx = current;
            if (ctx != null) lock (ctx.Gate) Monitor.PulseAll(ctx.Gate);
        }
    }

    // an alert, action sheet or plug-in question waiting for the user's answer
    public sealed class Prompt
    {
        static readonly List<Prompt> open = new List<Prompt>();
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        Prompt(string kind, string title, string message, string[] buttons)
        {
            Kind = kind; Title = title; Message = message; Buttons = (buttons ?? new string[0]).Where(b => b != null).ToList().AsReadOnly();
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public static IReadOnlyList<Prompt> Open { get { lock (open) return open.ToList().AsReadOnly(); } }
        internal static bool AnyOpen { get { lock (open) return open.Count > 0; } }

        public void Answer(string text)
        {
            lock (open) if (!open.Remove(this)) throw new InvalidOperationException("This prompt is not open.");
            answer.TrySetResult(text);
        }

        public static Task<string> Ask(string kind, string title, string message, params string[] buttons)
        {
            var p = new Prompt(kind, title, message, buttons);
            lock (open) open.Add(p);
            UiLoop.Wake();
            return p.answer.Task;
        }

        internal static void CloseAll() { lock (open) open.Clear(); }

        public override string ToString() => $"[{Kind}] {Title}: {Message} ({string.Join(" | ", Buttons)})";
    }
}
