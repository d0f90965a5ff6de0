/*
 * Runs work on a long-running background task after an optional delay, then passes the same state
 * to a callback on a given dispatcher's thread. Start packs its arguments into TaskParams, and
 * Task_Run unpacks them. The cancellation token only matters before the work begins: cancelling
 * later stops neither the work nor the callback.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MilaRo.Common
{
    public class AsyncTaskHelper
    {
        public delegate void DoWorkDelegate(object state);
        public delegate void CallbackDelegate(object state);

        private struct TaskParams
        {
            public Dispatcher dispatcher;
            public DoWorkDelegate doWork;
            public CallbackDelegate callback;
            public object state;
            public CancellationToken ct;
            public int delay;
            public EventWaitHandle uiWaitHandle;
        }

        public static void Start(DoWorkDelegate doWork, CallbackDelegate callback, object state, Dispatcher dispatcher, CancellationToken ct, int delay, EventWaitHandle uiWaitHandle = null)
        {
            TaskParams para = new TaskParams
            {
                dispatcher = dispatcher,
                doWork = doWork,
                callback = callback,
                state = state,
                ct = ct,
                delay = delay,
                uiWaitHandle = uiWaitHandle
            };
            Task.Factory.StartNew(Task_Run, para, ct, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        static void Task_Run(object state)
        {
            var para = (TaskParams)state;
            // Waits up to delay milliseconds on the token's handle and returns without work or
            // callback if cancellation arrives first; a delay of 0 checks the token once.
            if (para.ct.WaitHandle.WaitOne(para.delay)) return;
            para.doWork(para.state);
            if (para.uiWaitHandle != null)
            {
                para.uiWaitHandle.Set();
            }
            // Invoke blocks this worker until the callback has run on the dispatcher thread.
            // uiWaitHandle has already been signalled by then, as soon as the work finished.
            para.dispatcher.Invoke(para.callback, para.state);
        }
    }
}
