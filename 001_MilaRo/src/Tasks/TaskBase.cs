/*
 * Base class for a two-phase task. Resolve runs DoResolve and execute runs DoExecute, each on a
 * long-running Task, and each phase moves the shared TaskInfo through WAITING, RESOLVING, RESOLVED
 * and EXECUTING to a final state chosen from how the background Task ended. Each phase has a
 * blocking and a non-blocking entry point; they differ only in whether the caller waits for the
 * continuation. During resolve, subclasses register actions through AddNewTaskAction, and
 * per-action Tasks report their outcome through Task_CheckExecuteActionResult. One
 * CancellationTokenSource serves both phases until Clear replaces it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using MilaRo.Common.Diagnostics;


namespace MilaRo.Tasks
{
    public abstract class TaskBase
    {
        private const string TAG = "TaskBase";
        private static int _lastTaskId = 0;

        public TaskInfo TaskInfo { get; private set; }
        protected bool IsCanceled
        {
            get
            {
                return cts.IsCancellationRequested;
            }
        }

        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// CT is a copy of cts.Token held in a field, so it must be reassigned whenever cts is
        /// replaced, as Clear does.
        /// </summary>
        public CancellationToken CT;
        protected List<TaskAction> TaskActions = new List<TaskAction>();

        public TaskBase(string taskId)
        {
            CT = cts.Token;
            TaskInfo = new TaskInfo(taskId);

        }

        public bool BeginResole() { return ResolveTask(false); }

        public bool Resolve() { return ResolveTask(true); }

        private bool ResolveTask(bool isSync)
        {
            // A second resolve, or one after Clear-less completion, fails the assertion and
            // returns false without starting any work.
            if (TaskInfo.CurrentState != TASK_STATE.WAITING)
            {
                Assert.Fail("Wrong task state for resolving");
                return false;
            }

            TaskInfo.ChangeState(TASK_STATE.RESOLVING);

            // Passing CT means a cancel before the Task starts leaves it canceled, which the
            // continuation maps to CANCELLED.
            Task t = Task.Factory.StartNew(DoResolve, CT, TaskCreationOptions.LongRunning, TaskScheduler.Current);
            Task complete = t.ContinueWith(Task_CheckSyncTaskResolveResult);
            // The wait covers the continuation, so the state is already RESOLVED, ERROR or
            // CANCELLED when the blocking call returns.
            if (isSync)
                complete.Wait();

            return true;
        }

        protected virtual void DoResolve()
        {

        }

        /// <summary>
        /// Canceled is checked before faulted; an exception from DoResolve ends as ERROR and is not
        /// rethrown here.
        /// </summary>
        private void Task_CheckSyncTaskResolveResult(Task task)
        {
            if (task.IsCanceled)
            {
                TaskInfo.ChangeState(TASK_STATE.CANCELLED);
                return;
            }

            if (task.IsFaulted)
            {
                TaskInfo.ChangeState(TASK_STATE.ERROR);
                return;
            }

            TaskInfo.ChangeState(TASK_STATE.RESOLVED);
        }
        /// <summary>
        /// Starts over with a fresh WAITING TaskInfo under the same id and a new token source, so
        /// the task can be resolved again; handlers attached to the old TaskInfo do not see the new
        /// one.
        /// </summary>
        public virtual void Clear()
        {
            Logger.I(TAG, "Reset the task to the start");
            TaskActions.Clear();
            TaskInfo = new TaskInfo(TaskInfo.TaskId);
            cts = new CancellationTokenSource();
            CT = cts.Token;
        }

        /// <summary>
        /// Must run while TaskInfo is RESOLVING, since OnTaskActionResolved asserts that state
        /// before adding the action's totals to the task.
        /// </summary>
        protected void AddNewTaskAction(TaskAction sa)
        {
            Logger.I(TAG, "AddNewTaskAction: " + sa.ToString());
            TaskActions.Add(sa);
            TaskInfo.OnTaskActionResolved(sa);
        }

        public bool BeginExecute() { return ExecuteTask(false); }

        public bool Execute() { return ExecuteTask(true); }

        private bool ExecuteTask(bool isSync)
        {
            // Only a RESOLVED task can start executing.
            if (TaskInfo.CurrentState != TASK_STATE.RESOLVED)
            {
                Assert.Fail("Wrong task state for executing");
                return false;
            }

            TaskInfo.ChangeState(TASK_STATE.EXECUTING);
            Task t = Task.Factory.StartNew(DoExecute, CT, TaskCreationOptions.LongRunning, TaskScheduler.Current);
            Task complete = t.ContinueWith(Task_CheckTaskExecuteResult);
            if (isSync)
                complete.Wait();

            return true;
        }

        private void Task_CheckTaskExecuteResult(Task task)
        {
            Logger.I(TAG, Task.CurrentId+"Task_CheckTaskExecuteResult : "+task.Id +","+task.Status);

            if (task.IsCanceled)
            {
                TaskInfo.ChangeState(TASK_STATE.CANCELLED);
                return;
            }

            if (task.IsFaulted)
            {
                TaskInfo.ChangeState(TASK_STATE.ERROR);
                return;
            }

            TaskInfo.ChangeState(TASK_STATE.COMPLETED);
        }

        /// <summary>
        /// Set when an action faults with a WebException nested two levels inside the task's
        /// exception.
        /// </summary>
        protected bool hasError = false;
        protected abstract void DoExecute();

        protected void Task_ExecuteAction(TaskAction sa)
        {
            ExecuteAction(sa);
        }

        protected abstract void ExecuteAction(TaskAction sa);

        protected void Task_CheckExecuteActionResult(Task task)
        {
            // The per-action Task must carry its TaskAction as AsyncState, because the cast relies
            // on it.
            TaskAction ta = (TaskAction)task.AsyncState;

            // Serialises outcome updates from actions that finish at the same time.
            lock (this)
            {
                if (task.IsCanceled)
                {
                    //cancelled
                    ta.CurrentState = ActionState.Failed;
                }
                else if (task.IsFaulted)
                {
                    // Only a WebException two levels down is escalated: hasError is set and the
                    // inner exception is rethrown, which faults this continuation and skips the
                    // stopped notification. Any other fault just marks the action Failed.
                    if (task.Exception.InnerException != null && task.Exception.InnerException.InnerException != null
                        && task.Exception.InnerException.InnerException is System.Net.WebException)
                    {
                        hasError = true;
                        throw task.Exception.InnerException;
                    }
                    Logger.W(TAG, "TaskAction failed with exception: TaskAction = " + ta.ToString() + " Exception = " + task.Exception.InnerException.ToString());
                    ta.CurrentState = ActionState.Failed;
                }
                else
                {
                    //Completed
                    ta.CurrentState = ActionState.Completed;
                    // On success, whatever was not skipped counts as completed; for example, 10
                    // items with 3 skipped give 7 completed.
                    ta.CompletedCount = ta.TotalCount - ta.SkippedCount;
                    ta.CompletedSize = ta.TotalSize - ta.SkippedSize;
                }
            }

            //OnTaskActionExecuteStopped must call outside the lock
            if (TaskInfo.CurrentState == TASK_STATE.EXECUTING) //when cancel test... sometimes, possible to win the TaskInfo.CurrentState
                TaskInfo.OnTaskActionExecuteStopped(ta);
        }

        #region Public Interface

        /// <summary>
        /// Only signals the token. A running DoResolve or DoExecute stops only if it checks
        /// IsCanceled or CT, and if it returns normally the phase still ends as RESOLVED or
        /// COMPLETED.
        /// </summary>
        public void Cancel()
        {
            cts.Cancel();
        }

        #endregion
    }
}
