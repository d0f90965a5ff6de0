/*
 * Keeps a registry of tasks keyed by task id, subscribes to each task's TaskInfo changes and
 * passes them on to every listener in order. The registry is guarded by lock on the instance;
 * Cancel(taskId) looks the task up under the lock but cancels it outside. The manager also owns a
 * default cancellation token source, replaced by Refresh and whenever the last task is deleted.
 * Unobserved task exceptions anywhere in the process are logged and marked observed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MilaRo.Tasks;
using MilaRo.Common.Diagnostics;
using System.Runtime.CompilerServices;


namespace MilaRo.Tasks
{
    public class TaskManager
    {
        private const string TAG = "TaskManager";

        private Dictionary<string, TaskBase> Tasks = new Dictionary<string, TaskBase>();

        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Each read returns the current source's token, so callers that read it before a
        /// replacement keep the old token.
        /// </summary>
        public CancellationToken DefaultCT
        {
            get
            {
                return cts.Token;
            }
        }

        public List<ITaskEventListener> Listeners { get; set; }

        public TaskManager()
        {
            // Each constructed manager adds its own handler to this process-wide event.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            Listeners = new List<ITaskEventListener>();
        }

        public void Refresh()
        {
            cts = new CancellationTokenSource();
        }

        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Logger.W(TAG, "TaskScheduler_UnobservedTaskException: " + e.Exception.ToString());
            e.SetObserved();
        }

        public ITaskInfo GetTaskInfo(string taskId)
        {
            TaskBase task = null;
            lock (this)
            {
                if (Tasks.TryGetValue(taskId, out task))
                    return task.TaskInfo;
            }

            return null;
        }
        public void AddTask(TaskBase st)
        {
            lock (this)
            {
                Assert.IsFalse(Tasks.ContainsKey(st.TaskInfo.TaskId));
                Tasks.Add(st.TaskInfo.TaskId, st);
                // A task is subscribed only when it is added; a TaskInfo replaced later by
                // TaskBase.Clear is not subscribed.
                st.TaskInfo.TaskInfoChangedEvent += OnTaskInfoChangedEvent;
            }
        }

        public void DeleteTask(string taskId)
        {
            lock (this)
            {
                if (Logger.IsD) Logger.D(TAG, "DeleteTask:\t" + taskId.ToString());
                TaskBase st = null;
                Tasks.TryGetValue(taskId, out st);
                if (st != null)
                {
                    // Unsubscribing first means state changes that follow the cancel are not
                    // forwarded to listeners.
                    st.TaskInfo.TaskInfoChangedEvent -= OnTaskInfoChangedEvent;
                    st.Cancel();
                }

                // An unknown id only logs a warning.
                if (!Tasks.Remove(taskId))
                {
                    Logger.W(TAG, "Delete Task failed, taskID = " + taskId);
                }

                // Only the source is replaced; anyone holding an earlier DefaultCT keeps the old
                // token.
                if (Tasks.Count == 0)
                {
                    //refresh for next operation
                    cts = new CancellationTokenSource();
                }
            }
        }

        public void Cancel()
        {
            // Cancels only the default source; registered tasks use their own sources and are not
            // cancelled here.
            Assert.NotNull(cts);
            cts.Cancel();
        }

        public void Cancel(string taskId)
        {
            TaskBase task = null;
            lock (this)
            {
                Tasks.TryGetValue(taskId, out task);
            }
            if (task != null)
            {
                task.Cancel();
            }
        }

        public void DeleteAllTasks()
        {
            string[] taskIds=null;
            lock (this)
            {
                // Ids are copied under the lock, and each DeleteTask then takes the lock again for
                // one task.
                taskIds = Tasks.Keys.ToArray();
            }

            if (taskIds != null)
            {
                foreach (string taskId in taskIds)
                {
                    DeleteTask(taskId);
                }
            }
        }

        protected void OnTaskInfoChangedEvent(ITaskInfo ti)
        {
            try
            {
                // A listener that throws stops the loop, so later listeners miss that change; the
                // exception is logged and not rethrown.
                foreach (ITaskEventListener listener in Listeners)
                {
                    listener.OnTaskInfoChanged(ti);
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, string.Format("Fire taskInfo change event failed: " + e.ToString()));
            }
        }
    }
}
